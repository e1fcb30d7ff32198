/*
 * Dialog view model for a video window tied to a single call. The dialog host passes the call id
 * to OnDialogOpened, which also sets the title from the call's remote user; until then CallId is
 * -1. Render handles for that call are forwarded to the background service as StartVideoRender
 * events. A VideoEndCallNotification that names the call closes the dialog with an OK result.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;
using System;
using System.Linq;

namespace WelvoRix.Windows.ViewModels
{
    public class VideoWindowViewModel : BindableBase, IDialogAware
    {
        IBackgroundService _bs;
        IEventAggregator _ea;
        ICallControl _cc;

        private int _callId;
        public int CallId
        {
            get => _callId;
            set => _callId = value;
        }
        
        private Config _config;
        public Config Config
        {
            get => _config;
            set => SetProperty(ref _config, value);
        }

        private string _title = "Video";
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }


        public VideoWindowViewModel(IBackgroundService bs, ISettingsService settingsService, ICallControl cc, IEventAggregator ea)
        {
            _bs = bs;
            _ea = ea;
            _cc = cc;
            CallId = -1;
            // This subscription has no thread option, so StartVideoRender runs on the publisher's
            // thread; it only sends a call event.
            ea.GetEvent<RenderHandleNotification>().Subscribe(StartVideoRender);
            ea.GetEvent<VideoEndCallNotification>().Subscribe(CloseVideo, ThreadOption.UIThread);
            Config = settingsService.Config.FirstOrDefault();
   
        }
        public void StartVideoRender(VideoRenderInfo info)
        {
            if (CallId == info.CallId)
            {
                var startvideo = new StartVideoRender(info.CallId, info);
                _bs.SendCallEvent(startvideo);
            }

        }
        /// <summary>
        /// info.callId holds call ids, and the window closes when the list contains this window's
        /// CallId.
        /// </summary>
        public void CloseVideo(CallDisplayInfo info)
        {
            if (info.callId.Contains(CallId))
            {
                CloseDialog("true");
            }
        }

        public event Action<IDialogResult> RequestClose;

        private void CancelEditDialog()
        {
            CloseDialog("false");
        }

        private void SaveEdits()
        {
        }

        private void DeleteContact()
        {
        }
        /// <summary>
        /// Maps "true" to OK and "false" to Cancel, ignoring case; any other value or null gives
        /// None. The result reaches the dialog service through RequestClose.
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

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        /// <summary>
        /// Reads the call id from the "callId" parameter. If the call is in the display list, its
        /// remote user becomes the title; otherwise Title stays "Video". Exceptions are ignored.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                CallId = parameters.GetValue<int>("callId");
                if (_cc.CallDisplayList.FindItem(CallId) != null)
                {
                    Title = _cc.CallDisplayList.FindItem(CallId).remoteUser;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
