using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Edit contact model, supports the editing of contact information
    /// </summary>
    public class EditContactViewModel : BindableBase, IDialogAware
    {
        #region Declarations

        private IStringResource _stringResource;                                            // string resources
        private IContactsService _contactsService;                                          // contact services, we need to refresh the contact
        private PersonModel _contact;                                                       // contact being edited
        private ObservableCollection<StringWrapper> _grouplist = new ObservableCollection<StringWrapper>();      // list of calculated group memberships - bodge
        private ObservableCollection<Group> _groups;                                        // all library contact groups
        private ICollectionView _phonedetails;                                              // contact person details, phone numbers, emails, etc
        private string _title;                                                              // title displayed in dialog
        private ContactDetail _detailSelection;                                             // used to tell which details page to show, and what to add
        private string _entry = "";                                                         // contact person detail entry
        private string _noneText;                                                           // string resource - "None"
        private PersonDetail _priamryDetail;                                                // primary person detail 
        private ImageSource _profileImage;                                                  // profile image, as a bitmap

        /// <summary>
        /// Group membership text of the contact, as displayed in the dialog
        /// </summary>
        public ObservableCollection<StringWrapper> GroupList
        {
            get => _grouplist;
            set => SetProperty(ref _grouplist, value);
        }

        /// <summary>
        /// Library contact groups
        /// </summary>
        public ObservableCollection<Group> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        /// <summary>
        /// Gets phone details view model
        /// </summary>
        public ICollectionView PhoneDetails { get => _phonedetails; }

        /// <summary>
        /// Cancels edits button handler
        /// </summary>
        public DelegateCommand CancelEditDialogCommand { get; private set; }

        /// <summary>
        /// Remove contact avatar button handler
        /// </summary>
        public DelegateCommand RemoveContactAvatarCommand { get; private set; }

        /// <summary>
        /// Save edits to contact button handler
        /// </summary>
        public DelegateCommand SaveEditsCommand { get; private set; }

        /// <summary>
        /// Delete contact button handler
        /// 
        /// Dangerous if mishandled
        /// </summary>
        public DelegateCommand DeleteContactCommand { get; private set; }

        /// <summary>
        /// Add contact detail button handler
        /// </summary>
        public DelegateCommand AddContactDetailCommand { get; private set; }

        /// <summary>
        /// New "profile" image
        /// </summary>
        public DelegateCommand NewProfileImageCommand { get; private set; }

        /// <summary>
        /// Delete contact person detail
        /// </summary>
        public DelegateCommand<PersonDetail> DeleteContactDetailCommand { get; private set; }

        /// <summary>
        /// Primary person deetail
        /// </summary>
        public DelegateCommand PrimaryDetailChangedCommand { get; private set; }

        /// <summary>
        /// Add group to contact
        /// </summary>
        public DelegateCommand<Group> AddGroupCommand { get; private set; }

        /// <summary>
        /// Remove group from contact
        /// </summary>
        public DelegateCommand<Group> RemoveGroupCommand { get; private set; }

        /// <summary>
        /// Contact record of contact being edited
        /// </summary>
        public PersonModel Contact
        {
            get => _contact;
            set => SetProperty(ref _contact, value);
        }

        #endregion

        #region Constructor and bindable properties

        /// <summary>
        /// Constructor for the edit contact model
        /// </summary>
        /// <param name="contactsservice"></param>
        /// <param name="stringResource"></param>
        public EditContactViewModel(IContactsService contactsservice, IStringResource stringResource)
        {
            _contactsService = contactsservice;
            // This is the service's own collection, so groups changed through the service also
            // show here.
            Groups = _contactsService.Groups;
            _stringResource = stringResource;

            CancelEditDialogCommand = new DelegateCommand(CancelEditDialog);
            RemoveContactAvatarCommand = new DelegateCommand(RemoveAvatar);
            SaveEditsCommand = new DelegateCommand(SaveEdits);
            DeleteContactCommand = new DelegateCommand(DeleteContact);
            AddContactDetailCommand = new DelegateCommand(AddContactDetail);
            NewProfileImageCommand = new DelegateCommand(LoadButtonFromFile);
            DeleteContactDetailCommand = new DelegateCommand<PersonDetail>(DeleteContactDetail);
            PrimaryDetailChangedCommand = new DelegateCommand(PrimaryDetailChange);
            AddGroupCommand = new DelegateCommand<Group>(AddGroupToContact);
            RemoveGroupCommand = new DelegateCommand<Group>(RemoveGroupFromContact);
            NoneText = _stringResource.GetString("None");
            // This single wrapper is what CreateGroupListText edits through First(). It must be
            // added before any group text is built.
            GroupList.Add(new StringWrapper(NoneText));
            // The default picture is a relative pack resource inside the application.
            ProfileImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/user2.png", UriKind.Relative));
            Title = stringResource.GetString("ContactProfile");
        }

        /// <summary>
        /// Title bar text
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Used in the group membership description box to set it to "none" when there aren't any
        /// </summary>
        public string NoneText
        {
            get { return _noneText; }
            set { SetProperty(ref _noneText, value); }
        }
        /// <summary>
        /// Primary phone number detail of the contact
        /// </summary>
        public PersonDetail SelectedPrimaryDetail
        {
            get { return _priamryDetail; }
            set { SetProperty(ref _priamryDetail, value); }
        }

        public string DetailEntry
        {
            get { return _entry; }
            set { SetProperty(ref _entry, value); }
        }
        public ContactDetail ContactDetailSelection
        {
            get { return _detailSelection; }
            set { SetProperty(ref _detailSelection, value); }
        }

        /// <summary>
        /// Event for IDialogAware - raised when what to close dialog
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        #endregion

        #region add/Remove groups

        /// <summary>
        /// Adds selected group from all groups list to groups this contact is a member of
        /// </summary>
        /// <param name="g"></param>
        private void AddGroupToContact(Group g)
        {
            // Groups are matched by identifier, so adding a group the contact already has does
            // nothing.
            if (Contact.Groups.Any(x => x.GroupIdentifier == g.GroupIdentifier) == false)
            {
                Contact.Groups.Add(new PersonGroup(g.GroupIdentifier));
                CreateGroupListText();
            }
        }

        /// <summary>
        /// Fills in the group membership text of the contact
        /// </summary>
        private void CreateGroupListText()
        {
            // same bodge as the contacts display, except we're dealing with a list of names

            GroupList.First().Content = "";

            // GroupList always holds exactly one wrapper, added in the constructor, and only its
            // text is rewritten. With no groups, the text shows the "None" string.
            if (Contact.Groups.Count == 0)
            {
                GroupList.First().Content = NoneText;
            }
            else
            {
                ObservableCollection<Group> allg = _contactsService.Groups;
                System.Collections.Generic.List<Group> templist = new System.Collections.Generic.List<Group>();

                // Names follow the order of the library groups, not the contact's order.
                // Memberships whose identifier is not in the library are skipped. For example,
                // library groups Family and Work plus a membership in Work and Family give
                // "Family, Work".
                for (int x = 0; x < allg.Count; x++)
                {
                    if (Contact.Groups.FirstOrDefault(z => z.GroupIdentifier == allg[x].GroupIdentifier) != null)
                        templist.Add(allg[x]);
                }

                for (int f = 0; f < templist.Count; f++)
                {
                    if (f == 0)
                    {
                        GroupList.First().Content += templist[f].Name;
                    }
                    else
                    {
                        GroupList.First().Content += $@", {templist[f].Name}";
                    }
                }
            }

            // Only the Content of the existing item changes, so the view is refreshed to redisplay
            // it.
            CollectionViewSource.GetDefaultView(GroupList).Refresh();
        }

        /// <summary>
        /// Removes the selected group from the contact's groups
        /// </summary>
        /// <param name="g"></param>
        public void RemoveGroupFromContact(Group g)
        {
            // SingleOrDefault throws if two memberships share an identifier. AddGroupToContact
            // never adds such a duplicate.
            PersonGroup tobeRemoved = Contact.Groups.SingleOrDefault(x => x.GroupIdentifier == g.GroupIdentifier);
            if (tobeRemoved != null)
            {
                Contact.Groups.Remove(tobeRemoved);
                CreateGroupListText();
            }
        }
        #endregion

        #region img mgmt

        /// <summary>
        /// People Contact image
        /// </summary>
        public ImageSource ProfileImage
        {
            get => _profileImage;
            set => SetProperty(ref _profileImage, value);
        }

        /// <summary>
        /// Loads image from a selected file
        /// </summary>
        private void LoadButtonFromFile()
        {
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Image files (*.jpg, *.jpeg, *.bmp, *.gif, *.png) | *.jpg; *.jpeg; *.bmp; *.gif; *.png"
            };

            if (op.ShowDialog() == true)
            {
                // The chosen file is converted to bytes and stored on the contact. ProfileImage is
                // not changed here.
                System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage(new Uri(op.FileName));
                Contact.Image = ImageUtility.BitMaptoByteArray(img);
            }
        }

        /// <summary>
        /// Removes the avatar image
        /// </summary>
        private void RemoveAvatar()
        {
            // A null image removes the avatar from the contact record. ProfileImage is not changed
            // here.
            Contact.Image = null;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Primary contact detail handler
        /// </summary>
        private void PrimaryDetailChange()
        {
            // All details are cleared before the selection is marked primary, which leaves exactly
            // one primary detail. A null selection changes nothing.
            if (SelectedPrimaryDetail != null)
            {
                foreach (PersonDetail pd in Contact.ContactDetails)
                {
                    pd.PrimaryDetail = false;
                }

                SelectedPrimaryDetail.PrimaryDetail = true;
            }
        }

        /// <summary>
        /// Delete person detail from contact
        /// </summary>
        /// <param name="pd"></param>
        private void DeleteContactDetail(PersonDetail pd)
        {
            // If the removed detail was primary, every flag is cleared so that no stale primary is
            // left behind.
            if (pd.PrimaryDetail)
            {
                foreach (PersonDetail p in Contact.ContactDetails)
                    p.PrimaryDetail = false;
            }

            Contact.ContactDetails.Remove(pd);

            if (Contact.ContactDetails.Count == 0)
                SelectedPrimaryDetail = null;
            else
            {
                // If no phone number remains, SelectedPrimaryDetail becomes null and no detail is
                // primary.
                SelectedPrimaryDetail = Contact.ContactDetails.FirstOrDefault(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber)
                    ?? Contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber); // existing primary kept, else first remaining phone number becomes primary
                if (SelectedPrimaryDetail != null)
                    SelectedPrimaryDetail.PrimaryDetail = true;
            }

            _phonedetails.Refresh();                                                                                            // refresh view
        }

        /// <summary>
        /// Creates a new contact detail and adds it to the contact being edited
        /// </summary>
        private void AddContactDetail()
        {
            PersonDetailType ext = PersonDetailType.PhoneNumber;

            if (ContactDetailSelection == ContactDetail.Softphone)
                ext = PersonDetailType.SipAccount;
            else if (ContactDetailSelection == ContactDetail.PhoneNumber)
                ext = PersonDetailType.PhoneNumber;
            else if (ContactDetailSelection == ContactDetail.Email)
                ext = PersonDetailType.PhoneNumber;
            else if (ContactDetailSelection == ContactDetail.Address)
                ext = PersonDetailType.PhoneNumber;
            else if (ContactDetailSelection == ContactDetail.Company)
                ext = PersonDetailType.PhoneNumber;
            else if (ContactDetailSelection == ContactDetail.Notes)
                ext = PersonDetailType.PhoneNumber;
            else if (ContactDetailSelection == ContactDetail.HashTag)
                ext = PersonDetailType.HashTag;
            else if (ContactDetailSelection == ContactDetail.QuickDial)
                ext = PersonDetailType.QuickDial;
            else if (ContactDetailSelection == ContactDetail.Twitter)
                ext = PersonDetailType.Twitter;

            // The entry text is stored as typed. An empty DetailEntry still adds a detail.
            PersonDetail pd = new PersonDetail(ContactDetailSelection, DetailEntry, ext);
            Contact.ContactDetails.Add(pd);

            // The new detail becomes primary only when it is the contact's only detail and is a
            // phone number. Later additions never change the primary.
            if (Contact.ContactDetails.Count == 1 && pd.DetailType == PersonDetailType.PhoneNumber)      // first phone number added? make it primary
            {
                pd.PrimaryDetail = true;
                SelectedPrimaryDetail = pd;
            }


            _phonedetails.Refresh();            // newly added person detail's phone number details not shown, refreshing the view helps
        }

        /// <summary>
        /// Closes edit contact dialog
        /// </summary>
        private void CancelEditDialog()
        {
            CloseDialog("false");
        }

        /// <summary>
        /// Saves contact edits and closes dialog
        /// </summary>
        private void SaveEdits()
        {
            // Saving requires both names to differ from the empty string. Otherwise the dialog
            // stays open and nothing is saved.
            if (Contact.FirstName != "" && Contact.LastName != "")
            {
                // Update comes before SaveChanges so that the saved store includes the edits. The
                // dialog closes with OK only after both calls return.
                _contactsService.UpdateContact(Contact);
                _contactsService.SaveChanges();
                CloseDialog("true");
            }
        }

        /// <summary>
        /// Deletes contact, returns true (contact deleted)
        /// </summary>
        private void DeleteContact()
        {
            // The contact is removed and then saved. The OK result here means the contact was
            // deleted, not edited.
            _contactsService.RemoveContact(Contact);
            _contactsService.SaveChanges();
            CloseDialog("true");
        }

        /// <summary>
        /// Closes dialog by raising Close event
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // Case-insensitive and null-safe. "true" gives OK, "false" gives Cancel, and any other
            // value gives ButtonResult.None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        /// <summary>
        /// Raises Close event to close dialog
        /// </summary>
        /// <param name="dialogResult"></param>
        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// Can dialog close - always returns true
        /// </summary>
        /// <returns></returns>
        public virtual bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Called by Prism when dialog is closed
        /// </summary>
        public virtual void OnDialogClosed()
        { }

        /// <summary>
        /// Refreshes the phone details media list
        /// </summary>
        private void RefreshDetails()
        {
            _phonedetails.Refresh();
        }

        /// <summary>
        /// Used to filter only the phone number details from the all person details list - good for combo boxes
        /// with connettivity
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool PhoneNumbersFilter(object item)        // used to display only phone numbers in the connectivity combo boxees
        {
            // Every item must be a PersonDetail. For any other item, the cast yields null and the
            // property read throws.
            return (item as PersonDetail).DetailType == PersonDetailType.PhoneNumber;
        }

        /// <summary>
        ///  Called by Prism when dialog is opened and loaded with parameters, if any
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // Contact must be set first, because the group text, the details view and the primary
            // lookup all read it.
            Contact = parameters.GetValue<PersonModel>("person");                                       // the selected contact from contacts list
            CreateGroupListText();

            // The default view is shared by every binding to this ContactDetails collection, so
            // Refresh calls elsewhere act on the same view.
            _phonedetails = CollectionViewSource.GetDefaultView(Contact.ContactDetails);
            // SingleOrDefault throws if more than one phone number is marked primary. If none is
            // marked, the result is null.
            SelectedPrimaryDetail = Contact.ContactDetails.SingleOrDefault(x => x.PrimaryDetail == true && x.DetailType == PersonDetailType.PhoneNumber);
        }

        #endregion
    }
}
