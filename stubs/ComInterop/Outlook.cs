// Stands in for the Outlook COM types (Microsoft.Office.Interop.Outlook) that the contact import calls:
// there is no Outlook here, so a session starts with no stores; a store added by file path has an
// empty contacts folder.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderContacts = 10
    }

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();

        /// <summary>
        /// The type argument is ignored in this stub, which hands back the same session for any
        /// value; Outlook's GetNamespace accepts only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string type) => Session;
    }

    public class NameSpace
    {
        public Stores Stores { get; } = new Stores();

        public void AddStore(object store)
        {
            // Only the path is recorded here and no file is opened or created, while Outlook's
            // AddStore opens the data file, creates it if it does not exist, and adds it to the
            // profile.
            Stores.Add(new Store { FilePath = (string)store });
        }
    }

    public class Stores : IEnumerable
    {
        private readonly List<Store> _stores = new List<Store>();

        internal void Add(Store store) => _stores.Add(store);

        public IEnumerator GetEnumerator() => _stores.GetEnumerator();
    }

    public class Store
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> _folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public string FilePath { get; internal set; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            if (!_folders.TryGetValue(folderType, out var folder))
            {
                folder = new MAPIFolder(this);
                _folders[folderType] = folder;
            }
            return folder;
        }
    }

    public class MAPIFolder
    {
        internal MAPIFolder(Store store) => Store = store;

        public Store Store { get; }

        /// <summary>
        /// Always empty in this stub, since nothing adds to it, while Outlook's Items holds the
        /// items stored in the folder.
        /// </summary>
        public Items Items { get; } = new Items();
    }

    public class Items : IEnumerable
    {
        private readonly List<object> _items = new List<object>();

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class ContactItem
    {
        public string EntryID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string OtherAddress { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string MailingAddress { get; set; }
        public bool HasPicture { get; set; }
        public Attachments Attachments { get; } = new Attachments();
    }

    public class Attachments
    {
        private readonly Dictionary<string, Attachment> _byName = new Dictionary<string, Attachment>();

        public Attachment this[object index] => _byName.TryGetValue((string)index, out var a) ? a : null;
    }

    public class Attachment
    {
        public byte[] Data { get; set; }

        public void SaveAsFile(string path) => File.WriteAllBytes(path, Data);
    }
}
