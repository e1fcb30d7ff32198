/*
 * Answers contact queries by filtering the contacts held by the injected contacts service. Results
 * are deferred LINQ queries, evaluated against that list each time they are enumerated.
 */
using WelvoRix.Services.Interfaces;
using WelvoRix.Core;
using System.Collections.Generic;
using System.Linq;

namespace WelvoRix.Services
{
    public class LookupContact : ILookupContact
   {
        private IContactsService _contactsService;

        public LookupContact(IContactsService contactsService)
        {
            _contactsService = contactsService;
        }

        public IEnumerable<PersonModel> MatchPhoneNumber(string phoneNumber, string aor)
        {
            // Because && binds tighter than ||, a contact matches if any of its details is a phone
            // number equal to phoneNumber or a SIP account equal to aor. The comparison is exact,
            // so "0123 456" does not match "0123456".
            return _contactsService.Contacts.Where(c => c.ContactDetails
                   .Any(pd => pd.DetailType == PersonDetailType.PhoneNumber && pd.Detail == phoneNumber ||
               (pd.DetailType == PersonDetailType.SipAccount && pd.Detail == aor)));
        }

        /// <summary>
        /// The contacts whose busy lamp is switched on.
        /// </summary>
        public IEnumerable<PersonModel> BLFContacts()
        {
            return _contactsService.Contacts.Where(c => c.BusyLamp);
        }
   }
}
