/*
 * Shows call notifications through an injected notification manager in the notification area named
 * "WindowArea". It also meets Prism's dialog contract, so it can be hosted as a dialog. Show posts
 * fixed text that expires after 30 seconds. ShowInWindow posts a NotificationControlViewModel that
 * carries the called party's text. Closing works as in the other dialogs: CloseDialog turns text
 * into a button result and raises RequestClose.
 */
using System;
using System.ComponentModel;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Serilog;
using WelvoRix.Services.Interfaces;
using WelvoRix.Core;
using Prism.Events;
using System.Data.Common;
using Microsoft.Extensions.Logging;
using Notifications.Wpf.Core;

namespace WelvoRix.Windows.ViewModels
{
    public class CallNotificationViewModel : BindableBase, IDialogAware
    {
        private readonly INotificationManager _Manager;
        public CallNotificationViewModel(INotificationManager manager)
        {
            _Manager = manager;
        }

        public void Show()
        {
            var content = new NotificationContent()
            {
                Title = "Custom notification.",
                Message = "Click on buttons!"
            };
            // The returned task is not awaited, so Show returns as soon as the request has been
            // handed to the manager.
            _Manager.ShowAsync(content, "WindowArea",
                expirationTime: TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// Reads only calledPartyString from info and, unlike Show, passes no expiration time.
        /// </summary>
        public void ShowInWindow (CallDisplayInfo info)
        {
            // Shown through its view, NotificationControl (the area's template for it).
            _Manager.ShowAsync(new NotificationControlViewModel(_Manager)
            { Title = "Incoming Call", Message = info.calledPartyString
            }, areaName: "WindowArea");
        }

        #region IDialog

        /// <summary>
        /// The title is always empty.
        /// </summary>
        public string Title => string.Empty;

        public event Action<IDialogResult> RequestClose;
        private IDialogService _dialogService;
        private ISettingsService _settingsService;
        private IRegistrationControl _regControl;
        private IEventAggregator _ea;
        private ILogger<CallNotificationViewModel> _log;
        private ICollectionView _profilesView;
        #endregion


        /// <summary>
        /// "true" gives OK, "false" gives Cancel, and any other text, including null, gives None.
        /// The comparison ignores case.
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

        /// <summary>
        /// This constructor leaves _Manager unset. Show and ShowInWindow need the instance to come
        /// from the constructor that takes a manager.
        /// </summary>
        public CallNotificationViewModel()
        {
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

        }
    }
}
