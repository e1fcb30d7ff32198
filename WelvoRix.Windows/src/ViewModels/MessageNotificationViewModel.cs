/*
 * Shows toast notifications through the Notifications.Wpf.Core manager: each
 * SendIncomingMessageToast summary becomes a toast in the area named "WindowArea", and each
 * IncomingCallCreated event goes straight to the injected call notification view model. Both
 * subscriptions are made in the constructor on the UI thread. As a Prism IDialogAware, it closes
 * by raising RequestClose with OK, Cancel or None.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Notifications.Wpf.Core;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Windows.ViewModels
{
    public class MessageNotificationViewModel : BindableBase, IDialogAware
   
    {

        private readonly INotificationManager nManager;
       
        private IDialogService _dialogService;
        private ISettingsService _settingsService;
        private IRegistrationControl _regControl;
        private ILogger<MessageNotificationViewModel> _log;
        private System.ComponentModel.ICollectionView _profilesView;

        private readonly CallNotificationViewModel _callNotification;

        /// <summary>
        /// Created with the MessageNotification view of the main window: an incoming message shows
        /// in its "WindowArea", and so does an incoming call, through the call notification kept here.
        /// </summary>
        public MessageNotificationViewModel(INotificationManager manager, IEventAggregator ea, CallNotificationViewModel callNotification)
        {
            nManager = manager;
            _callNotification = callNotification;
            ea.GetEvent<SendIncomingMessageToast>().Subscribe(ShowInWindow, ThreadOption.UIThread);
            ea.GetEvent<IncomingCallCreated>().Subscribe(_callNotification.ShowInWindow, ThreadOption.UIThread);
        }

        /// <summary>
        /// Posts a fixed toast to the manager's default area that expires after 30 seconds;
        /// ShowAsync is not awaited, so this returns before the toast appears.
        /// </summary>
        public void Show()
        {
            var content = new NotificationContent
            {
                Title = "Custom notification.",
                Message = "Click on buttons!",
            };

            nManager.ShowAsync(content, expirationTime: TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// The toast title is the summary's Name and the body its Text, which MessageUtility sets
        /// to the sender and the latest text before it publishes SendIncomingMessageToast.
        /// </summary>
        public void ShowInWindow(MessageSummary message)
        {
            nManager.ShowAsync(new NotificationContent
            {
                Title = message.Name,
                Message = message.Text
            }, areaName: "WindowArea");
        }

        public string Title { get; }
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Case-insensitive: "True" gives OK, "false" gives Cancel, and null or any other string
        /// gives None.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            var result = ButtonResult.None;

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
        /// Always returns true, so a close request is never refused.
        /// </summary>
        public virtual bool CanCloseDialog() => true;

        public virtual void OnDialogClosed()
        {

        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
           
        }
    }
}
