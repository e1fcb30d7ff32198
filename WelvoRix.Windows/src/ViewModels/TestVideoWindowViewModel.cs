/*
 * Hosts a dialog for a test video render. Opening reads an int "callId" parameter into _testCallId
 * and shows it as the title, while render-handle notifications are passed to the call control with
 * a fixed call id. The dialog closes by raising RequestClose, with "true" mapped to OK and "false"
 * to Cancel; CloseVideo requests OK only when the stored id is 7.
 */
using System;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using static WelvoRix.Core.Events;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System.Linq;

namespace WelvoRix.Windows.ViewModels
{
    public class TestVideoWindowViewModel : BindableBase, IDialogAware
    {
       
        private IBackgroundService _bs;
        private IEventAggregator _ea;

        private ICallControl _cc;

        private int _testCallId;

        private Config _config;

        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }
        }


        public TestVideoWindowViewModel(IBackgroundService bs, ISettingsService settingsService, ICallControl cc, IEventAggregator ea)
        {
            _bs = bs;
            _ea = ea;
            _cc = cc;
            // Subscribed without a thread option, so StartVideoRender runs on whatever thread
            // publishes the notification.
            _ea.GetEvent<TestRenderHandleNotification>().Subscribe(StartVideoRender);
           
            Config = settingsService.Config.FirstOrDefault();
        }


        private string _title = "Video";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// The call id passed here is fixed and does not depend on the _testCallId received from
        /// the dialog parameters.
        /// </summary>
        public void StartVideoRender(TestVideoRenderInfo info)
        {
            //Test videocall id is always 343434343
            _cc.StartTestVideoRender(343434343, info);
        }

        public void CloseVideo()
        {
            if(_testCallId == 7)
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
        /// Matching is case-insensitive: "true" gives OK, "false" gives Cancel, and anything else,
        /// null included, gives None.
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
            // With no subscriber nothing happens; Prism's dialog service subscribes to this event
            // to close the window.
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
            
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // The received id becomes the window title, e.g. a callId of 12 shows "12".
            _testCallId = parameters.GetValue<int>("callId");

            Title = _testCallId.ToString();
        }
    }
}
