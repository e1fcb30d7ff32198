/*
 * Backs the contact display and edit screens around a single PersonModel: its details are mirrored
 * into a DynamicData cache that feeds a filtered read-only list, and a cropped or removed avatar
 * is held as pending state until SaveEdits writes it to the contact. OnNavigatedTo rebuilds state
 * from the navigation parameters; the commands then change the contact and call
 * RefreshContactDetailState so derived flags and SaveEditsCommand follow. Calls, messaging,
 * favourites, busy lamp, presence and deletion go out through the call, contacts and background
 * services, Prism region navigation and event-aggregator events, with Windows, macOS and Linux
 * getting tablet views and dialogs.
 */
using DynamicData.Binding;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DynamicData;
using SkiaSharp;

using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Regions;

using System.Reactive;  
using System.Threading.Tasks;

using welvorix.core;
using welvorix.services.interfaces;
using static welvorix.core.Events;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using System.IO;
using DynamicData.Aggregation;
using Avalonia;
using Avalonia.Layout;
using Avalonia.Media;


namespace welvorix.avalonia;

/// <summary>
/// Also implements IContactImageAvailableHandler, so an image handed in from outside goes through
/// the same cropper path as one picked from a file.
/// </summary>
public class EditContactViewModel : ViewModelBase, IContactImageAvailableHandler
{
    /// <summary>
    /// Set only while UpdateGroups rebuilds SelectedGroups. Any group-changed command that arrives
    /// during the rebuild is ignored, so the contact's own groups are not added or removed again.
    /// </summary>
    private bool _updatingGroups;
    private IStringResource _stringResource;
    private IBackgroundService _backgroundService;
    private IContactsService _contactsService;
    private ISettingsService _settingsService;
    private IRegionManager _regionManager;
    /// <summary>
    /// The new modifier hides a member of the same name in ViewModelBase. This class reads only its
    /// own field, which the constructor assigns.
    /// </summary>
    private new IFilePickerService _filePickerService;
    private IAudioService _audioService;
    private ICallControl _callControl;
    private ObservableCollection<ContactDetail> _detailTypes = new ObservableCollection<ContactDetail>();
    private ObservableCollection<StringWrapper> _grouplist = new ObservableCollection<StringWrapper>();
    /// <summary>
    /// Typed as object so it can hold a multi-select list's selection. UpdateGroups fills it with
    /// Group instances taken from Groups and casts them back when logging.
    /// </summary>
    private ObservableCollection<object> _selectedGroups = new ObservableCollection<object>();
    private ObservableCollection<Group> _groups = new ObservableCollection<Group>();
    private PersonModel _contact;
    private byte[] _originalImage;
    /// <summary>
    /// A cropped image that has not yet been written to Contact.Image. Only SaveEdits copies it
    /// onto the contact.
    /// </summary>
    private byte[] _pendingImage;
    /// <summary>
    /// Marks that the avatar should be cleared on save. DisplayImage treats it as stronger than any
    /// pending or stored image.
    /// </summary>
    private bool _pendingImageRemoved;
    private IMakeCall _makecall;
    private IEventAggregator _ea;
    private bool _newContact;
    private bool _contactHasDetails = false;
    private string _title = string.Empty;
    private string _noneText = string.Empty;
    /// <summary>
    /// Flipped rather than set, so every call-mode update changes the value and raises a change
    /// notification even when the mode itself is unchanged.
    /// </summary>
    private bool _callmodetrigger;
    private CallModeDetails? _callModeDetails;
    private string _entry = "";
    private bool _contactHasGroups;
    private bool _saveEnabled;
    private bool _detailBtnEnabled;
    private bool _editContactTrigger;
    private bool _fromFavourites;
    private PersonDetail _priamryDetail;
    private ContactDetail _detailSelection;
    private bool _editGroupsTrigger;
    private Image _profileImage;
    private SubscriptionToken _cropperResultToken;
    private SubscriptionToken _cropperCloseToken;
    /// <summary>
    /// Keyed by PersonDetail.Id, so details that share an Id collapse into one cache entry.
    /// OnNavigatedTo refills it and the detail commands keep it up to date.
    /// </summary>
    private DynamicData.SourceCache<PersonDetail, int> _sourceCache = new DynamicData.SourceCache<PersonDetail, int>(x => x.Id);
    /// <summary>
    /// Filled by the Bind step of the pipeline the constructor builds; ContactDetails exposes it
    /// read-only.
    /// </summary>
    private readonly ReadOnlyObservableCollection<PersonDetail> _contactdetails;

    public ObservableCollection<ContactDetail> ContactDetailTypes
    {
        get
        {
            return _detailTypes;
        }
        set
        {
            SetProperty(ref _detailTypes, value);
        }
    }
    public ObservableCollection<StringWrapper> GroupList
    {
        get
        {
            return _grouplist;
        }
        set
        {
            SetProperty(ref _grouplist, value);
        }
    }
    public ObservableCollection<object> SelectedGroups
    {
        get
        {
            return _selectedGroups;
        }
        set
        {
            SetProperty(ref _selectedGroups, value);
        }
    }
    public ObservableCollection<Group> Groups
    {
        get
        {
            return _groups;
        }
        set
        {
            // GroupsAvailable is re-raised only when a different collection instance is assigned,
            // not when items are added to or removed from the current one.
            if (SetProperty(ref _groups, value))
                RaisePropertyChanged(nameof(GroupsAvailable));
        }
    }

    /// <summary>
    /// A null Groups makes the lifted comparison false, so no groups are reported.
    /// </summary>
    public bool GroupsAvailable => Groups?.Count > 0;


    public bool ContactHasDetails
    {
        // Computed from the contact on every read and true only when there are two or more
        // details. The setter exists so RefreshContactDetailState can raise a change notification;
        // SetProperty raises it only when the value differs from the stored field.
        get => Contact != null && Contact.ContactDetails != null && Contact.ContactDetails.Count > 1;
        set
        {
            SetProperty(ref _contactHasDetails, value);
        }
    }
    public bool HasMultiplePhoneDetails
    {
        // The null-conditional count makes a null detail list compare as false. Example: two
        // PhoneNumber details and one Email gives 2 > 1, so the result is true.
        get => Contact != null && Contact.ContactDetails?.Count(x => x.DetailType==PersonDetailType.PhoneNumber) > 1;
    }

    public bool CallModeTrigger
    {
        get => _callmodetrigger;
        set { SetProperty(ref _callmodetrigger, value); }
    }

