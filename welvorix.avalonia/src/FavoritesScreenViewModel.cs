/*
 * Keeps a filtered, name-sorted list of favourite contacts and turns the screen's commands into
 * calls, call transfers and forwards, messaging navigation and favourite edits. A DynamicData
 * SourceCache keyed by ContactIdentifier holds the entries. Its pipeline, built in the
 * constructor, keeps favourites whose names match Filter, sorts them by first name and binds the
 * result to FavouritePeople. OnNavigatedTo rebuilds the cache from the contacts service, and
 * event-aggregator handlers on the UI thread add, remove or refresh single entries when contacts
 * or busy-lamp state change. Call-mode changes are copied into CallModeDetails and announced by
 * flipping CallModeTrigger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using DynamicData.Kernel;
using Prism.Dialogs;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;


namespace welvorix.avalonia

{
    public class FavoritesScreenViewModel: ViewModelBase
    {
        IContactsService _contactsService;
        IBackgroundService _backgroundService;
        ICallControl _callControl;
        IMakeCall _makecall;
        IEventAggregator _ea;
        IStringResource _stringResource;
        ILookupContact _lookupContact;
        IRegionManager _regionManager;
        ISettingsService _settingsService;
        /// <summary>
        /// Assigned once, through the out parameter of Bind in the constructor; it mirrors the
        /// pipeline output and is what the view reads through FavouritePeople.
        /// </summary>
        readonly ReadOnlyObservableCollection<PersonModel> _favouritePeople;

        public DelegateCommand<object> ItemTapCommand { get; private set; }
        public DelegateCommand<PersonModel> DeleteFavouriteCommand { get; private set; }
        public DelegateCommand<PersonModel> VoiceCallCommand { get; private set; }
        public DelegateCommand<PersonModel> MessageCommand { get; private set; }
        public DelegateCommand<object> VoiceCallDetailCommand { get; private set; }
        public DelegateCommand<ContextMenuItem> ContextItemTapCommand { get; private set; }
        public DelegateCommand<PersonModel> VideoCallCommand { get; private set; }
        public DelegateCommand<object> VideoCallDetailCommand { get; private set; }
        public DelegateCommand<string> FilterChangedCommand { get; private set; }
        public DelegateCommand<PersonModel> TransferCallCommand { get; private set; }
        public DelegateCommand<PersonModel> ForwardContactCommand { get; private set; }
        public DelegateCommand AddFavoriteCommand { get; private set; }

        /// <summary>
        /// Entries are keyed by ContactIdentifier, so adding a second PersonModel with the same
        /// identifier replaces the first rather than listing it twice.
        /// </summary>
        private SourceCache<PersonModel, Guid> _sourceCache = new SourceCache<PersonModel, Guid>(x => x.ContactIdentifier);
        private ObservableCollection<ContextMenuItem> _contextMenuItems = new ObservableCollection<ContextMenuItem>();
        private CallModeDetails? _callModeDetails;
        /// <summary>
        /// Only ever flipped, so each flip raises a change notification even when CallModeDetails
        /// is set to an equal or identical value.
        /// </summary>
        private bool _callmodetrigger;
        private bool _isPointerOverButtonPanel;
        private Profile? _activeProfile;
        /// <summary>
        /// Starts empty so that every name contains it and all favourites pass PersonFilter until
        /// the user types.
        /// </summary>
        private string _filter = "";

        public FavoritesScreenViewModel(IBackgroundService backgroundService,
            IContactsService contactsService,
            ILookupContact lookupContact,
            ISettingsService settingsService,
            IEventAggregator ea,
            ICallControl callControl,
            IMakeCall makecall,
            IStringResource stringResource,
            IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _makecall = makecall;
            _ea = ea;
            _stringResource = stringResource;
            _lookupContact = lookupContact;
            _settingsService = settingsService;
            _contactsService = contactsService;
            _backgroundService = backgroundService;
            _callControl = callControl;
            ItemTapCommand = new DelegateCommand<object>(OnItemSelected);
            ContextItemTapCommand = new DelegateCommand<ContextMenuItem>(ContextMenuItemSelected);
            VoiceCallCommand = new DelegateCommand<PersonModel>(VoiceCall);
            VoiceCallDetailCommand = new DelegateCommand<object>(VoiceCallDetail);
            VideoCallCommand = new DelegateCommand<PersonModel>(VideoCall);
            VideoCallDetailCommand = new DelegateCommand<object>(VideoCallDetail);
            FilterChangedCommand = new DelegateCommand<string>(FilterChanged);
            MessageCommand = new DelegateCommand<PersonModel>(MessageContact);
            DeleteFavouriteCommand = new DelegateCommand<PersonModel>(DeleteFavourite);
            TransferCallCommand = new DelegateCommand<PersonModel>(TransferCall);
            ForwardContactCommand = new DelegateCommand<PersonModel>(ForwardCall);
            AddFavoriteCommand = new DelegateCommand(AddFavorite);
            // Takes the call mode and profile once at construction; later call-mode changes come
            // in through the CallModeNotification subscription below.
            CallModeDetails = _callControl.GetCallMode();
            ActiveProfile = _settingsService.ActiveProfile();

            // The filter delegate reads the Filter property when an item is evaluated, so typing
            // alone does not re-filter; items are re-checked when they are added or updated or
            // when Refresh is called. Null first names sort as empty strings, so they come before
            // any named contact.
            _sourceCache.Connect()
                .Filter(x => GroupFilter(x),true)
                .Sort(SortExpressionComparer<PersonModel>
                .Ascending(x => x.FirstName ?? ""))
                .Bind(out _favouritePeople).Subscribe();

            // UIThread delivery means every handler changes the cache on the UI thread, where the
            // bound collection is updated.
            _ea.GetEvent<RefreshContactsAdd>().Subscribe(RefreshFavouritesAdd, ThreadOption.UIThread);
            _ea.GetEvent<RefreshContactsDelete>().Subscribe(RefreshFavouritesDelete, ThreadOption.UIThread);
            _ea.GetEvent<UpdateBLFStatus>().Subscribe(UpdateBLF, ThreadOption.UIThread);
            _ea.GetEvent<CallModeNotification>().Subscribe(UpdateCallMode, ThreadOption.UIThread);

        }


        /// <summary>
        /// Details are stored before the trigger flips, so anything reacting to the trigger reads
        /// the new mode.
        /// </summary>
        private void UpdateCallMode(CallModeDetails cmd)
        {
            CallModeDetails = cmd;
            CallModeTrigger = !CallModeTrigger; 
        }


        public ReadOnlyObservableCollection<PersonModel> FavouritePeople
        {
            get { return _favouritePeople; }
        }

        /// <summary>
        /// Filled from the settings service by MessageContact; its setter raises no change
        /// notification.
        /// </summary>
        public ObservableCollection<MessageSummary>? Messages{ get; set; }

        public ObservableCollection<ContextMenuItem> ContextMenuItems
        {
            get { return _contextMenuItems; }
            set { SetProperty(ref _contextMenuItems, value); }
        }

        public CallModeDetails? CallModeDetails
        {
            get { return _callModeDetails; }
            set
            {
                SetProperty(ref _callModeDetails, value);
            }
        }
        public bool CallModeTrigger
        {
            get { return _callmodetrigger; }
            set { SetProperty(ref _callmodetrigger, value); }
           }

        /// <summary>
        /// Only stored and notified here; it has no effect on the list or the commands.
        /// </summary>
        public bool IsPointerOverButtonPanel
        {
            get { return _isPointerOverButtonPanel; }
            set { SetProperty(ref _isPointerOverButtonPanel, value); }
        }

        /// <summary>
        /// Setting the same text again is ignored; a new value does not re-run the pipeline until
        /// FilterChangedCommand calls Refresh.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                if (value != _filter)
                {
                    SetProperty(ref _filter, value);
                }
            }
        }

        /// <summary>
        /// Uses the contacts service's own instance with the matching identifier, not the object
        /// passed in. AddOrUpdate followed by Refresh makes the pipeline re-evaluate that entry so
        /// the view picks up the new lamp state; a contact that is not a favourite is still dropped
        /// by GroupFilter.
        /// </summary>
        private void UpdateBLF(PersonModel person)
        {
            if (person != null)
            {
                PersonModel? pm = _contactsService.Contacts.FirstOrDefault(x => x.ContactIdentifier == person.ContactIdentifier);
                if (pm != null)
                {
                    Console.WriteLine($"[BLF-UI] UpdateBLF: {pm.FullName} state={pm.BusyLampInfo?.FirstOrDefault()?.State}");
                    _sourceCache.AddOrUpdate(pm);
                    _sourceCache.Refresh(pm);
                }
            }
        }

        /// <summary>
        /// Looks for existing conversations with the contact among the stored message summaries.
        /// With none it opens a new message; otherwise it opens one of the matches. The messaging
        /// checked-state event is published on both paths.
        /// </summary>
        private void MessageContact(PersonModel contact)
        {
            ObservableCollection<MessageSummary> filtered = new ObservableCollection<MessageSummary>();
            Messages = _settingsService.MessageSummaries;
            foreach (MessageSummary ms in Messages) 
            {
                // Summaries with no numbers are skipped. A contact with no Voice detail matches
                // no summary.
                if (ms.MessageNumbersList.Count > 0)
                {
                    // Compares only the first number of each summary with the contact's first
                    // PhoneNumber detail, not its primary one.
                    if (ms.MessageNumbersList.First().Number == contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber)?.Detail)
                    {
                         filtered.Add(ms);
                    }
                }
            }

            if (filtered.Count == 0)
            {
                LaunchNewMessageScreen(contact);
            }
            else
            {  
                NavigationParameters navigationParameters = new NavigationParameters();
                // With several matches the last one, in MessageSummaries order, is opened.
                navigationParameters.Add("summary", filtered.Last());

                // Desktop systems get the two-level tablet messaging layout; any other platform
                // navigates MasterDetailView straight to MessageDetail.
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    navigationParameters.Add("viewtype", "MessageDetailTablet");
                    // The host view is requested first. The MessageDetailView request follows 100
                    // ms later from a pool thread and is dispatched back to the UI thread, so it
                    // always comes after the host request.
                    _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
                    Task.Run(async () =>
                    {
                        await Task.Delay(100);
                        Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            _regionManager.RequestNavigate("MessageDetailView", "MessageDetailTablet", navigationParameters);
                        });
                    }
                   );
                }
                else
                {
                    navigationParameters.Add("viewtype", "MessageDetail");
                    _regionManager.RequestNavigate("MasterDetailView", "MessageDetail", navigationParameters);
                }
            }
            _ea.GetEvent<SetCheckedStateMessagingEvent>().Publish();
        }

   
        /// <summary>
        /// Passes the contact as "person" so the new-message view can prefill the recipient, using
        /// the same desktop and delayed two-step navigation as MessageContact.
        /// </summary>
        private void LaunchNewMessageScreen(PersonModel contact)
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("person", contact);

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                navigationParameters.Add("viewtype", "NewMessageTablet");
                _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
                Task.Run(async () =>
                {
                    await Task.Delay(100);
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        _regionManager.RequestNavigate("MessageDetailView", "NewMessageTablet", navigationParameters);
                    });
                }
               );
            }
            else
            {
                navigationParameters.Add("viewtype", "NewMessage");
                _regionManager.RequestNavigate("MasterDetailView", "NewMessage", navigationParameters);
            }
        }
        public Profile? ActiveProfile
        {
            get { return _activeProfile; }
            set { SetProperty(ref _activeProfile, value); }
        }

        /// <summary>
        /// Any exception, such as a cast failure or a null name inside PersonFilter, yields false,
        /// so that item is hidden instead of failing the pipeline.
        /// </summary>
        private bool GroupFilter(object item)
        {
            try
            {
                return ((((PersonModel)item).Favorite) && PersonFilter(item));
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The argument is ignored; the text is expected to be in Filter already, and Refresh
        /// re-runs GroupFilter on every cached entry.
        /// </summary>
        void FilterChanged(string filter)
        {
            _sourceCache.Refresh();
        }

        /// <summary>
        /// Case-insensitive match against first, last or full name. Example: with Filter "an",
        /// FirstName null and LastName "Jordan", the empty first name fails and "Jordan" matches.
        /// Only FirstName is treated as empty when null; a null LastName or FullName reached by the
        /// checks throws, which GroupFilter turns into false.
        /// </summary>
        public bool PersonFilter(object item)
        {
            PersonModel p = item as PersonModel;
            return (((p.FirstName ?? "").Contains(Filter, StringComparison.CurrentCultureIgnoreCase)) ||
                    (p.LastName.Contains(Filter, StringComparison.CurrentCultureIgnoreCase)) ||
                    (p.FullName.Contains(Filter, StringComparison.CurrentCultureIgnoreCase)));
        }

        /// <summary>
        /// Dials the exact number picked from a contact's detail menu as a voice call, with
        /// Guid.Empty in place of the contact identifier. Input that is not a CallDetailMenuInfo,
        /// or a null or empty number, places no call, and any exception is swallowed.
        /// </summary>
        private void VoiceCallDetail(object info)
        {
            try
            {
                string dialledNumber = "";
                if (info is CallDetailMenuInfo)
                {
                            CallDetailMenuInfo cmi = (CallDetailMenuInfo)info;
                            dialledNumber = cmi.ContactNumber.Detail;
                            string myName = cmi.Contact.FullName;

                            if ((dialledNumber != null) && (dialledNumber.Length > 0))
                            {
                                _makecall.DialNumber(dialledNumber, myName, Guid.Empty, dialledNumber, false, false);
                                Task.Run(async () =>
                                {
                                    await Task.Delay(500);
                                    dialledNumber = "";
                                }
                            );
                        }
                }
            }
            catch (Exception exception) { }
        }
        /// <summary>
        /// Same as VoiceCallDetail, except that the last DialNumber argument is true, giving a
        /// video call.
        /// </summary>
        private void VideoCallDetail(object info)
        {
            try
            {
                string dialledNumber = "";
                if (info is CallDetailMenuInfo)
                {
                    CallDetailMenuInfo cmi = (CallDetailMenuInfo)info;
                    dialledNumber = cmi.ContactNumber.Detail;
                    string myName = cmi.Contact.FullName;

                    if ((dialledNumber != null) && (dialledNumber.Length > 0))
                    {
                        _makecall.DialNumber(dialledNumber, myName, Guid.Empty, dialledNumber, false, true);
                        Task.Run(async () =>
                        {
                            await Task.Delay(500);
                            dialledNumber = "";
                        }
                    );
                    }
                }
            }
            catch (Exception exception) { }
        }
        /// <summary>
        /// Dials the contact's primary phone number as a video call, passing Guid.Empty rather than
        /// the contact identifier.
        /// </summary>
        private void VideoCall(PersonModel person)
        {
            try
            {


                string dialledNumber = "";

                // Single needs exactly one primary PhoneNumber detail; with none or several it
                // throws, the catch below swallows it, and no call is made.
                dialledNumber = person.ContactDetails.Single(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber).Detail;
                if ((dialledNumber != null) && (dialledNumber.Length > 0))
                {
                    _makecall.DialNumber(dialledNumber, person.FullName, Guid.Empty, dialledNumber, false, true);
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        dialledNumber = "";
                    }
                );
                }

            }
            catch (Exception exception)
            { }

        }
        /// <summary>
        /// Dials the primary phone number as a voice call. Unlike the other dial paths it passes
        /// the contact's identifier to DialNumber. The same Single rule applies: no unique primary
        /// number means no call.
        /// </summary>
        private void VoiceCall(PersonModel person)
        {
            try
            {
              
                string dialledNumber = "";
             
                 dialledNumber = person.ContactDetails.Single(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber).Detail;
                 if ((dialledNumber != null) && (dialledNumber.Length > 0))
                    {
                        _makecall.DialNumber(dialledNumber, person.FullName, person.ContactIdentifier, dialledNumber, false, false);
                        Task.Run(async () =>
                        {
                            await Task.Delay(500);
                            dialledNumber = "";
                        }
                    );
                    }
                
            }
            catch (Exception exception)
            {}
        }

        /// <summary>
        /// Transfers the current call to the contact's primary number. The call mode is read fresh
        /// from the call control, and its first call id identifies the call. If there is no active
        /// call info, reading callId throws, so nothing is sent and the mode stays as it was.
        /// </summary>
        private void TransferCall(PersonModel person)
        {
            try
            {
                string dialledNumber = "";
                dialledNumber = person.ContactDetails.Single(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber).Detail;
                if ((dialledNumber != null) && (dialledNumber.Length > 0))
                {
                    CallModeDetails? cmd = _callControl.GetCallMode();
                    CallDisplayInfo? activecd = cmd?.Info;
                    TransferCall transfer = new TransferCall(dialledNumber, activecd.callId.First(), false, 0);
                    _backgroundService.SendCallEvent(transfer);
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        dialledNumber = "";
                    }
                );
                    // Both this view model and the call control are set to FULLSCREEN, and the
                    // trigger flip tells the view to redraw with the new mode.
                    CallModeDetails md = new CallModeDetails { Mode = CallMode.FULLSCREEN };
                    CallModeDetails = md;
                    CallModeTrigger = !CallModeTrigger;
                    _callControl.SetCallMode(md);

                }
                }
            catch (Exception exception)
            { }
         
        }
        /// <summary>
        /// Forwards the current call to the contact's primary number, with the same active-call
        /// lookup and FULLSCREEN switch as TransferCall.
        /// </summary>
        private void ForwardCall(PersonModel person)
        {
            try
            {
                string dialledNumber = "";
                dialledNumber = person.ContactDetails.Single(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber).Detail;
                if ((dialledNumber != null) && (dialledNumber.Length > 0))
                {
                    CallModeDetails? cmd = _callControl.GetCallMode();
                    CallDisplayInfo? activecd = cmd?.Info;
                    ForwardCall forward = new ForwardCall(dialledNumber, activecd.callId.First());
                    _backgroundService.SendCallEvent(forward);
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        dialledNumber = "";
                        // Runs on a pool thread one second after the forward; if no call displays
                        // are left by then, the call bar button is hidden.
                        if (_callControl.CallDisplayList.Count == 0)
                        {
                            _ea.GetEvent<HideCallBarButtonEvent>().Publish();
                        }

                    }
                );
                    CallModeDetails md = new CallModeDetails { Mode = CallMode.FULLSCREEN };
                    CallModeDetails = md;
                    CallModeTrigger = !CallModeTrigger;
                    _callControl.SetCallMode(md);

                }
            }
            catch (Exception exception)
            { }

        }

        /// <summary>
        /// Desktop systems show the contact in the FavoritesDetailView region next to the list;
        /// other platforms replace MasterDetailView with DetailFavoriteView. The flags tell the
        /// target view that this is an existing contact opened from favourites.
        /// </summary>
        private void OnItemSelected(object person)
        {
            try
            {
                if (person != null)
                {
                    NavigationParameters navigationParameters = new NavigationParameters();
                    navigationParameters.Add("NewContact", false);
                    navigationParameters.Add("Contact", person);
                    navigationParameters.Add("FromFavourites", true);

                    if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    {
                        _regionManager.RequestNavigate("FavoritesDetailView", "DisplayContactTablet", navigationParameters);
                    }
                    else
                    {
                        _regionManager.RequestNavigate("MasterDetailView", "DetailFavoriteView", navigationParameters);
                    }
                }      
            }
            catch (Exception ex) 
            {
              
            }
        }


        /// <summary>
        /// Only EditContact and DeleteContact are handled; other item names do nothing, and
        /// exceptions are swallowed.
        /// </summary>
        private void ContextMenuItemSelected(ContextMenuItem menuItem)
        {
            try
            {
                if (menuItem.ItemName == ContextMenuItemName.EditContact)
                {
                    EditContact(menuItem.Contact);
                }
                else if (menuItem.ItemName == ContextMenuItemName.DeleteContact)
                {
                    DeleteContact(menuItem.Contact);
                }
            }
            catch (Exception ex) { }
        }

        #region Contact Context menu

        /// <summary>
        /// Always opens the tablet edit view in FavoritesDetailView, whatever the operating system.
        /// </summary>
        private void EditContact(object person)
        {
            if (person != null)
            {
                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("NewContact", false);
                navigationParameters.Add("Contact", person);
                _regionManager.RequestNavigate("FavoritesDetailView", "EditContactTablet", navigationParameters);
            }
        }
      
        /// <summary>
        /// Removes the entry here first, then publishes RefreshContactsDelete. This view model is
        /// subscribed to that event itself, so RefreshFavouritesDelete also runs for the same
        /// identifier. The detail region is then reset to ContactsDetailTablet.
        /// </summary>
        private void DeleteContact(PersonModel person)
        {
            _sourceCache.Remove(person);
            _ea.GetEvent<RefreshContactsDelete>().Publish(person);
            _regionManager.RequestNavigate("FavoritesDetailView", "ContactsDetailTablet");
        }

        /// <summary>
        /// The flag is cleared before UpdateContact so the change is saved. Removing the entry is
        /// what hides it here, because the pipeline does not re-check an entry whose flag changed
        /// without a Refresh.
        /// </summary>
        private void DeleteFavourite(PersonModel person)
        {
            if (person != null)
            {
                person.Favorite = false;
                _sourceCache.Remove(person);
                _contactsService.UpdateContact(person);
            }
        }

        private void AddFavorite()
        {
            _regionManager.RequestNavigate("MasterDetailView", "AddFavoriteView");
        }

        /// <summary>
        /// Adds the service's instance with the matching identifier. Contacts that are not
        /// favourites stay in the cache but are filtered out of FavouritePeople.
        /// </summary>
        private void RefreshFavouritesAdd(PersonModel pm)
        {
            _sourceCache.AddOrUpdate(_contactsService.Contacts.Where(x => x.ContactIdentifier == pm.ContactIdentifier));
        }

        /// <summary>
        /// Removal is by key, so it matches on ContactIdentifier even if the cached object is a
        /// different instance.
        /// </summary>
        private void RefreshFavouritesDelete(PersonModel pm)
        {
            _sourceCache.Remove(_contactsService.Contacts.Where(x => x.ContactIdentifier == pm.ContactIdentifier));
        }

        #endregion

        /// <summary>
        /// Each visit clears the cache and reloads every contact the service marks as a favourite,
        /// so the list is rebuilt from the service rather than patched.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            _sourceCache.Clear();
            _sourceCache.AddOrUpdate(_contactsService.Contacts.Where(x => x.Favorite == true));
        }
    }
}
