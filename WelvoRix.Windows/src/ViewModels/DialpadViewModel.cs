using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// View/viewmodel support for the dial pad
    /// </summary>
    public class DialpadViewModel : BindableBase
    {
        #region Declarations

        private ISettingsService _settings;                                 // settings service, for user preferences
        private IMakeCall _makecall;                                        // make call service
        private IEventAggregator _ea;                                       // event aggregator
        private ILogger<DialpadViewModel> _log;                             // logger
        private Timer _zerotimer;                                           // timer for the "0" keypress
        private int _zeroCnt = 0;                                           // hold-down detection
        private Timer _backspacetimer;                                      // timer for the backspace button
        private int _backspaceCnt = 0;                                      // hold-down detection
        private Config _config;                                             // config file contents

        /// <summary>
        /// User preferences as defined in the settings service
        /// </summary>
        public Preferences UserPreferences { get; set; }

        #endregion

        /// <summary>
        /// Delegate command for the big green button to make a call
        /// </summary>
        public DelegateCommand MakeCallCommand { get; private set; }

        /// <summary>
        /// Delegate command, handles all the number taps
        /// </summary>
        public DelegateCommand<string> ProcessDialCommand { get; private set; }

        /// <summary>
        /// Delegate command to delete a char
        /// </summary>
        public DelegateCommand BackspaceCommand { get; private set; }

        public DelegateCommand BackspaceReleasedCommand { get; private set; }

       
        public DelegateCommand ZeroBtnReleasedCommand { get; private set; }

        /// <summary>
        /// Config object from the settings service
        /// </summary>
        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }
        }

        #region Constructor

        /// <summary>
        /// Constructor for dialpad user control
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="ea"></param>
        /// <param name="makecall"></param>
        /// <param name="log"></param>
        public DialpadViewModel(ISettingsService settings, IEventAggregator ea, IMakeCall makecall, ILogger<DialpadViewModel> log)
        {
            _settings = settings;
            _ea = ea;
            _makecall = makecall;
            _log = log;

            MakeCallCommand = new DelegateCommand(MakeCall);
            ProcessDialCommand = new DelegateCommand<string>(NumberTapped);
            BackspaceCommand = new DelegateCommand(DeleteChar);
         
            BackspaceReleasedCommand = new DelegateCommand(BackspaceReleased);
         
            ZeroBtnReleasedCommand = new DelegateCommand(ZeroBtnReleased); 


            _zeroCnt = 0;
            _backspaceCnt = 0;

            // The dial pad starts with no active call until a CallModeNotification arrives.
            CallModeType = CallMode.InActive;
            // Call mode changes are marshalled to the UI thread, so the bound button state is
            // updated there.
            _ea.GetEvent<CallModeNotification>().Subscribe(UpdateCallMode, ThreadOption.UIThread);
            // Only the first config is used. If the settings hold no config, Config is null.
            Config = settings.Config.FirstOrDefault();
        }

        #endregion

        /// <summary>
        /// Displayed phone number
        /// 
        /// ties to the text box where the user enters phone numbers
        /// </summary>
        public string DialNum
        {
            get => _dialnum;
            set => SetProperty(ref _dialnum, value);
        }
        private string _dialnum;

        /// <summary>
        /// Call mode type: In an outgoing, already in, muted... these control both the UI and the
        /// notes on the button
        /// </summary>
        public CallMode CallModeType
        {
            get => _callmode;
            set => SetProperty(ref _callmode, value);
        }

        private CallMode _callmode;

        /// <summary>
        /// Key gesture object for the view
        /// </summary>
        public object KeyGestureObject5
        {
            get => _keyGestureObject5;
            set => SetProperty(ref _keyGestureObject5, value);
        }

        private object _keyGestureObject5;



        #region Events

        private void UpdateCallMode(CallModeDetails details)
        {
            CallModeType = details.Mode;
        }

      

        private void BackspaceReleased()
        {

            // The timer is stopped before the count is read, so the count used for the decision is
            // the one taken at release.
            StopBackspaceTimer();

            // clear out the entire string
            if (_backspaceCnt >= 2)
            {
                DialNum = "";
                return;
            }
           

            // The null-safe length check skips removal when DialNum is null or empty, so Remove is
            // never called with -1.
            if (DialNum?.Length > 0)
            {
                DialNum = DialNum.Remove(DialNum.Length - 1);
            }

        }

        private void ZeroBtnReleased()
        {
            StopZeroTimer();

            // Two or more ticks count as a long press, so "+" is appended. Fewer ticks count as a
            // tap, so "0" is appended. For example, holding the key for 450 ms gives ticks at 1,
            // 201 and 401 ms, a count of 3, and a "+".
            if (_zeroCnt >= 2)
            {
                DialNum += "+";
            }
            else
            {
                DialNum += "0";
            }

        }

        /// <summary>
        /// Zero timer callback, detects a long press
        /// </summary>
        /// <param name="state"></param>
        private void ZeroTimerCallback(object state)
        {
            // This runs on a thread-pool thread, not the UI thread. The count is only read on
            // release, after the timer has been stopped.
            _zeroCnt++;
        }

        /// <summary>
        /// Backspace timer callback, detects a long press 
        /// </summary>
        /// <param name="state"></param>
        private void BackspaceTimerCallback(object state)
        {
            _backspaceCnt++;
        }

        public void StopZeroTimer()
        {
            // TryEnter does not wait. If another caller holds the lock, the timer is left
            // undisposed by this call.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _zerotimer?.Dispose();
                    _zerotimer = null;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Stops timer if still running
        /// 
        /// Must be released from the UI threacd
        /// </summary>
        public void StopBackspaceTimer()
        {
            // This is the same non-blocking lock as the zero timer. If the lock is busy, disposal
            // is skipped for this call.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _backspacetimer?.Dispose();
                    _backspacetimer = null;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Handles adding a new dialed digit to the phone number
        /// </summary>
        /// <param name="ch"></param>
        private void NumberTapped(string ch)
        {
            if (ch == "0")
            {
                _zeroCnt = 0;
                // Pressing zero adds no digit yet; the digit is only added on release. The first
                // tick comes after 1 ms and then every 200 ms, so a count of 2 means the key was
                // held for roughly 200 ms or more.
                _zerotimer = new Timer(ZeroTimerCallback, null, 1, 200);                   // start timer
            }
            else
            {
                DialNum += ch;
            }
        }
       


        /// <summary>
        /// Erases a character from the phone number
        /// </summary>
        private void DeleteChar()
        {
            _backspaceCnt = 0;
            // Like zero, backspace acts on release. The timer only measures how long the key is
            // held.
            _backspacetimer = new Timer(BackspaceTimerCallback, null, 1, 200);
        }

        /// <summary>
        /// Makes a call, or resumes a held call
        /// </summary>
        private void MakeCall()
        {
            if (DialNum?.Length > 0)    // new existing call
            {
                // Only a non-empty number is dialled. With an empty number, the button instead
                // loads the last outgoing number for redial without dialling it. In transfer mode
                // the number is the blind transfer's target.
                _makecall.DialNumber(DialNum, DialNum, Guid.Empty, DialNum, CallModeType == CallMode.TRANSFER, false);

                // The number is cleared 500 ms later on a thread-pool thread, so the display still
                // shows it briefly after dialling.
                Task.Run(async () =>
                {
                    await Task.Delay(500);  // wait 1/2 sec, then erase the number
                    DialNum = "";
                });
            }
            else if (_settings.CallSummaries.Count > 0)
            {
                // grab the last number dialed (not received)

                SortableObservableCollection<CallSummary> sortlist = new SortableObservableCollection<CallSummary>(_settings.CallSummaries);
                // Sorting newest first makes the first outgoing match the most recent one.
                sortlist.Sort(x => x.Date, System.ComponentModel.ListSortDirection.Descending);

                // An outbound summary sets the number and ends the search.
                foreach (CallSummary cs in sortlist)
                {
                    if (cs.Type == CallType.OUTGOING)
                    {
                        DialNum = cs.Number;
                        break;
                    }

                    // maybe there's an outbound call segment that matches our criteria?
                    foreach (CallDetail cd in (cs.CallDetailList as System.Collections.ObjectModel.ObservableCollection<CallDetail>).FastReverse())
                    {
                        if (cd.callType == CallType.OUTGOING)
                        {
                            DialNum = cd.number;
                            break;
                        }
                    }

                    if (DialNum?.Length > 0)
                        break;
                }
            }

        }


       
 
        #endregion
    }
}