    public CallModeDetails? CallModeDetails
    {
        get
        {
            return _callModeDetails;
        }
        set
        {
            SetProperty(ref _callModeDetails, value);
        }
    }
    public bool ContactHasGroups
    {
        // False when there is no contact, when its Groups list is null, or when the list is empty.
        get => Contact != null && Contact.Groups != null && Contact.Groups?.Count > 0;
        set { SetProperty(ref _contactHasGroups, value); }
    }

    public bool SaveEnabled
    {
        // Bindings always get a fresh HasSaveableContent result. The setter only stores a field
        // and raises a change notification when that field changes.
        get => HasSaveableContent();
        set {SetProperty(ref _saveEnabled, value); }
    }

    /// <summary>
    /// The contact can be saved if it has a first or last name, or any detail with non-blank text.
    /// Example: empty names and one detail of "  " gives false; adding a detail "123" gives true.
    /// Names use IsNullOrEmpty, so a name of a single space already counts.
    /// </summary>
    private bool HasSaveableContent()
    {
        return !string.IsNullOrEmpty(Contact?.FirstName) || !string.IsNullOrEmpty(Contact?.LastName) ||
               Contact?.ContactDetails?.Any(d => !string.IsNullOrWhiteSpace(d?.Detail)) == true;
    }

    /// <summary>
    /// Precedence runs removed, then pending, then stored. After RemoveAvatar the result is null
    /// even when the contact has an image; after a crop the cropped bytes are shown; otherwise
    /// Contact.Image is shown.
    /// </summary>
    public byte[] DisplayImage => _pendingImageRemoved ? null : _pendingImage ?? Contact?.Image;

    /// <summary>
    /// A zero-length array counts as no image, the same as null.
    /// </summary>
    public bool HasDisplayImage => DisplayImage != null && DisplayImage.Length > 0;

    public bool DetailBtnEnabled
    {
        set { SetProperty(ref _detailBtnEnabled, value); }
    }
    public bool EditContactTrigger
    {
        get => _editContactTrigger;
        set { SetProperty(ref _editContactTrigger, value); }
    }
    public DelegateCommand EnableBLFCommand { get; private set; }
    public DelegateCommand EnablePresenceCommand { get; private set; }
    public DelegateCommand<PersonModel> AddFavoritesCommand { get; private set; }
    public DelegateCommand<PersonDetail> CallContactCommand { get; private set; }
    public DelegateCommand<PersonDetail> TransferContactCommand { get; private set; }
    public DelegateCommand<PersonDetail> ForwardContactCommand { get; private set; }
    public DelegateCommand VoiceCallPrimaryCommand { get; private set; }
    public DelegateCommand VideoCallPrimaryCommand { get; private set; }
    public DelegateCommand MessagePrimaryCommand { get; private set; }
    public DelegateCommand NavigatebackCommand { get; private set; }
    public DelegateCommand NavigateBackToMasterCommand { get; private set; }
    public DelegateCommand RemoveContactAvatarCommand { get; private set; }
    public DelegateCommand EditContactCommand { get; private set; }
    public DelegateCommand SaveEditsCommand { get; private set; }
    public DelegateCommand DeleteContactCommand { get; private set; }
    public DelegateCommand AddContactDetailCommand { get; private set; }
    public DelegateCommand NewProfileImageCommand { get; private set; }
    public DelegateCommand<PersonDetail> DeleteContactDetailCommand { get; private set; }
    public DelegateCommand<PersonDetail> PrimaryDetailChangedCommand { get; private set; }
    public DelegateCommand<GroupChangedParams> ContactGroupChangedCommand { get; private set; }
    public DelegateCommand<Group> AddGroupCommand { get; private set; }
    public DelegateCommand<Group> RemoveGroupCommand { get; private set; }
    public DelegateCommand SendDeleteContactCommand { get; private set; }

    /// <summary>
    /// Moves the PropertyChanged handler from the old contact to the new one, so only the current
    /// contact can re-evaluate SaveEnabled.
    /// </summary>
    public PersonModel Contact
    {
        get => _contact;
        set
        {
            if (_contact != null)
            {
                _contact.PropertyChanged -= Contact_PropertyChanged;
            }
            // Pending image state is discarded whenever the contact becomes null or has a
            // different Id. It is kept when the same contact, by Id, is assigned again.
            if (value == null || _contact == null || value.Id != _contact.Id)
            {
                _pendingImage = null;
                _pendingImageRemoved = false;
            }
            SetProperty(ref _contact, value);
            if (_contact != null)
            {
                _contact.PropertyChanged += Contact_PropertyChanged;
                // Records the contact's stored image at the moment of assignment.
                _originalImage = _contact.Image;
            }
            // DisplayImage and HasDisplayImage depend on Contact, so they are raised on every
            // assignment, including null.
            RaisePropertyChanged(nameof(DisplayImage));
            RaisePropertyChanged(nameof(HasDisplayImage));
        }
    }

