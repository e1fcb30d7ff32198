/*
 * Shows one favorite contact, which arrives as the "Contact" navigation parameter, and offers
 * commands to call it, message it, edit it or remove it from favorites. OnNavigatedTo sets the
 * shown primary number and busy-lamp status. Calls go through IMakeCall.DialNumber, and screen
 * changes go through the region manager, mostly in the "MasterDetailView" region. Messaging first
 * looks for an existing conversation in the settings service's message summaries and opens a new
 * message only when none matches.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace welvorix.avalonia
{
    public class DetailFavoriteViewModel : ViewModelBase, IRegionMemberLifetime
    {
        private readonly IContactsService _contactsService;
        private readonly IEventAggregator _ea;
        private readonly IRegionManager _regionManager;
        private readonly IMakeCall _makecall;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Returning false lets Prism discard this view model when the region navigates away, so
        /// each visit starts fresh and gets its state only from OnNavigatedTo.
        /// </summary>
        public bool KeepAlive => false;

        private PersonModel _contact;
        public PersonModel Contact
        {
            get => _contact;
            set => SetProperty(ref _contact, value);
        }

        /// <summary>
        /// Set in OnNavigatedTo from the primary detail of any type, so this can differ from
        /// GetPrimaryNumber, which considers phone numbers only.
        /// </summary>
        private string _primaryNumber = string.Empty;
        public string PrimaryNumber
        {
            get => _primaryNumber;
            set => SetProperty(ref _primaryNumber, value);
        }

        /// <summary>
        /// Stays empty unless the contact has BusyLamp set when navigated to.
        /// </summary>
        private string _blfStatus = string.Empty;
        public string BlfStatus
        {
            get => _blfStatus;
            set => SetProperty(ref _blfStatus, value);
        }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand EditCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public DelegateCommand<PersonDetail> CallCommand { get; }
        public DelegateCommand VoiceCallPrimaryCommand { get; }
        public DelegateCommand VideoCallPrimaryCommand { get; }
        public DelegateCommand MessagePrimaryCommand { get; }

        public DetailFavoriteViewModel(IContactsService contactsService,
                                       IEventAggregator ea,
                                       IRegionManager regionManager,
                                       IMakeCall makecall,
                                       ISettingsService settingsService)
        {
            _contactsService = contactsService;
            _ea = ea;
            _regionManager = regionManager;
            _makecall = makecall;
            _settingsService = settingsService;

            BackCommand = new DelegateCommand(NavigateBack);
            EditCommand = new DelegateCommand(NavigateToEdit);
            DeleteCommand = new DelegateCommand(DeleteFavorite);
            CallCommand = new DelegateCommand<PersonDetail>(MakeCall);
            VoiceCallPrimaryCommand = new DelegateCommand(VoiceCallPrimary);
            VideoCallPrimaryCommand = new DelegateCommand(VideoCallPrimary);
            MessagePrimaryCommand = new DelegateCommand(MessagePrimary);
        }

        /// <summary>
        /// Does nothing until both a detail and a contact are present; the detail's text is passed
        /// as both the first and fourth DialNumber arguments.
        /// </summary>
        private void MakeCall(PersonDetail detail)
        {
            if (detail != null && Contact != null)
            {
                _makecall.DialNumber(detail.Detail, Contact.FullName, Contact.ContactIdentifier, detail.Detail, false, false, null, null);
            }
        }

        /// <summary>
        /// Prefers a phone number marked primary and falls back to the first phone number; for
        /// example, details [primary email, phone A, primary phone B] give B, and [primary email,
        /// phone A] give A. With no phone numbers it returns empty.
        /// </summary>
        private string GetPrimaryNumber()
        {
            if (Contact == null || Contact.ContactDetails == null) return string.Empty;
            var primary = Contact.ContactDetails.FirstOrDefault(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber)
                       ?? Contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber);
            return primary?.Detail ?? string.Empty;
        }

        /// <summary>
        /// Stops without dialing when the contact has no phone number.
        /// </summary>
        private void VoiceCallPrimary()
        {
            if (Contact == null) return;
            string number = GetPrimaryNumber();
            if (string.IsNullOrEmpty(number))
                return;
            _makecall.DialNumber(number, Contact.FullName, Contact.ContactIdentifier, number, false, false, null, null);
        }

        /// <summary>
        /// Differs from VoiceCallPrimary only in passing Guid.Empty instead of the contact
        /// identifier and true instead of false as the sixth argument.
        /// </summary>
        private void VideoCallPrimary()
        {
            if (Contact == null) return;
            string number = GetPrimaryNumber();
            if (string.IsNullOrEmpty(number))
                return;
            _makecall.DialNumber(number, Contact.FullName, Guid.Empty, number, false, true, null, null);
        }

        private void MessagePrimary()
        {
            if (Contact == null) return;
            string number = GetPrimaryNumber();
            if (string.IsNullOrEmpty(number))
                return;

            // Collects every stored summary whose first listed number equals the primary number
            // exactly.
            var conversations = new System.Collections.ObjectModel.ObservableCollection<MessageSummary>();
            var messageSummaries = _settingsService.MessageSummaries;
            if (messageSummaries != null)
            {
                foreach (var item in messageSummaries)
                {
                    // Summaries with an empty number list are skipped so that First() on the next
                    // line cannot throw.
                    if (item.MessageNumbersList.Count == 0) continue;
                    if (item.MessageNumbersList.First().Number == number)
                        conversations.Add(item);
                }
            }

            // With no match a new message is started; with several matches, the last one collected
            // is opened.
            if (conversations.Count == 0)
            {
                LaunchNewMessage();
            }
            else
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("summary", conversations.Last());

                // On desktop systems the tablet layout is used: MasterDetailView switches to
                // MessagingTablet first, with no parameters, and the detail view is requested in
                // the inner MessageDetailView region 100 ms later on the UI thread, after the
                // outer navigation has had time to run.
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    parameters.Add("viewtype", "MessageDetailTablet");
                    _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
                    Task.Run(async () =>
                    {
                        await Task.Delay(100);
                        Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => {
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

            // Published on both branches, including after LaunchNewMessage, but never when the
            // contact or its phone number is missing.
            _ea.GetEvent<SetCheckedStateMessagingEvent>().Publish();
        }

        /// <summary>
        /// Uses the same two-step desktop navigation as MessagePrimary, passing the whole contact
        /// as "person" instead of a conversation summary.
        /// </summary>
        private void LaunchNewMessage()
        {
            if (Contact == null) return;
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("person", Contact);

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                parameters.Add("viewtype", "NewMessageTablet");
                _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet");
                Task.Run(async () =>
                {
                    await Task.Delay(100);
                    Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => {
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
        /// Sends the current contact to AddFavoriteView under the same "Contact" key that
        /// OnNavigatedTo reads.
        /// </summary>
        private void NavigateToEdit()
        {
            if (Contact == null) return;
            var parameters = new NavigationParameters();
            parameters.Add("Contact", Contact);
            _regionManager.RequestNavigate("MasterDetailView", "AddFavoriteView", parameters);
        }

        /// <summary>
        /// Removing a favorite only clears its Favorite flag and saves the contact; the contact
        /// itself stays. The save comes before the RefreshContacts event so that listeners reload
        /// the updated data, and only then does the screen return to the favorites list.
        /// </summary>
        private void DeleteFavorite()
        {
            if (Contact == null) return;
            Contact.Favorite = false;
            _contactsService.UpdateContact(Contact);
            _ea.GetEvent<RefreshContacts>().Publish();
            NavigateBack();
        }

        private void NavigateBack()
        {
            _regionManager.RequestNavigate("MasterDetailView", "FavoritesScreen");
        }

        /// <summary>
        /// If the "Contact" key is absent, every property keeps its default, since KeepAlive gives
        /// each visit a new instance.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("Contact"))
            {
                Contact = navigationContext.Parameters.GetValue<PersonModel>("Contact");
                if (Contact != null)
                {
                    // Falls back to the first detail of any type when none is marked primary, so
                    // PrimaryNumber may hold a non-phone value.
                    var primaryDetail = Contact.ContactDetails?.FirstOrDefault(d => d.PrimaryDetail)
                                     ?? Contact.ContactDetails?.FirstOrDefault();
                    PrimaryNumber = primaryDetail?.Detail ?? string.Empty;

                    if (Contact.BusyLamp)
                    {
                        // Only the first busy-lamp entry is read; with no entries the state is
                        // null and the switch below yields "Offline".
                        var firstBLF = Contact.BusyLampInfo?.FirstOrDefault();
                        var state = firstBLF?.State;
                        string status = state switch
                        {
                            BLFState.Idle => "Available",
                            BLFState.Ringing => "Ringing",
                            BLFState.Talking => "In Call",
                            _ => "Offline",
                        };
                        BlfStatus = status ?? "Enabled";
                    }
                }
            }
        }
    }
}
