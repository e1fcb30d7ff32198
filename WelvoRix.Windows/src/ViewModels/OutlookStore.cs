using Microsoft.Office.Interop.Outlook;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// An Outlook data file offered for import: its path and its contacts folder.
    /// </summary>
    public class OutlookStore
    {
        public string Path { get; set; }
        public MAPIFolder Folder { get; set; }
    }
}