    private void Contact_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only name and image changes affect whether saving is possible here. Detail edits refresh
        // the save state through RefreshContactDetailState instead.
        if (e.PropertyName == nameof(PersonModel.FirstName) ||
            e.PropertyName == nameof(PersonModel.LastName) ||
            e.PropertyName == nameof(PersonModel.Image))
        {
            RaisePropertyChanged(nameof(SaveEnabled));
            SaveEditsCommand.RaiseCanExecuteChanged();
        }
    }

    private bool CanSaveEdits()
    {
        return HasSaveableContent();
    }

    public EditContactViewModel(IBackgroundService backgroundService, ICallControl callControl, IContactsService contactsservice, IRegionManager regionManager, IEventAggregator ea, IFilePickerService filePickerService,IStringResource stringResource,IMakeCall makecall,IAudioService audioService,ISettingsService settingsService)
    {
        _callControl = callControl;
        _backgroundService = backgroundService;
        _contactsService = contactsservice;
        _settingsService = settingsService;
        Groups = _contactsService.Groups;
        _stringResource = stringResource;
        _regionManager = regionManager;
        _filePickerService = filePickerService;
        _audioService = audioService;
        _makecall = makecall;
        _ea = ea;
        // A blank person is in place from construction, so getters that read Contact have an
        // object before the first navigation supplies one.
        Contact = PersonModel.CreatePerson();
        NavigatebackCommand = new DelegateCommand(NavigateBack);
        NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
        RemoveContactAvatarCommand = new DelegateCommand(RemoveAvatar);
        SaveEditsCommand = new DelegateCommand(SaveEdits);
        AddFavoritesCommand = new DelegateCommand<PersonModel>(AddFavorite);
        EnableBLFCommand = new DelegateCommand(EnableBLF);
        EnablePresenceCommand = new DelegateCommand(EnablePresence);
        EditContactCommand = new DelegateCommand(EditContact);
        DeleteContactCommand = new DelegateCommand(DeleteContact);
        AddContactDetailCommand = new DelegateCommand(AddContactDetail);
        NewProfileImageCommand = new DelegateCommand(LoadButtonFromFile);
        SendDeleteContactCommand = new DelegateCommand(SendDeleteContact);
        CallContactCommand = new DelegateCommand<PersonDetail>(CallContact);
        TransferContactCommand = new DelegateCommand<PersonDetail>(TransferContact);
        ForwardContactCommand = new DelegateCommand<PersonDetail>(ForwardContact);
        VoiceCallPrimaryCommand = new DelegateCommand(VoiceCallPrimary);
        VideoCallPrimaryCommand = new DelegateCommand(VideoCallPrimary);
        MessagePrimaryCommand = new DelegateCommand(MessagePrimary);
        DeleteContactDetailCommand = new DelegateCommand<PersonDetail>(DeleteContactDetail);
        PrimaryDetailChangedCommand = new DelegateCommand<PersonDetail>(PrimaryDetailChange);
        ContactGroupChangedCommand = new DelegateCommand<GroupChangedParams>(ContactGroupChanged);
        AddGroupCommand = new DelegateCommand<Group>(AddGroupToContact);
        RemoveGroupCommand = new DelegateCommand<Group>(RemoveGroupFromContact);

        // The localized "None" text is the first entry of GroupList.
        NoneText = _stringResource.GetString("None");
        GroupList.Add(new StringWrapper(NoneText));

        // This is the starting call mode. Later changes arrive through the CallModeNotification
        // subscription below, which is delivered on the UI thread.
        CallModeDetails = _callControl.GetCallMode();
        CallModeTrigger = false;

        // The setter only updates the backing field. Bound views still read the computed getter.
        if (Contact!=null&&HasSaveableContent())
        {
            SaveEnabled = true;
        }
        else
        {
            SaveEnabled = false;
        }

        Title = _stringResource.GetString("EditContact");
        // Enum.GetValues lists the members in ascending order of their underlying values, so the
        // picker follows that order.
        ContactDetailTypes = Enum.GetValues(typeof(ContactDetail)).Cast<ContactDetail>().ToObservableCollection<ContactDetail>();
        _ea.GetEvent<CallModeNotification>().Subscribe(UpdateCallMode, ThreadOption.UIThread);

        // Pipeline: DeferUntilLoaded holds back changesets until the cache has first been loaded,
        // Filter drops SIP-address details, and Bind writes into _contactdetails, switching to a
        // full reset for changesets larger than 25. The subscription is never disposed, so it
        // lives as long as the view model.
        _sourceCache.Connect().DeferUntilLoaded().Filter(x=>x.DetailType!=PersonDetailType.SipAddress).Bind(out _contactdetails,25).Subscribe();
    }

    public string Title
    {
        get => _title;
        set { SetProperty(ref _title, value); }
    }
    public string NoneText
    {
        get => _noneText;
        set { SetProperty(ref _noneText, value); }
    }

    public PersonDetail SelectedPrimaryDetail
    {
        get => _priamryDetail;
        set
        {
            // The primary-detail picker depends on how many phone numbers exist, so that flag is
            // re-raised with each new selection.
            if(SetProperty(ref _priamryDetail, value))
                RaisePropertyChanged(nameof(HasMultiplePhoneDetails));
        }
    }
    public string DetailEntry
    {
        get => _entry;
        set
        {
            SetProperty(ref _entry, value);
        }
    }
    public ContactDetail ContactDetailSelection
    {
        get
        {
            return _detailSelection;
        }
        set
        {
            SetProperty(ref _detailSelection, value);
        }
    }
    /// <summary>
    /// Handles CallModeNotification on the UI thread and flips CallModeTrigger so bindings that
    /// depend on it re-evaluate.
    /// </summary>
    private void UpdateCallMode(CallModeDetails cmd)
    {
        CallModeDetails = cmd;
        CallModeTrigger = !CallModeTrigger;
    }
    /// <summary>
    /// Works on the person passed as the command parameter, which may not be Contact. It toggles
    /// the favourite flag, saves it and publishes RefreshContactsAdd.
    /// </summary>
    private void AddFavorite(PersonModel person)
    {
        if (person != null)
        {
            person.Favorite = !person.Favorite;
            _contactsService.UpdateContact(person);
            _ea.GetEvent<RefreshContactsAdd>().Publish(person);
        }
    }
    /// <summary>
    /// The toggled flag is saved and announced first. The busy-lamp subscription is sent only when
    /// there is an active profile and a target detail, which is the detail flagged primary or,
    /// failing that, the first detail of any type.
    /// </summary>
    private void EnableBLF()
    {
        if (Contact != null)
        {
            Contact.BusyLamp = !Contact.BusyLamp;
            _contactsService.UpdateContact(Contact);
            _ea.GetEvent<RefreshContactsAdd>().Publish(Contact);
            var profile = _settingsService.ActiveProfile();
            var primaryDetail = Contact.ContactDetails?.FirstOrDefault(d => d.PrimaryDetail) ?? Contact.ContactDetails?.FirstOrDefault();
            if (profile != null && primaryDetail != null)
            {
                BusyLampSubscribeEvent e = new(profile.ProfileId, primaryDetail.Detail, Contact.BusyLamp);
                _backgroundService.SendConnectionEvent(e);
            }
        }
    }
    /// <summary>
    /// Unlike EnableBLF, presence targets the first detail in list order whatever its primary flag,
    /// and no subscription event is sent when that detail's text is empty.
    /// </summary>
    private void EnablePresence()
    {
        if (Contact != null)
        {
            Contact.PresenceEnabled = !Contact.PresenceEnabled;
            _contactsService.UpdateContact(Contact);
            _ea.GetEvent<RefreshContactsAdd>().Publish(Contact);
            if(Contact.ContactDetails?.Count>0)
            {
                string detail = Contact.ContactDetails.First().Detail;
                if(!string.IsNullOrEmpty(detail)) 
                {
                    PresenceSubscribeEvent e1 = new(_settingsService.ActiveProfile().ProfileId, detail, Contact.PresenceEnabled); 
                    _backgroundService.SendConnectionEvent(e1);
                }
            }
        }
    }
    /// <summary>
    /// Reopens the current contact as an edit view in the region its screen came from. Desktop
    /// platforms use EditContactTablet in FavoritesDetailView or ContactDetailView; other platforms
    /// replace MasterDetailView with "EditContact". The "viewtype" and "FromFavourites" parameters
    /// record where the user came from.
    /// </summary>
    private void EditContact()
    {
        if (Contact != null)
        {
            var parameters = new NavigationParameters();
            parameters.Add("NewContact", false);
            parameters.Add("Contact", Contact);
            if (OperatingSystem.IsWindows()||OperatingSystem.IsMacOS()||OperatingSystem.IsLinux())
                parameters.Add("viewtype", "DisplayContactTablet");
            else
                parameters.Add("viewtype", "DisplayContact");
            if (_fromFavourites)
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    parameters.Add("FromFavourites", true);
                    _regionManager.RequestNavigate("FavoritesDetailView", nameof(EditContactTablet), parameters);
                }
                else
                {
                    parameters.Add("FromFavourites", true);
                    _regionManager.RequestNavigate("MasterDetailView", "EditContact", parameters);
                }
            }
            else
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    parameters.Add("FromFavourites", false);
                    _regionManager.RequestNavigate("ContactDetailView", nameof(EditContactTablet), parameters);
                }
                else
                {
                    parameters.Add("FromFavourites", false);
                    _regionManager.RequestNavigate("MasterDetailView", "EditContact", parameters);
                }
            }
        }
    }
    /// <summary>
    /// Adds are applied before removals. While UpdateGroups is rebuilding the selection, the whole
    /// notification is dropped.
    /// </summary>
    private void ContactGroupChanged(GroupChangedParams changedGroups)
    {
        if (_updatingGroups)
            return;
        foreach(Group group in changedGroups.AddedGroups)
        {
            AddGroupToContact(group);
        }
        foreach(Group group in changedGroups.RemovedGroups)
        {
            RemoveGroupFromContact(group);
        }
    }
    /// <summary>
    /// Rebuilds SelectedGroups from the contact's PersonGroup identifiers, mapping each to the
    /// matching Group object in Groups. Each identifier must be present in Groups, because First
    /// throws otherwise. The guard flag brackets the rebuild.
    /// </summary>
    public void UpdateGroups()
    {
        _updatingGroups = true;
        if (SelectedGroups != null)
        {
            SelectedGroups.Clear();
            foreach (var pg in Contact.Groups)
            {
                var g = Groups.First(x => x.GroupIdentifier == pg.GroupIdentifier);
                SelectedGroups.Add(g);
            }
            foreach (var p in SelectedGroups)
            {
                var g = (Group)p;
                Console.WriteLine("Selected Group " + g.Name + " for " + Contact.FirstName);
            }
        }
        else
            Console.WriteLine("Selected groups not available");
        _updatingGroups = false;
    }

    public bool EditGroupsTrigger
    {
        get => _editGroupsTrigger;
        set { SetProperty(ref _editGroupsTrigger, value); }
    }

    /// <summary>
    /// Adds a PersonGroup only when no entry with the same GroupIdentifier exists, so repeated adds
    /// are ignored. The trigger flips even when there is no contact.
    /// </summary>
    private void AddGroupToContact(Group g)
    {
        if (Contact != null)
        {
            if (!Contact.Groups.Any(x => x.GroupIdentifier == g.GroupIdentifier))
                Contact.Groups.Add(new PersonGroup(g.GroupIdentifier));
        }
        EditGroupsTrigger = !EditGroupsTrigger;
    }
    /// <summary>
    /// SingleOrDefault throws if the contact holds more than one entry with the same identifier.
    /// AddGroupToContact does not create such entries.
    /// </summary>
    public void RemoveGroupFromContact(Group g)
    {
        if (Contact != null)
        {
            var pg = Contact.Groups.SingleOrDefault(x => x.GroupIdentifier == g.GroupIdentifier);
            if (pg != null)
                Contact.Groups.Remove(pg);
        }
        EditGroupsTrigger = !EditGroupsTrigger;
    }
    public Image ProfileImage
    {
        get { return _profileImage;  }
        set {  SetProperty(ref _profileImage, value); }
    }
    
    /// <summary>
    /// An async void command handler. A cancelled pick returns a null or empty name and does
    /// nothing. The extension is checked again, ignoring case, before the file is read whole and
    /// passed to the cropper.
    /// </summary>
    private async void LoadButtonFromFile()
    {
        var fileTypes= new List<string> { "png", "jpg", "jpeg" };
        var fileName = await _filePickerService.PickFileAsync(_stringResource.GetString("SelectImage")??"Select Image",fileTypes);
        if (!string.IsNullOrEmpty(fileName))
        {
            if (Contact != null)
            {
                if (fileName.EndsWith("jpg", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith("png", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith("jpeg", StringComparison.OrdinalIgnoreCase))
                {
                    var bytes = await File.ReadAllBytesAsync(fileName);
                    ShowImageCropper(bytes);
                }
            }
        }
    }

    /// <summary>
    /// Disposes any earlier result subscription before subscribing, so one live handler receives
    /// the crop result. On desktop the cropper opens as a dialog resolved from the container, and
    /// its callback is empty, so the result arrives only through ImageCropperResultEvent.
    /// </summary>
    private void ShowImageCropper(byte[] imageBytes)
    {
        _cropperResultToken?.Dispose();
        _cropperResultToken = _ea.GetEvent<ImageCropperResultEvent>().Subscribe(OnCropperResult, ThreadOption.UIThread);

        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            var dialogParameters = new DialogParameters();
            dialogParameters.Add("WindowName", "MediumWindow");
            dialogParameters.Add("imageBytes", imageBytes);
            var container = ContainerLocator.Container;
            var dialogService = container.Resolve<IDialogService>();
            dialogService.ShowDialog("ImageCropperView", dialogParameters, result => { });
        }
        else
        {
            // On other platforms the cropper replaces this view in MasterDetailView. A close
            // subscription is also needed so that NavigateBackFromCropper can return here. The
            // image bytes go out both as an open event and as a navigation parameter.
            _cropperCloseToken?.Dispose();
            _cropperCloseToken = _ea.GetEvent<ImageCropperCloseEvent>().Subscribe(OnCropperClosed, ThreadOption.UIThread);
            _ea.GetEvent<ImageCropperOpenEvent>().Publish(imageBytes);
            var navParams = new NavigationParameters();
            navParams.Add("imageBytes", imageBytes);
            _regionManager.RequestNavigate("MasterDetailView", "ImageCropperView", navParams);
        }
    }

    /// <summary>
    /// Subscribed for a single result: the token is disposed on the first call. A null image, or
    /// having no contact, leaves the pending state unchanged. A valid crop only becomes pending;
    /// Contact.Image is not touched until SaveEdits.
    /// </summary>
    private void OnCropperResult(byte[] croppedImage)
    {
        Console.WriteLine($"[ImageCropper] OnCropperResult called, image is {(croppedImage != null ? $"{croppedImage.Length} bytes" : "null")}");
        _cropperResultToken?.Dispose();
        _cropperResultToken = null;
        if (croppedImage != null && Contact != null)
        {
            Console.WriteLine($"[ImageCropper] Storing pending image of {croppedImage.Length} bytes");
            _pendingImage = croppedImage;
            _pendingImageRemoved = false;
            RaisePropertyChanged(nameof(DisplayImage));
            RaisePropertyChanged(nameof(HasDisplayImage));
            RaisePropertyChanged(nameof(SaveEnabled));
            SaveEditsCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// The success flag is ignored, so closing the cropper always leads back to the edit view.
    /// </summary>
    private void OnCropperClosed(bool success)
    {
        _cropperCloseToken?.Dispose();
        _cropperCloseToken = null;
        NavigateBackFromCropper();
    }

    /// <summary>
    /// The pending image is sent along because OnNavigatedTo clears pending state when it reassigns
    /// Contact and then restores it from "PendingImage". No "NewContact" key is sent, so on return
    /// _newContact becomes false; _fromFavourites is left unchanged.
    /// </summary>
    private void NavigateBackFromCropper()
    {
        var parameters = new NavigationParameters();
        parameters.Add("Contact", Contact);
        if (_pendingImage != null)
            parameters.Add("PendingImage", _pendingImage);
        _regionManager.RequestNavigate("MasterDetailView", "EditContact", parameters);
    }
    
    /// <summary>
    /// A new contact goes straight back to the list. An existing contact with both names returns to
    /// its display view. Otherwise the list screen is shown. Example: FirstName "Ann" with an empty
    /// LastName fails HasRequiredContactName and goes to the list.
    /// </summary>
    private void NavigateBack()
    {
        if (_newContact)
        {
            NavigateBackToMaster();
            return;
        }

        var parameters = new NavigationParameters();
        parameters.Add("NewContact", false);
        if (HasRequiredContactName())
        {
            parameters.Add("Contact", Contact);

            if (_fromFavourites)
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    _regionManager.RequestNavigate("FavoritesDetailView", "DisplayContactTablet", parameters);
                else
                    _regionManager.RequestNavigate("MasterDetailView", "DisplayContact", parameters);
            }
            else
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    _regionManager.RequestNavigate("ContactDetailView", "DisplayContactTablet", parameters);
                else
                    _regionManager.RequestNavigate("MasterDetailView", "DisplayContact", parameters);
            }
            return;
        }

        // From favourites, desktop returns to FavoritesScreenTablet; other platforms use
        // ContactsScreen whichever screen the user came from.
        if (_fromFavourites == true)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                _regionManager.RequestNavigate("MasterDetailView", "FavoritesScreenTablet", parameters);
            else
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreen", parameters);
        }
        else
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreenTablet", parameters);
            else
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreen", parameters);
        }
    }

    /// <summary>
    /// The "viewtype" parameter always names the same screen that MasterDetailView is navigated to.
    /// </summary>
    private void NavigateBackToMaster()
    {
        var parameters = new NavigationParameters();
        if(_fromFavourites)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            { 
                parameters.Add("viewtype", "FavoritesScreenTablet");
                _regionManager.RequestNavigate("MasterDetailView", "FavoritesScreenTablet", parameters);
            }
            else
            { 
                parameters.Add("viewtype", "ContactsScreen");
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreen", parameters);
            }
        }
        else
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            { 
                parameters.Add("viewtype", "ContactsScreenTablet");
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreenTablet", parameters);
            }
            else
            {
                parameters.Add("viewtype", "ContactsScreen");
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreen", parameters);
            }
        }

    }
    /// <summary>
    /// Only marks the avatar for removal. Contact.Image keeps its bytes until SaveEdits, and
    /// leaving without saving cancels the removal through OnNavigatedFrom.
    /// </summary>
    private void RemoveAvatar()
    {
        _pendingImage = null;
        _pendingImageRemoved = true;
        RaisePropertyChanged(nameof(DisplayImage));
        RaisePropertyChanged(nameof(HasDisplayImage));
    }

    /// <summary>
    /// Clears the primary flag on every detail, then sets it on the chosen one, so at most that one
    /// detail is flagged. A null parameter clears the selection and leaves the flags as they are.
    /// </summary>
    private void PrimaryDetailChange(PersonDetail detail)
    {
        SelectedPrimaryDetail = detail;
        if (SelectedPrimaryDetail is not null)
        {
            foreach (PersonDetail pd in Contact!.ContactDetails!)
            {
                pd.PrimaryDetail = false;
            }
            SelectedPrimaryDetail.PrimaryDetail = true;
        }
        RefreshContactDetailState();
    }
    /// <summary>
    /// Forwards the current call to the detail's number, using the first call id in the active
    /// call-mode info. Any exception, for example from missing call info, is swallowed. After one
    /// second a thread-pool task publishes HideCallBarButtonEvent if no calls remain on display,
    /// while the view switches to CALL mode at once.
    /// </summary>
    private void ForwardContact(PersonDetail pd)
    {
        try
        {
            string dialledNumber = "";
            dialledNumber = pd.Detail;
            if (dialledNumber != null && dialledNumber.Length > 0)
            {
                var cmdetails2 = _callControl.GetCallMode();
                var info2 = cmdetails2 != null ? cmdetails2.Value.Info : null;
                ForwardCall e1 = new(dialledNumber, info2!.callId.First());
                _backgroundService.SendCallEvent(e1);
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    dialledNumber = "";
                    if (_callControl.CallDisplayList.Count == 0) _ea.GetEvent<HideCallBarButtonEvent>().Publish();
                });
                CallModeDetails cmd = new();
                cmd.Mode = CallMode.CALL;
                CallModeDetails = cmd;
                CallModeTrigger = !CallModeTrigger;
                _callControl.SetCallMode(cmd);
            }
        }
        catch
        {
        }
    }    
    /// <summary>
    /// Builds a TransferCall from the detail's number and the first call id of the active call,
    /// then switches the view to CALL mode. The arguments false and 0 are passed as they stand. Any
    /// exception is swallowed.
    /// </summary>
    private void TransferContact(PersonDetail pd)
    {
        try
        {
            string dialledNumber = "";
            dialledNumber = pd.Detail;
            if (dialledNumber != null && dialledNumber.Length > 0)
            {
                var cmdetails2 = _callControl.GetCallMode();
                var info2 = cmdetails2 != null ? cmdetails2.Value.Info : null;
                TransferCall e1 = new(dialledNumber, info2!.callId.First(), false, 0);
                _backgroundService.SendCallEvent(e1);
                Task.Run(async () =>
                {
                    await Task.Delay(500);
                    dialledNumber = "";
                });
                CallModeDetails cmd = new();
                cmd.Mode = CallMode.CALL;
                CallModeDetails = cmd;
                CallModeTrigger = !CallModeTrigger;
                _callControl.SetCallMode(cmd);
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// The display name comes from the person that owns the detail, while the identifier comes from
    /// Contact. Empty or null numbers do nothing, and exceptions are swallowed.
    /// </summary>
    private void CallContact(PersonDetail pd)
    {
        try
        {
            string dialledNumber = "";
            dialledNumber = pd.Detail;
            if (dialledNumber != null && dialledNumber.Length > 0)
            {
                _makecall.DialNumber(dialledNumber, pd.DetailPersonModel!.FullName, Contact!.ContactIdentifier, dialledNumber);
                Task.Run(async () =>
                {
                    await Task.Delay(500);
                    dialledNumber = "";
                });
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// Prefers a phone number flagged primary, then the first phone number in list order. Example:
    /// [Email primary, Phone "100", Phone "200" primary] gives "200"; with no primary phone it
    /// gives "100"; with no phones it gives an empty string.
    /// </summary>
    private string GetPrimaryPhoneNumber()
    {
        if (Contact == null || Contact.ContactDetails == null)
            return string.Empty;

        var detail = Contact.ContactDetails.FirstOrDefault(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber)
            ?? Contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber);

        return detail?.Detail ?? string.Empty;
    }

    private void VoiceCallPrimary()
    {
        try
        {
            if (Contact == null)
                return;
            var number = GetPrimaryPhoneNumber();
            if (string.IsNullOrEmpty(number))
                return;
            _makecall.DialNumber(number, Contact.FullName, Contact.ContactIdentifier, number);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Unlike VoiceCallPrimary, this passes Guid.Empty instead of the contact identifier, together
    /// with the two extra boolean arguments.
    /// </summary>
    private void VideoCallPrimary()
    {
        try
        {
            if (Contact == null)
                return;
            var number = GetPrimaryPhoneNumber();
            if (string.IsNullOrEmpty(number))
                return;
            _makecall.DialNumber(number, Contact.FullName, Guid.Empty, number, false, true);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Collects message summaries whose first number equals the primary phone number exactly;
    /// summaries without numbers are skipped. With no match a new message is started; otherwise the
    /// last match in settings order is opened. SetCheckedStateMessagingEvent is published in both
    /// cases, and any exception is swallowed.
    /// </summary>
    private void MessagePrimary()
    {
        try
        {
            if (Contact == null)
                return;
            var number = GetPrimaryPhoneNumber();
            if (string.IsNullOrEmpty(number))
                return;

            var existing = new ObservableCollection<MessageSummary>();
            if (_settingsService.MessageSummaries != null)
            {
                foreach (var message in _settingsService.MessageSummaries)
                {
                    if (message.MessageNumbersList.Count == 0)
                        continue;
                    if (message.MessageNumbersList.First().Number == number)
                        existing.Add(message);
                }
            }

            if (existing.Count == 0)
            {
                LaunchNewMessageForPrimary();
            }
            else
            {
                var parameters = new NavigationParameters();
                parameters.Add("summary", existing.Last());
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    parameters.Add("viewtype", "MessageDetailTablet");
                    // The outer MessagingTablet view is requested first. The inner
                    // MessageDetailView navigation follows 100 ms later from a background task and
                    // is marshalled back to the UI thread through the dispatcher.
                    _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
                    Task.Run(async () =>
                    {
                        await Task.Delay(100);
                        Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            _regionManager.RequestNavigate("MessageDetailView", "MessageDetailTablet", parameters);
                        });
                    });
                }
                else
                {
                    parameters.Add("viewtype", "MessageDetail");
                    _regionManager.RequestNavigate("MasterDetailView", "MessageDetail", parameters);
                }
            }
            _ea.GetEvent<SetCheckedStateMessagingEvent>().Publish();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Passes the whole contact as "person" rather than a number. Desktop uses the same two-step,
    /// delayed inner navigation as MessagePrimary.
    /// </summary>
    private void LaunchNewMessageForPrimary()
    {
        if (Contact == null)
            return;

        var parameters = new NavigationParameters();
        parameters.Add("person", Contact);
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            parameters.Add("viewtype", "NewMessageTablet");
            _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
            Task.Run(async () =>
            {
                await Task.Delay(100);
                Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    _regionManager.RequestNavigate("MessageDetailView", "NewMessageTablet", parameters);
                });
            });
        }
        else
        {
            parameters.Add("viewtype", "NewMessage");
            _regionManager.RequestNavigate("MasterDetailView", "NewMessage", parameters);
        }
    }

    /// <summary>
    /// The bound detail list, without SIP addresses because of the pipeline's filter.
    /// </summary>
    public ReadOnlyObservableCollection<PersonDetail> ContactDetails => _contactdetails;
    /// <summary>
    /// When the deleted detail was primary, every primary flag is cleared first. The detail then
    /// leaves the cache and goes to the contacts service. After that SelectedPrimaryDetail is reset
    /// from Contact.ContactDetails: null when the list is empty, otherwise its first phone-number
    /// detail, which is flagged primary.
    /// </summary>
    private void DeleteContactDetail(PersonDetail pd)
    {
        if (pd.PrimaryDetail)
        {
            foreach (PersonDetail pde in Contact.ContactDetails!)
            {
                pde.PrimaryDetail = false;
            }
        }
        _sourceCache.Remove(pd.Id);
        _contactsService.RemovePersonDetail(pd);
        if(Contact.ContactDetails.Count == 0)
        {
            SelectedPrimaryDetail = null;
        }
        else
        {
            SelectedPrimaryDetail = Contact.ContactDetails!.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber);
            if (SelectedPrimaryDetail is not null)
            {
                SelectedPrimaryDetail.PrimaryDetail = true;
            }
        }
        RefreshContactDetailState();
    }
    /// <summary>
    /// Maps the picker choice to a stored detail type. Email, Twitter, Sip and Other map to their
    /// own types; every other choice, including Work and Mobile, is a phone number. The original
    /// ContactDetail value is kept on the PersonDetail as well.
    /// </summary>
    private void AddContactDetail()
    {
        PersonDetailType selectedtype = PersonDetailType.PhoneNumber;
        if (ContactDetailSelection == ContactDetail.Email)
            selectedtype = PersonDetailType.Email;
        else if (ContactDetailSelection == ContactDetail.Work)
            selectedtype = PersonDetailType.PhoneNumber;
        else if (ContactDetailSelection == ContactDetail.IdPhone)
            selectedtype = PersonDetailType.PhoneNumber;
        else if (ContactDetailSelection == ContactDetail.BlfPhone)
            selectedtype = PersonDetailType.PhoneNumber;
        else if (ContactDetailSelection == ContactDetail.Mobile)
            selectedtype = PersonDetailType.PhoneNumber;
        else if (ContactDetailSelection == ContactDetail.Softphone)
            selectedtype = PersonDetailType.PhoneNumber;
        else if (ContactDetailSelection == ContactDetail.Twitter)
            selectedtype = PersonDetailType.Twitter;
        else if (ContactDetailSelection == ContactDetail.Sip)
            selectedtype = PersonDetailType.SipAddress;
        else if (ContactDetailSelection == ContactDetail.Other)
            selectedtype = PersonDetailType.Other;
        PersonDetail contactdetail = new PersonDetail(ContactDetailSelection, DetailEntry, selectedtype);
        Contact.ContactDetails!.Add(contactdetail);
        // An existing contact is saved straight away. A new contact is written only by SaveEdits.
        if(!_newContact)
            _contactsService.UpdateContact(Contact);
        // The whole detail list is upserted by Id, so details already in the cache are updated in
        // place and only the new one is added.
        _sourceCache.AddOrUpdate(Contact.ContactDetails);
        // The new detail is flagged primary when, after adding, exactly one phone-number detail
        // exists. Example: a contact with no phones adds a Mobile number, the count becomes 1, and
        // it is primary; a second phone is not.
        if (Contact.ContactDetails.Where(x=>x.DetailType==PersonDetailType.PhoneNumber).Count() == 1)
            contactdetail.PrimaryDetail = true;
        else
            contactdetail.PrimaryDetail = false;
        // Resets the entry fields to their defaults; Work matches the default that OnNavigatedTo
        // sets.
        DetailEntry = "";
        ContactDetailSelection = ContactDetail.Work;
        RefreshContactDetailState();
    }
    /// <summary>
    /// The single place that re-raises the derived detail flags, the primary selection and the save
    /// state after the detail list changes. Each detail command ends here.
    /// </summary>
    private void RefreshContactDetailState()
    {
        ContactHasDetails = Contact != null && Contact.ContactDetails != null && Contact.ContactDetails.Count > 1;
        RaisePropertyChanged(nameof(HasMultiplePhoneDetails));
        RaisePropertyChanged(nameof(SelectedPrimaryDetail));
        RaisePropertyChanged(nameof(SaveEnabled));
        SaveEditsCommand.RaiseCanExecuteChanged();
    }
    /// <summary>
    /// Does nothing unless HasSaveableContent passes. A pending removal takes precedence over a
    /// pending image; whichever applies is written to the contact and cleared before UpdateContact.
    /// _newContact is cleared so that later back navigation treats the contact as existing, and the
    /// display view is opened in the region the user came from.
    /// </summary>
    private void SaveEdits()
    {
        if (HasSaveableContent())
        {
            if (_pendingImageRemoved)
            {
                Contact!.Image = null;
                _pendingImageRemoved = false;
            }
            else if (_pendingImage != null)
            {
                Contact!.Image = _pendingImage;
                _pendingImage = null;
            }
            _contactsService.UpdateContact(Contact);
            _newContact = false;
            _ea.GetEvent<RefreshContactsAdd>().Publish(Contact);

            var parameters = new NavigationParameters();
            parameters.Add("NewContact", false);
            parameters.Add("Contact", Contact);
            if (_fromFavourites)
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    _regionManager.RequestNavigate("FavoritesDetailView", "DisplayContactTablet", parameters);
                else
                    _regionManager.RequestNavigate("MasterDetailView", "DisplayContact", parameters);
            }
            else
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    _regionManager.RequestNavigate("ContactDetailView", "DisplayContactTablet", parameters);
                else
                    _regionManager.RequestNavigate("MasterDetailView", "DisplayContact", parameters);
            }            
        }
    }

    /// <summary>
    /// Stricter than HasSaveableContent: both names are required, and whitespace-only names count
    /// as missing.
    /// </summary>
    private bool HasRequiredContactName()
    {
        return Contact != null && !string.IsNullOrWhiteSpace(Contact.FirstName) && !string.IsNullOrWhiteSpace(Contact.LastName);
    }

    /// <summary>
    /// Removes the contact through the service at once, with no confirmation step.
    /// </summary>
    private void DeleteContact()
    {
        _contactsService.RemoveContact(Contact);
    }
    /// <summary>
    /// Desktop platforms confirm through a modal window. Other platforms publish DeleteContactEvent
    /// with the contact.
    /// </summary>
    private void SendDeleteContact()
    {
        if (Contact == null)
            return;

        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            ShowDesktopDeleteContactDialog(Contact);
            return;
        }

        _ea.GetEvent<DeleteContactEvent>().Publish(Contact);
    }

    /// <summary>
    /// The window is modal over the main window when the app runs with a classic desktop lifetime
    /// that has a main window. Otherwise it is shown without an owner and is not modal.
    /// </summary>
    private void ShowDesktopDeleteContactDialog(PersonModel contact)
    {
        var window = new Avalonia.Controls.Window
        {
            Title = _stringResource.GetString("DeleteContact") ?? "Delete Contact",
            Width = 400,
            Height = 150,
            MinWidth = 400,
            MinHeight = 150,
            CanResize = false,
            WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner,
            Content = CreateDeleteContactDialogContent(contact)
        };

        if (Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop &&
            desktop.MainWindow is not null)
        {
            window.ShowDialog(desktop.MainWindow);
        }
        else
        {
            window.Show();
        }
    }

    /// <summary>
    /// Builds the confirmation text and the Cancel and Delete buttons; each localized string falls
    /// back to English text when the resource lookup returns null.
    /// </summary>
    private Control CreateDeleteContactDialogContent(PersonModel contact)
    {
        var cancelButton = new Button
        {
            Content = _stringResource.GetString("Cancel") ?? "Cancel",
            MinWidth = 100,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };

        var deleteButton = new Button
        {
            Content = _stringResource.GetString("Delete") ?? "Delete",
            MinWidth = 100,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };

        var buttonRow = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Spacing = 20
        };

        buttonRow.Children.Add(cancelButton);
        buttonRow.Children.Add(deleteButton);

        var content = new StackPanel
        {
            Margin = new Thickness(20),
            Spacing = 24,
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                new TextBlock
                {
                    Text = _stringResource.GetString("SureDeleteContact") ?? "Are you sure you want to delete this contact?",
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap
                },
                buttonRow
            }
        };

        cancelButton.Click += (_, _) => CloseDialogButtonWindow(cancelButton);
        // Delete publishes RewriteSummaryNamesEvent with the contact's full name and
        // RefreshContactsDelete with the contact, closes the window, then returns to the list. If
        // anything throws, the exception is written to the console and the window is still closed.
        deleteButton.Click += (_, _) =>
        {
            try
            {
                _ea.GetEvent<RewriteSummaryNamesEvent>().Publish(contact.FullName);
                _ea.GetEvent<RefreshContactsDelete>().Publish(contact);
                CloseDialogButtonWindow(deleteButton);
                NavigateBackToMaster();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                CloseDialogButtonWindow(deleteButton);
            }
        };

        return content;
    }

    /// <summary>
    /// Walks from the button to its top-level control and closes it only when that is a Window.
    /// </summary>
    private static void CloseDialogButtonWindow(Control control)
    {
        if (TopLevel.GetTopLevel(control) is Avalonia.Controls.Window window)
            window.Close();
    }
    public bool PhoneNumbersFilter(object item)
    {
        // Expects a PersonDetail. The as cast yields null for any other type, so only details
        // should be passed.
        return (item as PersonDetail).DetailType == PersonDetailType.PhoneNumber;
    }
    /// <summary>
    /// Leaving the view discards an unsaved crop or removal and detaches the contact's change
    /// handler. The contact itself stays assigned.
    /// </summary>
    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        _pendingImage = null;
        _pendingImageRemoved = false;
        _originalImage = null;
        if (_contact != null)
            _contact.PropertyChanged -= Contact_PropertyChanged;
    }
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        try
        {
            bool newcontact = false;

            // Clearing Contact first resets pending image state and unhooks the previous contact,
            // even when the same contact is passed again. The trigger flip notifies the view that
            // a new edit session has started.
            Contact = null;
            EditContactTrigger = !EditContactTrigger;

            if (navigationContext.Parameters.ContainsKey("NewContact"))
            {
                // A missing "NewContact" key means an existing contact.
                newcontact = navigationContext.Parameters.GetValue<bool>("NewContact");
            }
            _newContact = newcontact;
            if (navigationContext.Parameters.ContainsKey("Contact"))
            {
                Contact = navigationContext.Parameters.GetValue<PersonModel>("Contact");
            }
            // Applied after Contact has been assigned. Assigning Contact after the earlier null
            // clears pending state, so doing this first would lose the returned crop.
            if (navigationContext.Parameters.ContainsKey("PendingImage"))
            {
                _pendingImage = navigationContext.Parameters.GetValue<byte[]>("PendingImage");
                _pendingImageRemoved = false;
                RaisePropertyChanged(nameof(DisplayImage));
                RaisePropertyChanged(nameof(HasDisplayImage));
                RaisePropertyChanged(nameof(SaveEnabled));
                SaveEditsCommand?.RaiseCanExecuteChanged();
            }

            var id = Contact.ContactIdentifier;
            ContactDetailSelection = ContactDetail.Work;
            CallModeDetails = _callControl.GetCallMode();
            // Groups are reloaded on every visit so that UpdateGroups can resolve the contact's
            // group identifiers.
            Groups = _contactsService.Groups;
            if (Contact != null)
            {
                // The cache is cleared before refilling, so the list holds only this contact's
                // details.
                _sourceCache.Clear();
                _sourceCache.AddOrUpdate(Contact.ContactDetails);
                Contact.FirstName = Contact.FirstName;
                // At most one phone detail may be flagged primary here, because SingleOrDefault
                // throws on more and control passes to the catch. When none is flagged, the first
                // phone detail is chosen and flagged.
                SelectedPrimaryDetail = Contact.ContactDetails?.SingleOrDefault(x => x.PrimaryDetail && x.DetailType==PersonDetailType.PhoneNumber);
                if (SelectedPrimaryDetail == null)
                {
                    SelectedPrimaryDetail = Contact.ContactDetails?.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber);
                    if (SelectedPrimaryDetail != null)
                    {
                        SelectedPrimaryDetail.PrimaryDetail = true;
                    }
                }
                if (HasRequiredContactName())
                {
                    SaveEnabled = true;
                }
                else
                {
                    SaveEnabled = false;
                }
                DetailBtnEnabled = false;
                RefreshContactDetailState();
                foreach (PersonDetail p in Contact.ContactDetails!)
                {
                    Console.WriteLine("detail: " + p!.DetailType + " " + p.Detail);
                }
                // Called once Contact and Groups are both set, since the selection is built from
                // both.
                UpdateGroups();
            }
            if (!newcontact)
            {
                Title = _stringResource.GetString("Contact");
            }
            else
            {
                Title = _stringResource.GetString("NewContact");
            }
            // Changed only when the key is present; otherwise the earlier value remains, as after
            // returning from the cropper.
            if (navigationContext.Parameters.ContainsKey("FromFavourites"))
            {
                _fromFavourites = navigationContext.Parameters.GetValue<bool>("FromFavourites");
            }
        }
        catch(Exception ex)
        {
        }
    }

    /// <summary>
    /// Explicit interface implementation; a null image is ignored, and anything else opens the
    /// cropper.
    /// </summary>
    void IContactImageAvailableHandler.OnContactImageAvailable(byte[] image)
    {
        if (image != null)
            ShowImageCropper(image);
    }
}
