/*
 * Main window that listens on a named pipe and brings itself forward when asked. Strings received
 * on the pipe go to HandleNamedPipe_OpenRequest, which can publish a number taken from a tel URI
 * and then restores the window. After loading, it starts the view model and subscribes to the exit
 * and incoming-call events. Its close button only minimizes. A real close comes from the exit
 * event: ExitApp stops the pipe server, and the Closing handler then stops the background service.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Events;
using WelvoRix.Core;
using WelvoRix.Windows.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow: Window
    {
        IEventAggregator _ea;
        IBackgroundService _service;
        private ILogger<MainWindow> _log;
        /// <summary>
        /// Stays null if the NamedPipeManager constructor throws, so ExitApp calls StopServer
        /// through a null-conditional.
        /// </summary>
        NamedPipeManager _pipeManager;

        public MainWindow(IEventAggregator ea, IBackgroundService service, ILogger<MainWindow> log)
        {
            InitializeComponent();

            _log = log;

            _ea = ea;
            log.LogInformation ("Init MainWindow");
            // Read after InitializeComponent, so this is the DataContext the XAML set; the cast
            // throws if it holds another type.
            var vm = (MainWindowViewModel)this.DataContext;

            // The subscriptions wait for Loaded, and ThreadOption.UIThread makes both handlers run
            // on the UI thread, where window state may be changed.
            this.Loaded += (a, c) => 
            {
                vm.OnInitialised (); 
                ea.GetEvent<ReadyExitApplication>().Subscribe( () => ExitApp( ), ThreadOption.UIThread);
                ea.GetEvent<IncomingCallCreated>().Subscribe( this.IncomingCall, ThreadOption.UIThread);
            };
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

            this.Closing += MainWindow_Closing;

            // check for named pipe. don't start a second instance of the application
            try
            {
                _pipeManager = new NamedPipeManager ("DorriNix");
                _pipeManager.StartServer ();

                _pipeManager.ReceiveString += HandleNamedPipe_OpenRequest;
            }
            catch (Exception)
            {
            }
            _service = service;
        }

        public void HandleNamedPipe_OpenRequest(string args)
        {
            try
            {
                // Invoke runs the body on the window's dispatcher thread, because WPF window
                // properties may only be changed there, and blocks the caller until it finishes.
                Dispatcher.Invoke (() =>
                {
                    //Restore window, if needed.
                    if (string.IsNullOrEmpty (args) == false )
                    {
                        try
                        {
                            var uriBuilder = new UriBuilder (args);
                            // check for tel
                            if (uriBuilder.Scheme == "tel")
                            {
                                var num = uriBuilder.Host;
                                if (num == null || num == "")
                                {
                                    num = uriBuilder.Path;
                                }
                                _ea.GetEvent<TeluriNotification> ().Publish (num);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (this.WindowState == WindowState.Minimized )
                    {
                        this.WindowState = WindowState.Normal;
                    }
                    // Setting Topmost before Activate lifts the window above the others. Resetting
                    // it through BeginInvoke waits until queued dispatcher work has run, so the
                    // window is not left always on top.
                    Topmost = true;
                    Activate ();
                    Dispatcher.BeginInvoke (new System.Action (() => Topmost = false));
                });
            }
            catch (Exception)
            {
            }
        }

        private void SystemEvents_SessionSwitch (object sender, SessionSwitchEventArgs e)
        {
            var state = e.Reason;

            switch (state)
            {
                // Unlocking the session brings this window forward; other reasons are ignored.
                case SessionSwitchReason.SessionUnlock:
                    this.Activate ();
                    break;

            }
        }

        /// <summary>
        /// Skips stopping the pipe server if it was never created in the constructor.
        /// </summary>
        private void ExitApp ()
        {
            _pipeManager?.StopServer ();
            Close ();
        }
#pragma warning disable IDE0060 // Remove unused parameter
        private void IncomingCall(CallDisplayInfo info)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            // Activation and Topmost apply to Application.Current.MainWindow, while the minimized
            // check reads this window's own state. Switching Topmost on and off brings the window
            // to the front without keeping it there.
            Window window = Application.Current.MainWindow;
            window.Activate();

            if (WindowState == WindowState.Minimized)
            {
                _log.LogInformation ("Activating main window");
                WindowState = WindowState.Normal;
            }

            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }

        /// <summary>
        /// Minimizes instead of closing, so the window stays alive for pipe requests and incoming
        /// calls.
        /// </summary>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The menu bar shows until the button is pressed again.
        /// </summary>
        private void MenuClick(object sender, RoutedEventArgs e)
        {
            MainMenu.Visibility = MainMenu.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MainWindow_Closing (object sender, CancelEventArgs e)
        {
            // Runs on every close, including the one from ExitApp, so the background service is
            // stopped before the window goes away.
            _service.StopThread ();
        }

        protected override void OnClosed (EventArgs e)
        {
            base.OnClosed(e);
        }

    }
}
