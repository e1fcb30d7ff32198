/*
 * Handles the in-call screen's end-call, keypad and volume interactions. A user click on Endcall,
 * or an EndCallNotification for the current call, raises Endcall's tap event. AnimCompleted runs
 * the view model's EndCallCommand with "TabScreen" and clears the flag. The _endcallTapped flag is
 * shared by both paths and lets only the first trigger through until AnimCompleted clears it. The
 * options keypad swaps hit testing between OptionsGrid and Hide, and slider moves run
 * VolumeCommand.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The interaction logic for InCallScreen.xaml
    /// </summary>
    public partial class InCallScreen
    {
        bool _endcallTapped;
        private ICallControl _callcontrol;
        private ILogger<InCallScreen> _log;


        public InCallScreen(IEventAggregator ea, ICallControl callcontrol, ILogger<InCallScreen> log)
        {
            InitializeComponent();

            // Registers on OptionsGrid so that an OptionsKeyPad.KeyPadEvent routed through the
            // grid reaches OptionsKeyPadClick.
            OptionsGrid.AddHandler(OptionsKeyPad.KeyPadEvent, new System.Windows.RoutedEventHandler(OptionsKeyPadClick));

            // UIThread delivery lets the handler touch Endcall even when the notification is
            // published from another thread.
            ea.GetEvent<EndCallNotification>().Subscribe(SimulatedEndCallClick, Prism.Events.ThreadOption.UIThread);
            _callcontrol = callcontrol;
            _log = log;
        }

        public void AnimCompleted(object sender, System.EventArgs e)
        {
            //Invoke Command to take action.
            ((ViewModels.InCallScreenViewModel)DataContext).EndCallCommand.Execute("TabScreen");
            _endcallTapped = false;
        }

        public void EndcallClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!_endcallTapped)
            {
                _endcallTapped = true;
                Endcall.RaiseTapEvent();
            }
        }

        /// <summary>
        /// Simulates End call button onto form from event
        /// </summary>
        /// <param name="info">object containing call information e.g. caller id, callId</param>
        private void SimulatedEndCallClick(CallDisplayInfo info)
        {
            _log.LogInformation("InCallScreen SimulatedEndCallClick() callId {CallId}", info.callId);
            int currentCallid = _callcontrol.GetCurrentCallId();
            if (!_endcallTapped)
            {
                // info.callId holds the ids the notification is for; a notification for another
                // call leaves this screen and the flag untouched.
                if (info.callId.Contains(currentCallid))
                {
                    _endcallTapped = true;
                    Endcall.RaiseTapEvent();
                }
            }
        }

        /// <summary>
        /// Flips visibility of keypad for hide grid.
        /// </summary>
        private void OptionsKeyPadClick(object sender, System.Windows.RoutedEventArgs e)
        {
            OptionsGrid.IsHitTestVisible = false;
            Hide.IsHitTestVisible = true;
            // Handled stays false so other handlers along the route still receive the event.
            e.Handled = false;
        }

        /// <summary>
        /// Hides keypad shows kepaddisplay grid.
        /// </summary>
        public void HideKeypad(object sender, System.EventArgs e)
        {

            OptionsGrid.IsHitTestVisible = true;
            Hide.IsHitTestVisible = false;
        }

        private void Slider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            ((ViewModels.InCallScreenViewModel)DataContext).VolumeCommand.Execute();
        }
    }
}
