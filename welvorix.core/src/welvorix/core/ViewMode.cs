/*
 * Two string constants naming a master or a detail view mode, each equal to its member name.
 */
namespace welvorix.core
{
    public class ViewMode
    {
        public const string MasterMode = "MasterMode";
        public const string DetailMode = "DetailMode";
    }
}
