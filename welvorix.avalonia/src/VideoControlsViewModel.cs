/*
 * Runs the in-call video controls dialog. Each command turns a button press into a call event for
 * the background service, tagged with the CallId that OnDialogOpened reads from the dialog
 * parameters. The local MuteState, VideoPaused and VideoSending flags are flipped alongside those
 * events, so bound views show the last request. The dialog closes through CloseDialog and
 * RequestClose, either from its own close command or when a VideoEndCallNotification names this
 * call. The settings button opens the VideoSettings dialog with the current pause state and call
 * id, and pause changes made there come back through VideoPauseEvent.
 */
using System;
using System.IO;
using System.Linq;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;

namespace welvorix.avalonia
{
    /// <summary>
    /// Implements IDialogAware so Prism's dialog service can open it, hand it parameters in
    /// OnDialogOpened and close it when RequestClose is invoked.
    /// </summary>
    public class VideoControlsViewModel : BindableBase, IDialogAware
    {
        private String _title = string.Empty;

        private bool _mutestate;

        /// <summary>
        /// Starts true, and ToggleSendVideo flips it before sending, so the first press sends
        /// SendVideoEvent with false.
        /// </summary>
        private bool _videoSending = true;

        private bool _videoPaused;

        IEventAggregator _ea = null;

        private IBackgroundService _backgroundService;

        private IDialogService _dialogService;

        private ISettingsService _settings;

        /// <summary>
        /// Guard that keeps to one settings dialog at a time. It is set before ShowDialog and
        /// cleared by the dialog's close callback or when ShowDialog throws.
        /// </summary>
        private bool showVideoSettings = false;

        public VideoControlsViewModel(IBackgroundService backgroundService, ISettingsService settings,
            IDialogService dialogService, IStringResource stringResource, IEventAggregator ea)
        {
            _ea = ea;

            _backgroundService = backgroundService;

            _dialogService = dialogService;

            _settings = settings;

            // Falls back to the literal "Video" when the resource lookup returns null.
            Title = stringResource.GetString("Video") ?? "Video";

            CloseVideoCommand = new DelegateCommand(CloseVideoScreen);

            EndCallCommand = new DelegateCommand(EndCall);

            MuteBtnCommand = new DelegateCommand(MuteAudio);

            PauseVideoCommand = new DelegateCommand(PauseVideo);

            SendVideoCommand = new DelegateCommand(ToggleSendVideo);

            VideoSettingsCommand = new DelegateCommand(LaunchVideoSettings);

            // Delivered on the UI thread, like the pause event below, because the handler raises
            // RequestClose and closes the view.
            ea.GetEvent<VideoEndCallNotification>()
                .Subscribe(CloseVideoWindow, ThreadOption.UIThread);

            // This is subscribed on the UI thread because VideoPaused is bound to the view. The
            // settings dialog publishes this event from a background task.
            _ea.GetEvent<VideoPauseEvent>()
                .Subscribe(VideoPausedHandler, ThreadOption.UIThread);

            // The dialog starts unmuted, and MuteAudio reads this flag to choose between MuteEvent
            // and UnMuteEvent.
            MuteState = false;
        }

        /// <summary>
        /// Gets the dialog title
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        
        public Prism.Dialogs.DialogCloseListener RequestClose { get; } = new Prism.Dialogs.DialogCloseListener();

        /// <summary>
        /// Stays 0 until OnDialogOpened sets it, and every call event sent from this dialog carries
        /// it.
        /// </summary>
        public int CallId { get; set; }

        public DelegateCommand CloseVideoCommand { get; private set; }

        public DelegateCommand EndCallCommand { get; private set; }

        public DelegateCommand MuteBtnCommand { get; private set; }

        public DelegateCommand PauseVideoCommand { get; set; }

        public DelegateCommand SendVideoCommand { get; set; }

        public DelegateCommand VideoSettingsCommand { get; set; }

        public CallDisplayInfo Info { get; set; }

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

        public bool VideoSending
        {
            get { return _videoSending; }

            set { SetProperty(ref _videoSending, value); }

        }

        private void CloseVideoScreen()
        {
            // "true" maps to ButtonResult.OK in CloseDialog.
            CloseDialog("true");
        }

        private void CloseVideoWindow(CallDisplayInfo info)
        {
            // Every id in the notification is checked, so this dialog closes when its own call is
            // listed anywhere. An empty callId list closes nothing.
            if (info.callId.Contains(CallId))
            {
                CloseDialog("true");
            }
        }

