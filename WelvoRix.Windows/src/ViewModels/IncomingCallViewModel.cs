/*
 * Backs the incoming-call screen. It fills in the caller, the call state and the matching contact
 * from a CallDisplayInfo, which arrives either as the "callinfo" navigation parameter or through
 * CallStateNotification events. An update is applied only when its call ids include the id that
 * ICallControl reports as current. Answering and declining can start from the bound commands or
 * from the AcceptCall and DeclineCall events, and both paths reach the same handlers. Each handler
 * drives the tab screen's composite command, sends an accept or decline event for the current call
 * to the background service, and removes the "IncomingAlert" toast.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;
using System.Linq;
using Windows.UI.Notifications;

namespace WelvoRix.Windows.ViewModels
{
	public class IncomingCallViewModel : BindableBase, INavigationAware
	{
		IEventAggregator _ea;
		ITabScreenCommands _tabScreenCommands;
		ICallControl _callcontrol;
		IBackgroundService _backgroundService;
		ISettingsService _settingsService;
		IContactsService _contactsService;
		Config _config;
		string _calledParty;
		string _callstate;
		string _calltime;
		string _accountName;
		PersonModel _contact;


        public DelegateCommand<string> EndCallCommand { get; private set; }
        public DelegateCommand<string> AnswerCallCommand { get; private set; }

        public Preferences UserPreferences { get; set; }
        public Config Config
		{
			get => _config;
			set => SetProperty(ref _config, value);
		}

		public string CalledParty
		{
			get => _calledParty;
			set => SetProperty(ref _calledParty, value);
		}

		public string CallState
		{
			get => _callstate;
			set => SetProperty(ref _callstate, value);
		}

		public string CallTime
		{
			get => _calltime;
			set => SetProperty(ref _calltime, value);
		}

		public string AccountName
		{
			get => _accountName;
			set => SetProperty(ref _accountName, value);
		}

		/// <summary>
		/// All three subscriptions use ThreadOption.UIThread, so the handlers set bound properties
		/// on the dispatcher. The AcceptCall and DeclineCall events share AnswerCall and EndCall
		/// with the commands, so both routes behave the same.
		/// </summary>
		public IncomingCallViewModel(ISettingsService settingsService, ITabScreenCommands tabScreenCommands, IEventAggregator ea, IBackgroundService backgroundService, ICallControl callcontrol, IContactsService contactsService)
		{
			_tabScreenCommands = tabScreenCommands;
			_callcontrol = callcontrol;
            _backgroundService = backgroundService;
            _settingsService = settingsService;

            EndCallCommand = new DelegateCommand<string>(EndCall);
            AnswerCallCommand = new DelegateCommand<string>(AnswerCall);

            // FirstOrDefault yields null when no preferences are stored.
            UserPreferences = _settingsService.UserPreferences.FirstOrDefault();

            _ea = ea;
            _ea.GetEvent<CallStateNotification>().Subscribe(UpdateDisplay, ThreadOption.UIThread);
            _ea.GetEvent<AcceptCall>().Subscribe(AnswerCall, ThreadOption.UIThread);
            _ea.GetEvent<DeclineCall>().Subscribe(EndCall, ThreadOption.UIThread);

            CallState = "";
            CalledParty = "";
            Config = settingsService.Config.FirstOrDefault();
            
            _contactsService = contactsService;
        }

        public PersonModel Contact
		{
			get => _contact;
			set => SetProperty(ref _contact, value);
		}

		/// <summary>
		/// Finds the contact whose ContactIdentifier equals info.contactId. When nothing matches,
		/// Contact becomes null, which clears any contact shown before.
		/// </summary>
		private void FindPerson(CallDisplayInfo info)
		{
            PersonModel content = _contactsService.Contacts.Where(c => c.ContactIdentifier == info.contactId).FirstOrDefault();
            Contact = content;
		}

        /// <summary>
        /// info.callId is a collection that is checked against the current call id. For example,
        /// with a current id of 7, an update whose callId holds 7 is shown and one holding only 3
        /// is ignored. A code of -1 selects stateString; any other code shows statusText.
        /// </summary>
        private void UpdateDisplay(CallUpdate cu)
        {
            CallDisplayInfo info = cu._info;
            if (info != null)
            {
                int id = _callcontrol.GetCurrentCallId();

                if (info.callId.Contains(id))
				{
					FindPerson(info);

                    if(info.code ==  -1)
                    {
						CallState = info.stateString;
					}
                    else
                    {
                        CallState = info.statusText;
                    }

					CalledParty = info.calledPartyString;
				}
			}
		}

		/// <summary>
		/// The call screen is closed with navigatePath first, then the decline is sent for
		/// whichever call ICallControl reports as current at that moment.
		/// </summary>
		void EndCall(string navigatePath)
        {
            _tabScreenCommands.CloseCallScreenCompositeCommand.Execute(navigatePath);

            DeclineCallEvent hangup = new DeclineCallEvent(_callcontrol.GetCurrentCallId());
            _backgroundService.SendCallEvent(hangup);

            ToastNotificationManager.History.Remove("IncomingAlert");
        }

        /// <summary>
        /// If any step throws, the exception is caught and the remaining steps are skipped, so a
        /// failure before SendCallEvent sends no accept.
        /// </summary>
        void AnswerCall(string navigatePath)
        {
            try
            {
                int callID = _callcontrol.GetCurrentCallId();

                CallDisplayInfo info = _callcontrol.CallDisplayList.FindItem(callID);

                // The display info found for the current id is passed to the call screen command,
                // which receives it as its parameter.
                _tabScreenCommands.ShowCallScreenCompositeCommand.Execute(info);

                AcceptCallEvent answerCall = new AcceptCallEvent(callID, false);
                _backgroundService.SendCallEvent(answerCall);

                ToastNotificationManager.History.Remove("IncomingAlert");

            }
            catch (System.Exception)
            {
            }
        }

        // called by prism
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A missing parameter, or one of another type, gives null, and the screen keeps its
            // previous values.
            CallDisplayInfo info = navigationContext.Parameters["callinfo"] as CallDisplayInfo;
            if (info != null)
            {
                int id = _callcontrol.GetCurrentCallId();

                // Unlike UpdateDisplay, the contact lookup here runs before the call id check, so
                // Contact is set even when the info is for a different call.
                FindPerson(info);

                if (info.callId.Contains(id))
                {
                    if (info.code == -1)
                    {
                        CallState = info.stateString;
                    }
                    else
                    {
                        CallState = info.statusText;
                    }

                    CalledParty = info.calledPartyString;
                    // AccountName is set only on navigation, not by later state notifications.
                    AccountName = "Account: " + info.accountName;

                }
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse an existing instance for every navigation request.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
           
        }
    }
}
