/*
 * Prism dialog view model for the controls of one video call. Its commands turn button presses
 * into call events sent through the background service (mute, unmute, send video on or off, end
 * call) and into aggregator events (resize, pause). It also listens on the aggregator, closing
 * itself when an end-call notification matches its CallId and copying broadcast pause states into
 * VideoPaused. OnDialogOpened has to run first, because every outgoing event carries CallId, which
 * stays 0 until then. VideoPaused starts from the active profile and is replaced by the call's own
 * profile when the dialog opens.
 */
using System;
using System.Linq;
using System.Text;
using Avalonia.Controls;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// Window and controls for video calls
    /// </summary>
    public class VideoButtonsControlsViewModel : BindableBase, IDialogAware
    {

        ICallControl _callcontrol;

        IBackgroundService _backgroundService;
        ISettingsService _settingsService;
        IAudioService _audioService;

        IEventAggregator _ea;
        private String _title;
        private IDialogService _dialogService;

        private Window _controlswin;
        private Window _localwin;

        private bool _mutestate;
        private bool _videoPaused;

        private bool _maximised;
        /// <summary>
        /// Profile source, read for AutoSendVideo in the constructor and again in OnDialogOpened.
        /// </summary>
        private ISettingsService _settings;
        /// <summary>
        /// Guard that stops a second camera settings dialog from opening while one is already
        /// shown; the dialog callback clears it.
        /// </summary>
        private bool showVideoSettings;


        public DelegateCommand EndCallCommand { get; private set; }
        public DelegateCommand MuteBtnCommand { get; private set; }
        public DelegateCommand FullScreenCommand { get; private set; }
        public DelegateCommand CameraChangedCommand { get; set; }
        public DelegateCommand PauseVideoCommand { get; set; }
        public DelegateCommand VideoSettingsCommand { get; set; }



        public VideoButtonsControlsViewModel(IBackgroundService backgroundService, ISettingsService settings, IDialogService dialogService, IStringResource stringResource, IEventAggregator ea)
        {
            _ea = ea;
            _dialogService = dialogService;
            _settings = settings;

            Title = stringResource.GetString("Video");

            // Delivered on the UI thread because the handler closes the dialog.
            ea.GetEvent<VideoEndCallNotification>().Subscribe(CloseVideoWindow, ThreadOption.UIThread);
            _ea.GetEvent<VideoPauseEvent>().Subscribe(VideoPausedHandler);

            EndCallCommand = new DelegateCommand(EndCall);
            MuteBtnCommand = new DelegateCommand(MuteAudio);
            FullScreenCommand = new DelegateCommand(FullScreenVideo);
            CameraChangedCommand = new DelegateCommand(CameraChanged);
            VideoSettingsCommand = new DelegateCommand(LaunchVideoSettings);
            PauseVideoCommand = new DelegateCommand(PauseVideo);

            _backgroundService = backgroundService; // for sending events to other app modules

            MuteState = false;
            Maximised = false;
            // The profile gives the starting state, e.g. AutoSendVideo true gives VideoPaused
            // false; OnDialogOpened may change it.
            VideoPaused = !settings.ActiveProfile().AutoSendVideo;
        }

        
        /// <summary>
        /// Title for the dialog window.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        public Window ControlsWindow
        {
            get { return _controlswin; }
            set { SetProperty(ref _controlswin, value); }
        }
        public Window LocalWindow
        {
            get { return _localwin; }
            set { SetProperty(ref _localwin, value); }
        }
        public bool MuteState
        {
            get { return _mutestate; }
            set { SetProperty(ref _mutestate, value); }
        }
        public bool VideoPaused
        {
            get { return _videoPaused; }
            set { SetProperty(ref _videoPaused, value); }
        }
        public bool Maximised
        {
            get { return _maximised; }
            set { SetProperty(ref _maximised, value); }
        }

        /// <summary>
        /// Taken from the "CallId" dialog parameter and put into each call event and dialog
        /// parameter this class creates.
        /// </summary>
        public Int32 CallId
        {
            get; set;
        }

        public IntPtr RemoteHandle { get; set; }

        private void CloseVideoWindow(CallDisplayInfo info)
        {
            // Only the first entry of info.callId is compared, and First() throws if that sequence
            // is empty.
            if (info.callId.First() == CallId)
            {
                CloseDialog("true");
            }
        }


        private void VideoPausedHandler(bool pauseState)
        {
            VideoPaused = pauseState;
        }

        /// <summary>
        /// Launch dialog for camera settings.
        /// </summary>
        private void LaunchVideoSettings()
        {
            if (!showVideoSettings)
            {
                showVideoSettings = true;

                // Passes the current pause state and call id so the settings dialog works on the
                // same call.
                var p = new DialogParameters();
                p.Add("windowName", "VideoSettingsWindow");
                p.Add("VideoPause", VideoPaused);
                p.Add("CallId", CallId);

                // Every result, including None and any other value, clears the guard, so the four
                // branches act the same and the button can open the dialog again.
                _dialogService.ShowDialog("VideoSettings", p, r =>
                {
                    if (r.Result == ButtonResult.None)
                    {
                        showVideoSettings = false;
                    }
                    else if (r.Result == ButtonResult.OK)
                    {
                        showVideoSettings = false;
                    }
                    else if (r.Result == ButtonResult.Cancel)
                    {
                        showVideoSettings = false;
                    }
                    else
                    {
                        showVideoSettings = false;
                    }
                });
            }
        }


    /// <summary>
    /// Turns a string into a dialog result, ignoring case: "True" gives OK, "false" gives Cancel,
    /// and null or any other text gives None.
    /// </summary>
    protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        /// <summary>
        /// Hands the result to the Prism close listener, which closes the dialog window.
        /// </summary>
        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose.Invoke(dialogResult);
        }
        #region IDialogAware members

        public DialogCloseListener RequestClose { get; }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
           
        }



        public virtual void OnDialogOpened(IDialogParameters parameters)
        {

            // Any exception in these steps is swallowed. Assignments made before the failing step
            // are kept, so an error at "Info" still leaves CallId, RemoteHandle and ControlsWindow
            // set while VideoPaused keeps its old value.
            try
            {
                CallId = parameters.GetValue<int>("CallId");
                RemoteHandle = parameters.GetValue<IntPtr>("RemoteHandle");
                ControlsWindow = parameters.GetValue<Window>("Window");
                var info = parameters.GetValue<CallDisplayInfo>("Info");
                var profile = _settings.GetProfile(info.profileId);
                // The call's own profile overrides the active-profile value set in the
                // constructor.
                VideoPaused = !profile.AutoSendVideo;

                Console.WriteLine("opened video controls dialog");
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Flips Maximised and publishes the new value, e.g. false becomes true and true is
        /// published.
        /// </summary>
        private void FullScreenVideo()
        {
            if (!Maximised)
            {
                Maximised = true;
                _ea.GetEvent<VideoResizeNotification>().Publish(Maximised);
            }
            else
            {
                Maximised = false;
                _ea.GetEvent<VideoResizeNotification>().Publish(Maximised);
            }
        }


        /// <summary>
        /// The SendVideoEvent flag is the opposite of the new pause state: pausing sends false and
        /// resuming sends true. The published VideoPauseEvent also comes back to VideoPausedHandler
        /// on this object, which sets the same value again.
        /// </summary>
        private void PauseVideo()
        {
            if (!VideoPaused)
            {
                var ev = new SendVideoEvent(CallId, false);
                _backgroundService.SendCallEvent(ev); 
                VideoPaused = true;
                _ea.GetEvent<VideoPauseEvent>().Publish(VideoPaused);
            }
            else
            {
                var ev = new SendVideoEvent(CallId, true);
                _backgroundService.SendCallEvent(ev);
                VideoPaused = false;
                _ea.GetEvent<VideoPauseEvent>().Publish(VideoPaused);
            }
        }


        /// <summary>
        /// The call event is sent before MuteState flips, so MuteState records what was last asked
        /// of the background service.
        /// </summary>
        private void MuteAudio()
        {
            if (!MuteState)
            {
                var ev = new MuteEvent(CallId);
                _backgroundService.SendCallEvent(ev); // stop our sending audio
                MuteState = true;
            }
            else
            {
                var ev = new UnMuteEvent(CallId);
                _backgroundService.SendCallEvent(ev); // start sending audio
                MuteState = false;
            }
        }

        /// <summary>
        /// Sets only the shown mute state and sends no call event, unlike MuteAudio.
        /// </summary>
        private void MuteSync(bool muteaudio)
        {
            MuteState = muteaudio;
        }

        /// <summary>
        /// Only asks the background service to end the call. The dialog closes later, in
        /// CloseVideoWindow, when a VideoEndCallNotification for this CallId arrives.
        /// </summary>
        private void EndCall()
        {
            Console.WriteLine("Video controls end call");
            var ev = new EndCallEvent(CallId);
            _backgroundService.SendCallEvent(ev);
        }

        private void CameraChanged()
        {
        }
    }
    #endregion
}
