using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// View model of the in-call screens, ported from the WPF app's InCallScreenViewModel. Each call
    /// group in the call control's list is a CallCollection that carries its own state and commands;
    /// this class holds what the screens bind above the calls: the list, the speaker and the
    /// keyboard tones, and it writes each group's call time as its timer ticks.
    /// </summary>
    public class InCallScreenViewModel : ViewModelBase
    {
        private ICallControl _callcontrol;
        private ISettingsService _settingsService;
        private ILogger<InCallScreenViewModel> _log;
        private bool _baseTrigger;
        private bool _speakerstate;
        private string _calledParty = "";

        public DelegateCommand<object[]> DTMFKeyCommand { get; private set; }
        public DelegateCommand DTMFKeyReleasedCommand { get; private set; }
        public DelegateCommand SpeakerBtnCommand { get; private set; }
        public DelegateCommand<CallCollection> SelectCallCommand { get; private set; }

        public ObservableCollection<CallCollection> Calls
        {
            get { return _callcontrol.CallDisplayList; }
        }
        /// <summary>
        /// Flipped whenever the call list changes, so multi-bindings over Calls re-evaluate.
        /// </summary>
        public bool BaseTrigger
        {
            get { return _baseTrigger; }
            set { SetProperty(ref _baseTrigger, value); }
        }
        public bool SpeakerState
        {
            get { return _speakerstate; }
            set { SetProperty(ref _speakerstate, value); }
        }
        public string CalledParty
        {
            get { return _calledParty; }
            set { SetProperty(ref _calledParty, value); }
        }
        /// <summary>
        /// The shortcut keys of the preferences, which the call buttons take their hot keys from by
        /// action; a new list each time the keys are edited, so the buttons take the change.
        /// </summary>
        public ObservableCollection<ShortcutKey> ShortcutKeys
        {
            get { return _shortcutKeys; }
            set { SetProperty(ref _shortcutKeys, value); }
        }
        private ObservableCollection<ShortcutKey> _shortcutKeys = new ObservableCollection<ShortcutKey>();

        public InCallScreenViewModel(ICallControl callcontrol, ISettingsService settingsService, IEventAggregator ea, ILogger<InCallScreenViewModel> log)
        {
            _callcontrol = callcontrol;
            _settingsService = settingsService;
            _log = log;

            DTMFKeyCommand = new DelegateCommand<object[]>(DTMFKeyPressed);
            DTMFKeyReleasedCommand = new DelegateCommand(DTMFKeyReleased);
            SpeakerBtnCommand = new DelegateCommand(EnableSpeaker);
            SelectCallCommand = new DelegateCommand<CallCollection>(SelectCall);

            _callcontrol.CallDisplayList.CollectionChanged += (s, e) => BaseTrigger = !BaseTrigger;
            ea.GetEvent<CallConnectionTimerNotification>().Subscribe(UpdateIncallTime, ThreadOption.UIThread);
            ea.GetEvent<UpdateShortcutEvent>().Subscribe(LoadShortcutKeys, ThreadOption.UIThread);
            LoadShortcutKeys();
        }

        private void LoadShortcutKeys()
        {
            ShortcutKeys = new ObservableCollection<ShortcutKey>(_settingsService.UserPreferences.FirstOrDefault()?.ShortcutKeys ?? new List<ShortcutKey>());
        }

        /// <summary>
        /// Hours are shown only when non-zero and are not padded. Minutes and seconds are padded to
        /// two digits: 0h 5m 7s gives "05:07" and 1h 5m 7s gives "1:05:07".
        /// </summary>
        private void UpdateIncallTime(CallCollection cc)
        {
            string strTime = cc.hours == 0 ? "" : cc.hours + ":";
            strTime += cc.minutes.ToString("00") + ":" + cc.seconds.ToString("00");
            cc.inCallTimeString = strTime;
        }

        /// <summary>
        /// The key goes to the group that holds the call, which sends the tone.
        /// </summary>
        private void DTMFKeyPressed(object[] param)
        {
            var info = param[0] as CallDisplayInfo;
            var call = Calls.FirstOrDefault(c => c.CallList.Contains(info));
            call?.DTMFKeyCommand.Execute(param);
        }
        private void DTMFKeyReleased()
        {
            _log.LogInformation($"DTMFKeyReleased");
        }
        /// <summary>
        /// The speaker buttons show the current mode, so a press flips it. The mode is saved to the
        /// first preferences entry and applied to the audio device.
        /// </summary>
        private void EnableSpeaker()
        {
            SpeakerState = !SpeakerState;
            var userPreferences = _settingsService.UserPreferences.FirstOrDefault();
            if (userPreferences != null)
            {
                userPreferences.SpeakerMode = SpeakerState;
                _settingsService.UpdatePreferences(userPreferences);
            }
            _callcontrol.SetSpeakerOn(SpeakerState);
        }
        /// <summary>
        /// Picking a call swaps to it: the calls in progress are put on hold before the picked call
        /// is taken off hold, so the two never talk to each other.
        /// </summary>
        private void SelectCall(CallCollection cc)
        {
            foreach (var other in Calls.Where(c => c != cc && c.State == CallDisplayState.ESTABLISHED).ToList())
                other.HoldCall();
            cc.ResumeCall();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The speaker toggle is restored from the first saved preferences entry.
            SpeakerState = _settingsService.UserPreferences.FirstOrDefault()?.SpeakerMode == true;
            CalledParty = Calls.FirstOrDefault()?.calledPartyString ?? "";
        }
    }
}
