using WelvoRix.Core;

namespace WelvoRix.Core
{
    /**
     * class for holding contact info from the platform
     */
    public class ContactData
    {
        /// <summary>
        /// All fields are nullable because the platform may leave any of them unset.
        /// </summary>
        public string? name;
        public string? contactId;
        public string? contactLabel;
    }
}
