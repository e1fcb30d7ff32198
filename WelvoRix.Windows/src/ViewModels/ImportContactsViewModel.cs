/*
 * Imports contacts into the contacts service from one of five sources: a CSV file, a vCard file,
 * an Outlook store or PST file, the Google People API, or a directory queried over LDAP.
 * ImportContacts picks the source from FileType and from whether ContactsLocation holds a path,
 * and the option field set by the append and erase commands decides whether existing contacts are
 * removed first. Each importer looks up or creates a group named after its source, builds
 * PersonModel records with PersonDetail entries, links them to that group and hands them to
 * UpdateContact, followed by SaveChanges. Most import failures close the dialog and publish a
 * localized message through ShowErrorMessageEvent on the event aggregator. The constructor fills
 * the Outlook store list through COM interop, and the CSV importer matches headers using the alias
 * lists from InitSearchHeaders together with the static _foundHeaders dictionary.
 */
using CsvHelper;
using Google.Apis.Auth.OAuth2;
using Google.Apis.PeopleService.v1;
using Google.Apis.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using vCardLib;
using vCardLib.Collections;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Prism dialog view model: IDialogAware lets the dialog service host it, and CloseDialog ends
    /// the dialog by raising RequestClose with a ButtonResult.
    /// </summary>
    class ImportContactsViewModel : BindableBase, IDialogAware
    {
        #region ICommands
        /// <summary>
        /// Opens a file picker filtered by FileType and stores the chosen path in ContactsLocation.
        /// For OutlookExchange it also attaches the PST file to Outlook and selects it.
        /// </summary>
        public DelegateCommand BrowseContactsLocationCommand { get; private set; }

        /// <summary>
        /// Runs the import that matches FileType and ContactsLocation, then closes the dialog with
        /// an OK result.
        /// </summary>
        public DelegateCommand ImportContactsCommand { get; private set; }

        /// <summary>
        /// Bound to Cancel, which closes the dialog without reading any source or changing
        /// contacts.
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Sets option to 1, so the next import keeps existing contacts and adds to them.
        /// </summary>
        public DelegateCommand AppendContactsCommand { get; private set; }

        /// <summary>
        /// Sets option to 2, so the next import removes every existing contact before it adds the
        /// new ones.
        /// </summary>
        public DelegateCommand EraseImportNewContactsCommand { get; private set; }

        #endregion ICommands

        #region Fields

        /// <summary>
        /// Every importer writes through this service: groups go through UpdateGroup, contacts
        /// through UpdateContact and RemoveContact, and SaveChanges persists them.
        /// </summary>
        private IContactsService _contactsService;

        /// <summary>
        /// Source of the localized CSV header aliases. InitSearchHeaders reads it once, from the
        /// constructor.
        /// </summary>
        private ICSVStringResource _csvstringResource;

        /// <summary>
        /// Looks up localized error texts by key, such as ImportContactsError or
        /// GoogleApiExceptionMessage, before they are published to the user.
        /// </summary>
        private IErrorMessageResource _errorResource;

        /// <summary>
        /// Receives CSV header names and exception messages. It is used only by the CSV and Google
        /// importers.
        /// </summary>
        private ILogger<InCallScreenViewModel> _log;

        private string _title;

        /// <summary>
        /// Path chosen in the browse dialog. A non-empty value sends ImportContacts to the
        /// file-based branch, whatever the network sources would otherwise do.
        /// </summary>
        private string _fileLocation = "";

        /// <summary>
        /// Source selector compared as exact, case-sensitive strings: CommaSeparatedValues, vCard,
        /// OutlookExchange, GoogleContacts and Server. The constructor sets CommaSeparatedValues.
        /// </summary>
        private string _filetype = "";

        private IDialogService _dialogService;

        /// <summary>
        /// Publishes ShowErrorMessageEvent after failed imports. It is assigned as the last step of
        /// the constructor.
        /// </summary>
        private IEventAggregator _ea;

        /// <summary>
        /// Account name bound from the dialog. Together with LDAPPassword it is passed to
        /// DirectoryEntry when ImportLDAP binds to the directory.
        /// </summary>
        private string _lDAPUsername = "";

        private string _lDAPPassword = "";

        private string _lDAPDomain = "";

        /// <summary>
        /// Used with Secret to build the ClientSecrets for the browser sign-in in ImportGoogle.
        /// </summary>
        private const string Id = "GOOGLE_CLIENT_ID_PLACEHOLDER";

        private const string Secret = "GOOGLE_CLIENT_SECRET_PLACEHOLDER";

        private string domain = "contacts-server.example";

        private string username = "USERNAME_PLACEHOLDER";

        private string password = "PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Import mode read by every importer before it touches the service. Only the two mode
        /// commands change it, and it keeps its value for later imports in the same dialog.
        /// </summary>
        private int option = 1;

        private OutlookStore test;

        /// <summary>
        /// Outlook stores shown for selection. InitialiseOutlookItems replaces the whole list once,
        /// and browsing a PST appends entries to it.
        /// </summary>
        private ObservableCollection<OutlookStore> _outlookitems;

        private int _defaultOutlookFile;

        private string outlookLocation;

        /// <summary>
        /// Store whose contacts folder ImportOutlook walks. It is set to the first store found at
        /// startup, or to the PST matched or added while browsing.
        /// </summary>
        private OutlookStore _selectedStore;

        private PersonModel _contact;

        /// <summary>
        /// Maps each target field key (firstname, lastname, email, phone, address, mobile) to its
        /// localized header aliases. Its keys must match those of _foundHeaders.
        /// </summary>
        private Dictionary<string, List<string>> _searchHeaders;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Order matters here: the CSV resource must be stored before InitSearchHeaders reads it.
        /// The store list is built through Outlook interop while the constructor runs, so opening
        /// the dialog can wait on Outlook starting.
        /// </summary>
        public ImportContactsViewModel(IStringResource stringResource, IContactsService contactsservice, ICSVStringResource csvstringResource, IDialogService dialogService, IEventAggregator ea, IErrorMessageResource errorResource, ILogger<InCallScreenViewModel> log)
        {
            _dialogService = dialogService;
            _contactsService = contactsservice;
            _csvstringResource = csvstringResource;
            _errorResource = errorResource;
            _log = log;
            // None of these commands passes a CanExecute delegate, so each one is always enabled
            // and runs its method with no arguments.
            BrowseContactsLocationCommand = new DelegateCommand(BrowseContactsLocation);
            ImportContactsCommand = new DelegateCommand(ImportContacts);
            CancelCommand = new DelegateCommand(Cancel);
            AppendContactsCommand = new DelegateCommand(AppendContacts);
            EraseImportNewContactsCommand = new DelegateCommand(EraseImportNewContact);

            // The general string resource is used only for this title and is not kept in a field.
            Title = stringResource.GetString("ImportContacts");
            // Must follow the assignment of _csvstringResource, because every alias list is filled
            // from that resource.
            InitSearchHeaders();

            // Starts as an empty collection. InitialiseOutlookItems then assigns the scanned list,
            // which stays empty if the Outlook scan fails.
            OutlookItems = new ObservableCollection<OutlookStore>();
            // Also sets SelectedStore to the first store found, as a side effect of
            // OutlookFileLocation.
            InitialiseOutlookItems();

            // With CSV as the default, pressing import with a path set reads that file as CSV
            // unless the user picked another type.
            FileType = "CommaSeparatedValues";
            DefaultOutlookFile = 0;

            _ea = ea;
        }

        #endregion Constructors

        #region Properties

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Raised by RaiseRequestClose. Prism's dialog service subscribes and closes the window
        /// with the IDialogResult it receives.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Cleared by nothing in this class. Once a path is chosen, ImportContacts keeps taking the
        /// file branch for later imports in the same dialog.
        /// </summary>
        public string ContactsLocation
        {
            get { return _fileLocation; }
            set
            {
                SetProperty(ref _fileLocation, value);
            }
        }

        /// <summary>
        /// ImportContacts and BrowseContactsLocation compare this value against fixed names. Any
        /// other value makes ImportContacts just close the dialog.
        /// </summary>
        public string FileType
        {
            get { return _filetype; }
            set
            {
                SetProperty(ref _filetype, value);
            }
        }

        public string LDAPUsername
        {
            get { return _lDAPUsername; }
            set
            {
                SetProperty(ref _lDAPUsername, value);
            }
        }

        public string LDAPPassword
        {
            get { return _lDAPPassword; }
            set
            {
                SetProperty(ref _lDAPPassword, value);
            }
        }

        public string LDAPDomain
        {
            get { return _lDAPDomain; }
            set
            {
                SetProperty(ref _lDAPDomain, value);
            }
        }

        /// <summary>
        /// Replaced once at startup. After that it only grows, when BrowseContactsLocation appends
        /// stores.
        /// </summary>
        public ObservableCollection<OutlookStore> OutlookItems
        {
            get { return _outlookitems; }
            set
            {
                SetProperty(ref _outlookitems, value);
            }
        }

        public int DefaultOutlookFile
        {
            get
            {
                return _defaultOutlookFile;
            }
            set
            {
                SetProperty(ref _defaultOutlookFile, value);
            }
        }

        /// <summary>
        /// ImportOutlook reads SelectedStore.Folder.Items, so the selection needs a Folder. The
        /// entry created from a browsed path gets Path but no Folder.
        /// </summary>
        public OutlookStore SelectedStore
        {
            get
            {
                return _selectedStore;
            }
            set
            {
                SetProperty(ref _selectedStore, value);
            }
        }

        #endregion Properties

        #region ICommand Methods

        //Import the contacts from the Active Directory server.
        public void ImportLDAP()
        {
            // Directory contacts are tagged with a group named "ActiveDirectory". An existing
            // group of that name is reused rather than duplicated.
            Group ActiveDirGroup;
            string ActiveDirGroupName = "ActiveDirectory";
            ActiveDirGroup = GroupCheck(ActiveDirGroupName);
            // option 1 appends to the existing contacts, option 2 erases every contact first. The
            // group is looked up before erasing, so an existing group object is reused afterwards.
            if (option == 1)
            {
                if (ActiveDirGroup == null)
                    ActiveDirGroup = CreateGroup(ActiveDirGroupName);
            }
            if (option == 2)
            {
                EraseContacts();
                if (ActiveDirGroup == null)
                {
                    ActiveDirGroup = CreateGroup(ActiveDirGroupName);
                }
            }
            // The erase and group steps above sit outside this try, so they stay in effect when
            // the directory query fails.
            try
            {
                // Constructing a DirectoryEntry does not contact the server. Binding, and any
                // credential or connection error, happens when FindAll runs below.
                DirectoryEntry root = new DirectoryEntry("LDAP://" + LDAPDomain, LDAPUsername, LDAPPassword);
                DirectorySearcher deSearch = new DirectorySearcher(root);
                // Matches only objects whose class is contact and whose category is person.
                // Directory user accounts have class user, so they do not match.
                deSearch.Filter = "(&(objectClass=contact)(objectCategory=person))";

                foreach (SearchResult result in deSearch.FindAll())
                {
                    // Each search result is opened as a DirectoryEntry so its attributes can be
                    // read by name through Properties.
                    DirectoryEntry entry = result.GetDirectoryEntry();
                    // Each directory entry gets a fresh record. FirstName or LastName stays null
                    // when givenName or sn is missing.
                    PersonModel person = PersonModel.CreatePerson();
                    
                    //Core
                    person.FirstName = entry.Properties["givenName"].Value?.ToString();
                    person.LastName = entry.Properties["sn"].Value?.ToString();

                    //Connect Details.
                    if (entry.Properties["mobile"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, entry.Properties["mobile"].Value.ToString(), PersonDetailType.Personal));
                    // With the mobile check above, the phone attributes map as follows: mobile,
                    // otherMobile and otherTelephone become Mobile, and telephoneNumber, homePhone
                    // and otherHomePhone become Home. All of them use type Personal, so the
                    // primary picker below can find them.
                    if (entry.Properties["telephoneNumber"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Home, entry.Properties["telephoneNumber"].Value.ToString(), PersonDetailType.Personal));
                    if (entry.Properties["homePhone"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Home, entry.Properties["homePhone"].Value.ToString(), PersonDetailType.Personal));
                    if (entry.Properties["otherHomePhone"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Home, entry.Properties["otherHomePhone"].Value.ToString(), PersonDetailType.Personal));
                    if (entry.Properties["otherMobile"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, entry.Properties["otherMobile"].Value.ToString(), PersonDetailType.Personal));
                    if (entry.Properties["otherTelephone"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, entry.Properties["otherTelephone"].Value.ToString(), PersonDetailType.Personal));

                    //Email Details.
                    if (entry.Properties["mail"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Email, entry.Properties["mail"].Value.ToString(), PersonDetailType.Work));

                    //Address details.
                    if (entry.Properties["streetAddress"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Address, entry.Properties["streetAddress"].Value.ToString(), PersonDetailType.Address));
                    // Street, postal code, locality (l) and state (st) each become their own
                    // Address detail instead of one combined address line.
                    if (entry.Properties["postalCode"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Address, entry.Properties["postalCode"].Value.ToString(), PersonDetailType.Address));
                    if (entry.Properties["l"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Address, entry.Properties["l"].Value.ToString(), PersonDetailType.Address));
                    if (entry.Properties["st"].Value != null)
                        person.ContactDetails.Add(new PersonDetail(ContactDetail.Address, entry.Properties["st"].Value.ToString(), PersonDetailType.Address));

                    // The first Personal detail becomes primary. Email and address entries are
                    // never chosen here.
                    if (person.ContactDetails.Count > 0)
                    {
                        PersonDetail primary = person.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.Personal);
                        if (primary != null)
                            primary.PrimaryDetail = true;
                    }

                    // The group link is added before UpdateContact, so the record handed to the
                    // service already carries its membership.
                    AddGroupToContact(person, ActiveDirGroup);
                    _contactsService.UpdateContact(person);
                    // Changes are saved after each entry, so entries read before a failure stay
                    // stored.
                    _contactsService.SaveChanges();

                }
            }
            catch (DirectoryServicesCOMException)
            {
                // On a directory error the dialog closes with OK before the message is published.
                // Entries stored before the error stay stored.
                CloseDialog("true");
                string Error = _errorResource.GetString("ActiveDirectoryOperationExceptionMessage");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
            catch (ActiveDirectoryOperationException)
            {
                CloseDialog("true");
                string Error = _errorResource.GetString("ActiveDirectoryOperationExceptionMessage");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                // A missing directory object gets the generic error text instead of a
                // directory-specific message.
                CloseDialog("true");
                string Error = _errorResource.GetString("GenericError");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
            catch (ActiveDirectoryServerDownException)
            {
                // An unreachable server has its own message key, so the user sees a different text
                // than for other directory errors.
                CloseDialog("true");
                string Error = _errorResource.GetString("ActiveDirectoryServerDownExceptionMessage");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
            catch (System.Exception)
            {
                
            }
        }

        /// <summary>
        /// Builds the store list in a local collection and assigns it in one step, so bindings see
        /// a single change.
        /// </summary>
        public void InitialiseOutlookItems()
        {
            try
            {
                //All the outlook files... default is your cloud account and all saved other files.
                ObservableCollection<OutlookStore> OutlookItems2 = new ObservableCollection<OutlookStore>();
                // Passed by ref, but the method only adds to the collection and never replaces it.
                OutlookFileLocation(ref OutlookItems2);

                OutlookItems = OutlookItems2;
            }
            catch (System.Exception)
            {
            }
        }

        private void ChooseFileFormat()
        {
        }

        private void EraseImportNewContact()
        {
            // Sets erase-then-import mode for the next import.
            option = 2;
        }

        /// <summary>
        /// Names are compared exactly and case-sensitively. If several groups share the name, the
        /// first in the service's list is returned.
        /// </summary>
        private Group GroupCheck(string groupname)
        {
            Group groupcheck = null;
            // Returns null when no group of that name exists, including when there are no groups
            // at all.
            if (_contactsService.Groups.Count != 0)
            {
                groupcheck = _contactsService.Groups.FirstOrDefault(x => x.Name == groupname);
            }
            return groupcheck;
        }

        /// <summary>
        /// Removes every contact through the service but does not call SaveChanges. Persisting the
        /// removals is left to the SaveChanges that the calling import makes afterwards, either in
        /// CreateGroup or after its own contacts.
        /// </summary>
        private void EraseContacts()
        {
            // Contacts are copied first so that removing them does not change the collection while
            // it is being enumerated.
            List<PersonModel> personmodels = new List<PersonModel>();
            foreach (PersonModel person in _contactsService.Contacts)
            {
                personmodels.Add(person);
            }

            foreach (PersonModel person in personmodels)
            {
                _contactsService.RemoveContact(person);
            }
        }

        /// <summary>
        /// Find the location of all the outlook files
        /// </summary>
        /// <param name="tempOutlookItems"></param>
        private void OutlookFileLocation(ref ObservableCollection<OutlookStore> tempOutlookItems)
        {
            // Any exception ends the scan. Stores added before it stay in the list, and
            // SelectedStore keeps whatever was set.
            try
            {
                // Creating the interop Application starts Outlook, or attaches to a running
                // instance, through COM.
                Microsoft.Office.Interop.Outlook.Application Application = new Microsoft.Office.Interop.Outlook.Application();
                // Session.Stores lists every store open in the current Outlook profile, including
                // attached data files.
                Microsoft.Office.Interop.Outlook.Stores stores = Application.Session.Stores;

                foreach (Store store in stores)
                {
                    OutlookStore outlookstore = new OutlookStore();
                    MAPIFolder folder = store.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
                    // The store's data file path. BrowseContactsLocation compares it with a
                    // browsed PST path to avoid adding the same file twice.
                    outlookstore.Path = (string)folder.Store.FilePath;
                    // The contacts folder itself is kept, so ImportOutlook can walk its Items
                    // without a second lookup.
                    outlookstore.Folder = folder;
                    tempOutlookItems.Add(outlookstore);
                    // The first store found, usually the default profile store, is preselected.
                    if (tempOutlookItems.Count == 1)
                    {
                        SelectedStore = outlookstore;
                    }
                }
            }
            catch
            {
            }
        }

        private void AppendContacts()
        {
            // Sets append mode, which is the default.
            option = 1;
        }

        /// <summary>
        /// Browse the folder location for files.
        /// </summary>
        public void BrowseContactsLocation()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // The filter follows FileType. For GoogleContacts, Server or any other value no filter
            // is set and the picker shows every file.
            if (FileType == "CommaSeparatedValues")
            {
                openFileDialog.Filter = "CSV files (*.csv)|*.csv";
            }
            else if (FileType == "vCard")
            {
                openFileDialog.Filter = "VCF files (*.vcf)|*.vcf";
            }
            else if (FileType == "OutlookExchange")
            {
                openFileDialog.Filter = "PST files (*.pst)|*.pst";
            }

            // MyComputer has no file-system path, so this returns an empty string and the picker
            // opens in its default folder.
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            // ShowDialog returns a nullable bool, so only an explicit true counts. Cancelling
            // leaves ContactsLocation as it was.
            if (openFileDialog.ShowDialog() == true)
            {
                if (openFileDialog.FileName != null && openFileDialog.FileName != "")
                {
                    // Setting a path makes ImportContacts take the file branch on the next import.
                    ContactsLocation = openFileDialog.FileName;
                    // A PST has to be attached to the Outlook session before its contacts folder
                    // can be read, which is what the block below does.
                    if (FileType == "OutlookExchange")
                    {
                        try
                        {
                            Microsoft.Office.Interop.Outlook.Application Application = new Microsoft.Office.Interop.Outlook.Application();
                            // AddStore is called on the MAPI namespace to attach a data file to
                            // the current profile.
                            NameSpace oNS = Application.GetNamespace("MAPI");

                            OutlookStore outlookstore = new OutlookStore();
                            outlookstore.Path = openFileDialog.FileName;

                            // i counts the items visited, so OutlookItems.Count == i is true only
                            // on the last one. With an empty store list the loop body never runs,
                            // and the file is neither added nor selected.
                            int i = 0;
                            ObservableCollection<OutlookStore> NewOutlookItems = new ObservableCollection<OutlookStore>();
                            // Looks for the chosen PST among the known stores. If it is not found
                            // by the last item, it is added to the Outlook session and the store
                            // list is rebuilt.
                            foreach (OutlookStore os in OutlookItems)
                            {
                                i++;
                                // The paths are compared as exact strings, so the same file
                                // written with different letter case counts as a different store.
                                if (os.Path == outlookstore.Path)
                                {
                                    SelectedStore = os;
                                    break;
                                }
                                else if (OutlookItems.Count == i)
                                {
                                    // Attaches the chosen PST to the Outlook session so it appears
                                    // in Session.Stores when OutlookFileLocation rescans.
                                    oNS.AddStore(outlookstore.Path);
                                    // This entry goes first in the new list. It carries the
                                    // browsed Path and no Folder.
                                    NewOutlookItems.Add(outlookstore);
                                    SelectedStore = outlookstore;
                                    OutlookFileLocation(ref NewOutlookItems);
                                    // After the rebuild the newly added store is expected to be
                                    // last and is selected. The list then holds the chosen path
                                    // entry followed by every store, the new one included.
                                    SelectedStore = NewOutlookItems.Last();
                                }
                            }

                            // Stores are appended to the existing list, so entries already present
                            // are listed again.
                            foreach (var item in NewOutlookItems) OutlookItems.Add(item);
                            test = SelectedStore;
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Import the Google contacts.
        /// </summary>
        public void ImportGoogle()
        {
            // Google contacts are tagged with a group named "Google", created only if no group of
            // that name exists.
            Group GoogleGroup;
            string GoogleGroupName = "Google";
            GoogleGroup = GroupCheck(GoogleGroupName);
            if (option == 1)
            {
                if (GoogleGroup == null)
                    GoogleGroup = CreateGroup(GoogleGroupName);
            }
            if (option == 2)
            {
                EraseContacts();
                if (GoogleGroup == null)
                {
                    GoogleGroup = CreateGroup(GoogleGroupName);
                }
            }
            // The erase and group creation above are outside this try, so they stay in effect if
            // sign-in or a request fails.
            try
            {
                // Pairs the class's client id and secret for the installed-application OAuth flow
                // that opens a browser for consent.
                ClientSecrets secrets = new ClientSecrets()
                {
                    ClientId = Id,
                    ClientSecret = Secret
                };

                // .Result blocks the calling thread until browser sign-in completes. Scopes: basic
                // profile and read-only contacts.
                var credential = GoogleWebAuthorizationBroker.AuthorizeAsync(secrets, new[] { "profile", "https://www.googleapis.com/auth/contacts.readonly" }, "me", CancellationToken.None).Result;

                // The credential serves as the HTTP client initializer and attaches its access
                // token to every People API request made through this service.
                var service = new PeopleServiceService(new BaseClientService.Initializer()
                {
                    ApplicationName = "WelvoRix Windows Softphone",
                    HttpClientInitializer = credential
                });

                // Lists the connections of the signed-in account, which the API addresses as
                // "people/me".
                var peopleRequest = service.People.Connections.List("people/me");
                // Only these person fields are requested. Other fields on the returned Person
                // objects stay null.
                peopleRequest.PersonFields = "names,emailAddresses,addresses,phoneNumbers";
                // Execute is synchronous and returns one page. The loop below fetches the rest.
                var connectionsResponse = peopleRequest.Execute();
                // Further pages are appended to the connections of the first response.
                while (connectionsResponse != null && !string.IsNullOrEmpty(connectionsResponse.NextPageToken))
                {
                    peopleRequest.PageToken = connectionsResponse.NextPageToken;
                    var nextPage = peopleRequest.Execute();
                    // The first page's list can be null when it held no entries, so it is created
                    // before the next page is merged in.
                    if (connectionsResponse.Connections == null)
                        connectionsResponse.Connections = new List<Google.Apis.PeopleService.v1.Data.Person>();
                    if (nextPage.Connections != null)
                        foreach (var p in nextPage.Connections)
                            connectionsResponse.Connections.Add(p);
                    // Copying the next token forward makes the while condition stop after the last
                    // page, which carries no token.
                    connectionsResponse.NextPageToken = nextPage.NextPageToken;
                }

                // With no connections, nothing is stored and SaveChanges is not called. The token
                // below is still revoked.
                if (connectionsResponse != null && connectionsResponse.Connections != null && connectionsResponse.Connections.Count > 0)
                {
                    foreach (var person in connectionsResponse.Connections)
                    {
                        PersonModel contact = PersonModel.CreatePerson();
                        if (person.Names != null && person.Names.Count != 0)
                        {
                            // Only the first Names entry is used. Further name entries on the same
                            // person are ignored.
                            contact.FirstName = person.Names[0].GivenName;
                            contact.LastName = person.Names[0].FamilyName;
                            // Contacts with neither a given name nor a family name are skipped
                            // completely. Contacts without a Names entry are skipped as well.
                            if (contact.FirstName != null || contact.LastName != null)
                            {
                                if (person.PhoneNumbers != null && person.PhoneNumbers.Count != 0)
                                {
                                    foreach (var number in person.PhoneNumbers)
                                    {
                                        // A number whose Type is anything else, such as "other" or
                                        // null, is not added. The Count check below still runs for
                                        // it.
                                        if (number.Type == "home" || number.Type == "main")
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, number.Value, PersonDetailType.Personal));
                                        }
                                        else if (number.Type == "mobile")
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, number.Value, PersonDetailType.Personal));
                                        }
                                        else if (number.Type == "work")
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Work, number.Value, PersonDetailType.Personal));
                                        }
                                        // Primary is set only when the first detail added is
                                        // Personal; later numbers never become primary.
                                        if (contact.ContactDetails.Count == 1)
                                        {
                                            if (contact.ContactDetails.First().DetailType == PersonDetailType.Personal)
                                            {
                                                contact.ContactDetails.First().PrimaryDetail = true;
                                            }
                                        }
                                    }
                                }

                                // Each present part of each address becomes its own Address
                                // detail. The formatted address string is not read.
                                if (person.Addresses != null && person.Addresses.Count != 0)
                                {
                                    foreach (var address in person.Addresses)
                                    {
                                        if (address.ExtendedAddress != null)
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, address.ExtendedAddress, PersonDetailType.Address));
                                        }
                                        if (address.City != null)
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, address.City, PersonDetailType.Address));
                                        }
                                        if (address.StreetAddress != null)
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, address.StreetAddress, PersonDetailType.Address));
                                        }
                                        if (address.PostalCode != null)
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, address.PostalCode, PersonDetailType.Address));
                                        }
                                        if (address.Region != null)
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, address.Region, PersonDetailType.Address));
                                        }
                                    }
                                }

                                // Emails are added after phones and addresses, so a Google email
                                // never becomes the primary detail.
                                if (person.EmailAddresses != null)
                                {
                                    foreach (var email in person.EmailAddresses)
                                    {
                                        if (email.Value != null)
                                        {
                                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Email, email.Value, PersonDetailType.Work));
                                        }
                                    }
                                }
                                // The contacts are queued with UpdateContact here and saved
                                // together by the single SaveChanges after the loop.
                                AddGroupToContact(contact, GoogleGroup);
                                _contactsService.UpdateContact(contact);
                            }
                        }
                    }
                    // One save covers every page of connections.
                    _contactsService.SaveChanges();
                }

                // The token is revoked without awaiting, so each import asks for sign-in again.
                credential.RevokeTokenAsync(CancellationToken.None);
            }
            catch (Google.Apis.Auth.OAuth2.Responses.TokenResponseException)
            {
                // A token error closes the dialog with OK first, then shows the localized message.
                CloseDialog("true");
                string Error = _errorResource.GetString("GoogleTokenResponseException");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
            catch (Google.GoogleApiException)
            {
                CloseDialog("true");
                string Error = _errorResource.GetString("GoogleApiExceptionMessage");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
            catch (HttpRequestException e)
            {
                CloseDialog("true");
                // The raw exception message goes only to the log. The user sees the localized
                // text.
                _log.LogInformation(e.Message);
                string Error = _errorResource.GetString("HttpRequestExceptionMessage");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
            catch (System.Exception e)
            {
                // Because the sign-in call is awaited through .Result, exceptions it throws arrive
                // wrapped in AggregateException and are handled here with the general message.
                CloseDialog("true");
                _log.LogInformation(e.Message);
                string Error = _errorResource.GetString("GeneralContactExceptionMessage");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
        }

        /// <summary>
        /// Import using VCF format.
        /// </summary>
        public void ImportVCF()
        {
            // vCard contacts are tagged with a group named "VCF", reused if one already exists.
            Group VcfGroup;
            string VcfGroupName = "VCF";
            VcfGroup = GroupCheck(VcfGroupName);
            if (option == 1)
            {
                if (VcfGroup == null)
                    VcfGroup = CreateGroup(VcfGroupName);
            }
            if (option == 2)
            {
                EraseContacts();
                if (VcfGroup == null)
                {
                    VcfGroup = CreateGroup(VcfGroupName);
                }
            }
            try
            {
                // Reads the whole file into a collection before any contact is stored.
                vCardCollection vcards = vCardLib.Deserializers.Deserializer.FromFile(ContactsLocation);

                foreach (vCard card in vcards)
                {
                    PersonModel contact = PersonModel.CreatePerson();
                    // Given and family names are copied separately, so either one may stay null.
                    if (card.GivenName != null)
                    {
                        contact.FirstName = card.GivenName;
                    }
                    if (card.FamilyName != null)
                    {
                        contact.LastName = card.FamilyName;
                    }
                    if (card.FormattedName != null && card.GivenName == null && card.FamilyName == null)
                    {
                        // FormattedName is read only when the card has no Given/FamilyName. "Ann Marie Lee"
                        // gives FirstName "Ann" and LastName "Lee".
                        string[] names = card.FormattedName.Split(" ");
                        contact.FirstName = names[0];
                        if (names.Length > 1)
                            contact.LastName = names[names.Length - 1];
                    }

                    // Each email becomes a Work Email detail. Emails are added before phone
                    // numbers, which affects the primary choice below.
                    EmailAddressCollection emails = card.EmailAddresses;
                    if (emails != null)
                    {
                        foreach (vCardLib.Models.EmailAddress email in emails)
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Email, email.Email.Address, PersonDetailType.Work));
                        }
                    }
                    PhoneNumberCollection numbers = card.PhoneNumbers;
                    if (numbers != null)
                    {
                        foreach (vCardLib.Models.PhoneNumber number in numbers)
                        {
                            // Every phone number is filed as Home with type Personal, whatever
                            // type the card gives it.
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, number.Number, PersonDetailType.Personal));
                        }
                        // The first detail added, which is the first email if there is one,
                        // becomes primary, but only when the card has a phone collection.
                        if (contact.ContactDetails.Count > 0)
                            contact.ContactDetails.First().PrimaryDetail = true;
                    }

                    AddressCollection addresscollection = card.Addresses;
                    if (addresscollection != null)
                    {
                        foreach (vCardLib.Models.Address address in addresscollection)
                        {
                            // Each address is stored as one detail holding its Location text.
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, address.Location, PersonDetailType.Address));
                        }
                    }
                    // Each card is saved on its own, so cards read before a failure stay stored.
                    AddGroupToContact(contact, VcfGroup);
                    _contactsService.UpdateContact(contact);
                    _contactsService.SaveChanges();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Import contacts from the selected source.
        /// </summary>
        public void ImportContacts()
        {
            try
            {
                // A chosen file path selects among the file-based sources. Google and Server are
                // reached only when no path is set. OutlookExchange with no path uses the store
                // picked in the list.
                if (ContactsLocation != null && ContactsLocation != "")
                {
                    if (FileType == "CommaSeparatedValues")
                        ImportCsv();
                    else if (FileType == "vCard")
                        ImportVCF();
                    else if (FileType == "OutlookExchange")
                        ImportOutlook();
                }
                else if (FileType == "GoogleContacts")
                {
                    ImportGoogle();
                }
                else if (FileType == "Server")
                {
                    ImportLDAP();
                }
                else if (FileType == "OutlookExchange")
                {
                    ImportOutlook();
                }
            }
            catch (System.Exception)
            {
            }
            // The dialog always closes with OK after an import attempt, even when an import method
            // has already closed it after an error.
            CloseDialog("true");
        }

        // initialise the search headers for CSV Import.
        private void InitSearchHeaders()
        {
            // Maps each target field to localized header aliases. The order of the entries decides
            // the order of foundHeaders keys, and so the order in which details are added to a
            // contact.
            _searchHeaders = new Dictionary<string, List<string>>()
            {
                { "firstname", new List<string>{ _csvstringResource.GetString("firstname"), _csvstringResource.GetString("givenname"),  _csvstringResource.GetString("forename"), _csvstringResource.GetString("fullname"), _csvstringResource.GetString("name") } },
                { "lastname", new List<string>{ _csvstringResource.GetString("familyname"), _csvstringResource.GetString("surname"),  _csvstringResource.GetString("lastname") } },
                { "email", new List<string>{ _csvstringResource.GetString("email") } },
                { "phone", new List<string>{ _csvstringResource.GetString("phone") } },
                { "address", new List<string>{ _csvstringResource.GetString("address"), _csvstringResource.GetString("city"), _csvstringResource.GetString("location"), _csvstringResource.GetString("postcode"), _csvstringResource.GetString("street") } },
                { "mobile", new List<string>{ _csvstringResource.GetString("mobile") } }
            };
        }

        /// <summary>
        /// The group is saved at once so that it has its identifier before contacts are linked to
        /// it.
        /// </summary>
        private Group CreateGroup(string groupname)
        {
            Group group = new Group();
            group.Name = groupname;
            _contactsService.UpdateGroup(group);
            _contactsService.SaveChanges();

            return group;
        }

        // Reads a CSV file and saves contacts to the database.
        private void ImportCsv()
        {
            // CSV contacts are tagged with a group named "CSV", created only when no group of that
            // name exists.
            Group CSVgroup;
            string CSVgroupname = "CSV";
            CSVgroup = GroupCheck(CSVgroupname);
            if (option == 1)
            {
                if (CSVgroup == null)
                    CSVgroup = CreateGroup(CSVgroupname);
            }
            if (option == 2)
            {
                EraseContacts();
                if (CSVgroup == null)
                {
                    CSVgroup = CreateGroup(CSVgroupname);
                }
            }

            try
            {
                // The reader and the parser are disposed together at the end of this block,
                // including on the early return after an unmatched header row.
                using (var reader = new StreamReader(ContactsLocation))
                using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture))
                {
                    // The first record has to be read before ReadHeader can take it as the header
                    // row.
                    csv.Read();
                    csv.ReadHeader();

                    bool isFieldValid = true;
                    var realHeadings = new List<string>();
                    var i = 0;
                    // Reads header cells by index until TryGetField fails, which gives the full
                    // list of column names in file order.
                    while (isFieldValid)
                    {
                        // TryGetField returns false once i passes the last column, and that ends
                        // the loop.
                        isFieldValid = csv.TryGetField<string>(i, out var field);
                        if (isFieldValid)
                        {
                            i++;
                            realHeadings.Add(field);
                        }
                    }

                    var foundHeaders = new Dictionary<string, List<string>>();
                    foreach (var header in realHeadings)
                    {
                        // Every header is logged, which shows what was matched when an import
                        // yields no contacts.
                        _log.LogInformation("CSV header: " + header);
                        // Header text with punctuation stripped; each alias from _searchHeaders is
                        // matched as a case-insensitive substring, so one header can land under
                        // several keys, e.g. "Home Address Email" matches both "address" and
                        // "email".
                        var lowerCaseHeader = header.StripPunctuation();
                        foreach (var h in _searchHeaders)
                        {
                            foreach (var value in h.Value)
                            {
                                if (lowerCaseHeader.Contains(value, StringComparison.OrdinalIgnoreCase))
                                {
                                    // _foundHeaders is static and shared by every instance, so
                                    // matches build up across headers and across imports until the
                                    // clearing loops at the end of ImportCsv run.
                                    _foundHeaders[h.Key].Add(header);
                                }
                            }
                            if (_foundHeaders[h.Key].Count != 0)
                            {
                                // foundHeaders stores a reference to the same list held in
                                // _foundHeaders, not a copy, so clearing either one empties both.
                                foundHeaders[h.Key] = _foundHeaders[h.Key];
                            }
                        }
                    }

                    // When no header matches any alias the dialog closes with an error and nothing
                    // is imported. The CSV group and any erase in option 2 have already been done
                    // by this point.
                    if (foundHeaders.Count == 0)
                    {
                        CloseDialog("true");
                        string Error = _errorResource.GetString("ImportContactsError");
                        _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
                        return;
                    }
                    // Each remaining row becomes one contact. Rows are read after the header, so
                    // the first data row is the second line of the file.
                    while (csv.Read())
                    {
                        // Every data row becomes a contact. A row with no usable cells is still
                        // stored, with null names and no details.
                        PersonModel contact = PersonModel.CreatePerson();
                        foreach (var header in foundHeaders)
                        {
                            var headerkey = header.Key;
                            var headervalue = header.Value;
                            if (headervalue != null)
                            {
                                switch (headerkey)
                                {
                                    case "firstname":
                                        // Only the first matched column is used for names. With
                                        // headers "First Name" and "Full Name" both under
                                        // "firstname", only "First Name" is read.
                                        if (csv.GetField(headervalue[0]) != null)
                                            contact.FirstName = csv.GetField(headervalue[0]);
                                        break;

                                    case "lastname":
                                        // Same rule as for first names: only the first column
                                        // matched under "lastname" is read.
                                        if (csv.GetField(headervalue[0]) != null)
                                            contact.LastName = csv.GetField(headervalue[0]);
                                        break;

                                    case "email":
                                        for (int c = 0; c < headervalue.Count; c++)
                                        {
                                            // An email cell is kept only when it is non-empty and
                                            // contains "@". Other columns matched by the "email"
                                            // aliases are skipped.
                                            if (csv.GetField<string>(headervalue[c]) != "")
                                            {
                                                if (csv.GetField<string>(headervalue[c]).Contains("@"))
                                                {
                                                    contact.ContactDetails.Add(new PersonDetail(ContactDetail.Email, csv.GetField(headervalue[c]), PersonDetailType.Work));
                                                }
                                            }
                                        }
                                        break;

                                    case "phone":
                                        // Every matched phone column that has text adds a Home
                                        // detail of type Personal.
                                        for (int c = 0; c < headervalue.Count; c++)
                                        {
                                            if (csv.GetField<string>(headervalue[c]) != null && csv.GetField<string>(headervalue[c]) != "")
                                            {
                                                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, csv.GetField(headervalue[c]), PersonDetailType.Personal));
                                            }
                                        }
                                        // The first detail in the contact becomes primary. This
                                        // may be an email added earlier in the same row if the
                                        // "email" key came before "phone" in foundHeaders.
                                        if (contact.ContactDetails.Count > 0)
                                            contact.ContactDetails.First().PrimaryDetail = true;
                                        break;

                                    case "address":
                                        for (int c = 0; c < headervalue.Count; c++)
                                        {
                                            string checkaddress = csv.GetField<string>(headervalue[c]);
                                            // Cells containing "@" are dropped here, so an email
                                            // column that also matched an address alias is not
                                            // stored as an address.
                                            if (checkaddress != "" && !checkaddress.Contains("@"))
                                            {
                                                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, csv.GetField(headervalue[c]), PersonDetailType.Address));
                                            }
                                        }
                                        break;

                                    case "mobile":
                                        // Mobile numbers are added without touching the primary
                                        // flag. If the phone case ran first for this row, the
                                        // primary detail is already chosen.
                                        for (int c = 0; c < headervalue.Count; c++)
                                        {
                                            if (csv.GetField<string>(headervalue[c]) != null && csv.GetField<string>(headervalue[c]) != "")
                                            {
                                                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, csv.GetField(headervalue[c]), PersonDetailType.Personal));
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        // Each row is saved on its own, so rows stored before a failure stay
                        // stored.
                        AddGroupToContact(contact, CSVgroup);
                        _contactsService.UpdateContact(contact);
                        _contactsService.SaveChanges();
                    }
                    // Reset the found headers and clear lists when needed when adding the next CSV contact
                    foreach (var header in _foundHeaders)
                    {
                        header.Value.Clear();
                    }
                    // This also empties the alias lists built by InitSearchHeaders. A second CSV
                    // import in the same dialog instance then matches no headers unless the
                    // aliases are built again.
                    foreach (var headers in _searchHeaders)
                    {
                        headers.Value.Clear();
                    }
                    foreach (var headers in foundHeaders)
                    {
                        // These lists are the same objects held in _foundHeaders, so this repeats
                        // the clearing done above.
                        headers.Value.Clear();
                    }
                }
            }
            catch (System.Exception e)
            {
                // On failure only the static match lists are reset. The alias lists in
                // _searchHeaders stay intact, so another CSV import in this dialog can still match
                // headers.
                foreach (var header in _foundHeaders)
                {
                    header.Value.Clear();
                }
                // The raw message is logged, then the dialog closes with OK and the localized
                // import error is shown.
                _log.LogInformation(e.Message);
                CloseDialog("true");
                string Error = _errorResource.GetString("ImportContactsError");
                _ea.GetEvent<ShowErrorMessageEvent>().Publish(Error);
            }
        }

        /// <summary>
        /// One empty list per search key. ImportCsv indexes this dictionary by every key in
        /// _searchHeaders, so the two key sets must stay the same.
        /// </summary>
        private static Dictionary<string, List<string>> _foundHeaders = new Dictionary<string, List<string>>()
        {
            { "firstname", new List<string>() },
            { "lastname", new List<string>() },
            { "email", new List<string>() },
            { "phone", new List<string>() },
            { "address", new List<string>() },
            { "mobile", new List<string>() }
        };

        private void AddGroupToContact(PersonModel person, Group g)
        {
            // A contact is linked to each group only once.
            if (!person.Groups.Any(x => x.GroupIdentifier == g.GroupIdentifier))
            {
                person.Groups.Add(new PersonGroup(g.GroupIdentifier));
            }
        }

        private void ImportOutlook()
        {
            // Outlook contacts are tagged with a group named "Outlook", reused if one already
            // exists.
            Group OutlookGroup;
            string OutlookGroupName = "Outlook";
            OutlookGroup = GroupCheck(OutlookGroupName);
            if (option == 1)
            {
                if (OutlookGroup == null)
                    OutlookGroup = CreateGroup(OutlookGroupName);
            }
            if (option == 2)
            {
                EraseContacts();
                if (OutlookGroup == null)
                {
                    OutlookGroup = CreateGroup(OutlookGroupName);
                }
            }
            try
            {
                Microsoft.Office.Interop.Outlook.Application Application = new Microsoft.Office.Interop.Outlook.Application();
                // SelectedStore must be set. A null store throws, and the bare catch below
                // swallows that error.
                foreach (object item in SelectedStore.Folder.Items)
                {
                    // Distribution lists and other non-contact items are skipped.
                    if (!(item is ContactItem items))
                        continue;
                    // Details are gathered in a fixed order: emails, phone numbers, faxes,
                    // addresses, then the picture. That order decides which detail becomes
                    // primary.
                    PersonModel contact = PersonModel.CreatePerson();
                    bool AddPerson = false;
                    // Items are imported only when they have a first or last name. Blank-named
                    // items are dropped.
                    if (items.FirstName != null && items.FirstName != "")
                    {
                        contact.FirstName = items.FirstName;
                        AddPerson = true;
                    }
                    if (items.LastName != null && items.LastName != "")
                    {
                        contact.LastName = items.LastName;
                        AddPerson = true;
                    }
                    if (AddPerson)
                    {
                        // Up to three email addresses are taken, each as a Work Email detail.
                        if (items.Email1Address != null && items.Email1Address != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Email, items.Email1Address, PersonDetailType.Work));
                        }
                        if (items.Email2Address != null && items.Email2Address != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Email, items.Email2Address, PersonDetailType.Work));
                        }
                        if (items.Email3Address != null && items.Email3Address != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Email, items.Email3Address, PersonDetailType.Work));
                        }
                        if (items.MobileTelephoneNumber != null && items.MobileTelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, items.MobileTelephoneNumber, PersonDetailType.Personal));
                        }
                        // Both business numbers become Work details. The other phone fields,
                        // primary and company main included, are filed as Home.
                        if (items.Business2TelephoneNumber != null && items.Business2TelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Work, items.Business2TelephoneNumber, PersonDetailType.Personal));
                        }
                        if (items.BusinessTelephoneNumber != null && items.BusinessTelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Work, items.BusinessTelephoneNumber, PersonDetailType.Personal));
                        }
                        if (items.HomeTelephoneNumber != null && items.HomeTelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, items.HomeTelephoneNumber, PersonDetailType.Personal));
                        }
                        if (items.Home2TelephoneNumber != null && items.Home2TelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, items.Home2TelephoneNumber, PersonDetailType.Personal));
                        }
                        if (items.OtherTelephoneNumber != null && items.OtherTelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, items.OtherTelephoneNumber, PersonDetailType.Personal));
                        }
                        if (items.PrimaryTelephoneNumber != null && items.PrimaryTelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, items.PrimaryTelephoneNumber, PersonDetailType.Personal));
                        }
                        if (items.CompanyMainTelephoneNumber != null && items.CompanyMainTelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, items.CompanyMainTelephoneNumber, PersonDetailType.Personal));
                        }
                        if (items.TTYTDDTelephoneNumber != null && items.TTYTDDTelephoneNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, items.TTYTDDTelephoneNumber, PersonDetailType.Personal));
                        }
                        if (items.BusinessFaxNumber != null && items.BusinessFaxNumber != "")
                        {
                            // Fax numbers get their own Fax detail type and are kept apart from
                            // the phone entries.
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Fax, items.BusinessFaxNumber, PersonDetailType.Fax));
                        }
                        if (items.HomeFaxNumber != null && items.HomeFaxNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Fax, items.HomeFaxNumber, PersonDetailType.Fax));
                        }
                        if (items.OtherFaxNumber != null && items.OtherFaxNumber != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Fax, items.OtherFaxNumber, PersonDetailType.Fax));
                        }
                        if (items.HomeAddress != null && items.HomeAddress != "")
                        {
                            // The full address strings are stored as Address details. The postal
                            // codes below are stored again as separate entries.
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, items.HomeAddress, PersonDetailType.Address));
                        }
                        if (items.BusinessAddress != null && items.BusinessAddress != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, items.BusinessAddress, PersonDetailType.Address));
                        }
                        if (items.OtherAddress != null && items.OtherAddress != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, items.OtherAddress, PersonDetailType.Address));
                        }
                        if (items.MailingAddress != null && items.MailingAddress != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, items.MailingAddress, PersonDetailType.Address));
                        }
                        if (items.BusinessAddressPostalCode != null && items.BusinessAddressPostalCode != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, items.BusinessAddressPostalCode, PersonDetailType.Address));
                        }
                        if (items.HomeAddressPostalCode != null && items.HomeAddressPostalCode != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, items.HomeAddressPostalCode, PersonDetailType.Address));
                        }
                        if (items.OtherAddressPostalCode != null && items.OtherAddressPostalCode != "")
                        {
                            contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, items.OtherAddressPostalCode, PersonDetailType.Address));
                        }

                        if (items.HasPicture)
                        {
                            String imagepath = "";
                            // Outlook keeps a contact's photo as an attachment named
                            // ContactPicture.jpg, and only that attachment is looked up.
                            if (items.Attachments["ContactPicture.jpg"] != null)
                            {
                                try
                                {
                                    Attachment obj = items.Attachments["ContactPicture.jpg"];
                                    // The picture is written to a temporary file named by EntryID
                                    // under AppData, read back into bytes, and deleted. A failure
                                    // anywhere in this step only loses the image.
                                    imagepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + items.EntryID + ".jpg";
                                    obj.SaveAsFile(imagepath);
                                    // ReadImageFile loads the whole file into memory, so the
                                    // temporary file can be deleted straight after.
                                    contact.Image = ReadImageFile(imagepath);
                                    File.Delete(imagepath);
                                }
                                catch (System.Exception)
                                {
                                    
                                }
                            }
                        }
                        // The first detail added becomes primary, so Email1 wins over phone
                        // numbers when it is present.
                        if (contact.ContactDetails.Count > 0)
                            contact.ContactDetails.First().PrimaryDetail = true;
                        // Contacts are only queued here. The single SaveChanges after the loop
                        // persists the whole folder.
                        AddGroupToContact(contact, OutlookGroup);
                        _contactsService.UpdateContact(contact);
                    }
                }
                _contactsService.SaveChanges();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns all bytes of the file. FileInfo.Length throws FileNotFoundException when the
        /// path does not exist.
        /// </summary>
        public static byte[] ReadImageFile(string imageLocation)
        {
            byte[] imageData = null;
            FileInfo fileInfo = new FileInfo(imageLocation);
            long imageFileLength = fileInfo.Length;
            using (System.IO.FileStream fs = new FileStream(imageLocation, FileMode.Open, FileAccess.Read))
            {
                // The reader is not disposed on its own. The surrounding using block closes the
                // FileStream under it.
                BinaryReader br = new BinaryReader(fs);
                // The cast to int limits images to 2 GB. The length is taken before opening, so a
                // file that changes in between may be read short.
                imageData = br.ReadBytes((int)imageFileLength);
            }
            return imageData;
        }
        #endregion ICommand Methods

        #region Dialog Methods

        /// <summary>
        /// Closes the dialog without running any import or changing contacts.
        /// </summary>
        public void Cancel()
        {
            CloseDialog("true");
        }

        private void CancelEditDialog()
        {
            CloseDialog("false");
        }

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // The comparison ignores case. "true" maps to OK, "false" to Cancel, and anything
            // else, null included, to None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        /// <summary>
        /// Invokes with the null-conditional operator, so nothing happens when no dialog host has
        /// subscribed.
        /// </summary>
        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// The dialog never refuses to close, including while an import method is still running on
        /// the UI thread.
        /// </summary>
        public virtual bool CanCloseDialog() => true;

        public virtual void OnDialogClosed()
        {
        }

        /// <summary>
        /// No dialog parameters are read. All state comes from the constructor and from the bound
        /// properties.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
        }

        #endregion Dialog Methods
    }
}