        /// <summary>
        /// Keeps the pause flag in step with the settings dialog, which publishes new values while
        /// it switches cameras.
        /// </summary>
        private void VideoPausedHandler (bool pauseState)
        {
            VideoPaused = pauseState;
        }

        private void EndCall ()
        {

            Console.WriteLine("Video controls end call");

            // Only asks the background service to end the call. The dialog closes later in
            // CloseVideoWindow, if a matching VideoEndCallNotification arrives.
            EndCallEvent ev = new EndCallEvent(CallId);

            _backgroundService.SendCallEvent(ev);

        }

        private void MuteAudio ()
        {
            // The flag is changed after the event is sent. From false, the dialog sends MuteEvent
            // and the flag becomes true; the next press sends UnMuteEvent and sets it back to
            // false.
            if (MuteState == false)
            {
                MuteEvent muteevent = new MuteEvent(CallId);
                _backgroundService.SendCallEvent(muteevent);
                MuteState = true;    
            }
            else
            {
                UnMuteEvent muteevent = new UnMuteEvent(CallId);
                _backgroundService.SendCallEvent(muteevent);
                MuteState = false;
            }

        }

        private void PauseVideo()
        {

            // Pausing removes the call's video stream and resuming adds it back. This is kept
            // apart from VideoSending, which uses SendVideoEvent with a bool.
            if (VideoPaused == false)
            {
                RemoveVideoEvent removevideoevent = new RemoveVideoEvent(CallId);
                _backgroundService.SendCallEvent(removevideoevent);
                VideoPaused = true;
            }
            else
            {
                AddVideoEvent addvideoevent = new AddVideoEvent(CallId);
                _backgroundService.SendCallEvent(addvideoevent);
                VideoPaused = false;
            }

        }

        private void ToggleSendVideo()
        {
            // The event carries the new value: true becomes false, and SendVideoEvent(CallId,
            // false) is sent.
            VideoSending = !VideoSending;

            SendVideoEvent sendvideoevent = new SendVideoEvent(CallId, VideoSending);
            _backgroundService.SendCallEvent(sendvideoevent);
        }

        private void LaunchVideoSettings()
        {
            try
            {
                File.WriteAllText("C:\\avalonia\\launch_vs_debug.txt", $"LaunchVideoSettings called at {DateTime.Now}\nshowVideoSettings={showVideoSettings}\n");
            }
            catch (Exception)
            {
            }
            // A second press while the settings dialog is open does nothing.
            if (showVideoSettings == false)
            {
                showVideoSettings = true;

                DialogParameters p = new DialogParameters();

                p.Add("WindowName", "VideoSettingsWindow");
                // The settings dialog uses the pause state to decide whether to stop and restart
                // sending around a camera switch.
                p.Add("VideoPause", VideoPaused);
                p.Add("CallId", CallId);

                try
                {
                    // The callback runs when the settings dialog closes and lets the button open
                    // it again.
                    _dialogService.ShowDialog("VideoSettings", p, r =>
                    {
                        showVideoSettings = false;
                    });
                    try
                    {
                        File.AppendAllText("C:\\avalonia\\launch_vs_debug.txt", "ShowDialog returned OK\n");
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        File.AppendAllText("C:\\avalonia\\launch_vs_debug.txt", $"ShowDialog EXCEPTION: {ex}\n");
                    }
                    catch (Exception)
                    {
                    }
                    // Reset when ShowDialog throws, so the button is not left locked.
                    showVideoSettings = false;
                }
            }
        }

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // Case-insensitive mapping: "true" gives OK, "false" gives Cancel, and null or any
            // other text gives None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            // Hands the result to Prism's listener, which closes the dialog.
            RequestClose.Invoke(dialogResult);
        }

        /// <summary>
        /// Determines if the dialog can be closed
        /// </summary>
        /// <returns></returns>
        public virtual bool CanCloseDialog()
        {
            // Closing is never refused.
            return true;
        }

        /// <summary>
        /// Called when the dialog is closed
        /// </summary>
        public virtual void OnDialogClosed()
        {

        }

        /// <summary>
        /// Called when the dialog is opened
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                // If a lookup or the Info access throws, the exception is swallowed and any value
                // set before it stays. For example, CallId stays set if Info is null.
                CallId = parameters.GetValue<int>("CallId");
                Info = parameters.GetValue<CallDisplayInfo>("Info");
                // The pause state comes from the call info: sendingVideo false makes VideoPaused
                // true.
                VideoPaused = !Info.sendingVideo;
                 
            }
            catch (Exception)
            { }

        }
    }
}
