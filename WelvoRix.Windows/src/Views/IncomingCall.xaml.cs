/*
 * Drives the incoming-call screen's end path with the same guard as the in-call screen. A click on
 * Endcall raises Endcall's tap event once. So does a DeclineCallNotification or
 * EndCallNotification whose ids contain the current call id. AnimCompleted executes the view
 * model's EndCallCommand with "TabScreen" and clears _endcallTapped for the next trigger.
 */
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using Prism.Events;
using Microsoft.Extensions.Logging;
using System.Windows.Input;
using System.Windows;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The interaction logic for IncomingCall.xaml
    /// </summary>
    public partial class IncomingCall
    {
        bool _endcallTapped;
        private ICallControl _callcontrol;
        private ILogger<IncomingCall> _log;

        public IncomingCall(IEventAggregator ea , ICallControl callcontrol, ILogger<IncomingCall> log)
        {
            InitializeComponent();
            
            // Both notifications share SimulatedEndCallClick, so declining and ending a call close
            // this screen the same way.
            ea.GetEvent<DeclineCallNotification>().Subscribe(SimulatedEndCallClick, Prism.Events.ThreadOption.UIThread);

            ea.GetEvent<EndCallNotification>().Subscribe(SimulatedEndCallClick, Prism.Events.ThreadOption.UIThread);

            _endcallTapped = false;
            // Keyboard.Focus only accepts a focusable element. Focusing in Loaded waits until the
            // control is in the visual tree, so keyboard input is routed to this control.
            Focusable = true;

            Loaded += (s, e) => {
                _ = Keyboard.Focus(this); // focus on this control
            };

            _callcontrol = callcontrol;
            _log = log;
        }

        public void AnimCompleted(object sender, System.EventArgs e)
        {
            //Invoke Command to take action.
            ((ViewModels.IncomingCallViewModel)DataContext).EndCallCommand.Execute("TabScreen");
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
        private void SimulatedEndCallClick (CallDisplayInfo info)
        {
            _log.LogInformation("IncomingCall SimulatedEndCallClick() callId {CallId}", info.callId);
            int currentCallid = _callcontrol.GetCurrentCallId();
            if (!_endcallTapped)
            {
                if (info.callId.Contains(currentCallid))
                {
                    _endcallTapped = true;
                    Endcall.RaiseTapEvent();
                }
            }
        }
    }
}
