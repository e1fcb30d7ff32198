/*
 * Backs a Prism dialog for one call's video window. OnDialogOpened takes the call id and owner
 * window from the dialog parameters. An end-call event, delivered on the UI thread, closes the
 * dialog through CloseDialog, RaiseRequestClose and the RequestClose listener. Until parameters
 * arrive, CallId stays 0.
 */
using System;
using System.Linq;
using welvorix.core;
using Avalonia.Controls;
using Prism.Mvvm;
using Prism.Dialogs;
using Prism.Events;

namespace welvorix.avalonia
{
    public class LocalVideoViewModel : BindableBase, IDialogAware
    {
        IEventAggregator _ea;
        Avalonia.Controls.Window? _parentwin;
        public Avalonia.Controls.Window? ParentWindow
        {
            get { return _parentwin; }
            set { SetProperty(ref _parentwin, value); }
        }

        private string _title = string.Empty;
        public LocalVideoViewModel(IStringResource stringResource, IEventAggregator ea)
        {
            _ea = ea;

            // A null lookup result falls back to the literal "Video".
            Title = stringResource.GetString("Video") ?? "Video";

            // ThreadOption.UIThread runs CloseVideoWindow on the UI thread, so closing the window
            // happens there whatever thread published the event.
            _ea.GetEvent<VideoEndCallNotification>().Subscribe(CloseVideoWindow, ThreadOption.UIThread);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public int CallId { get; set; }

        private void CloseVideoWindow(CallDisplayInfo info)
        {
            // Every entry of callId is checked, so this dialog closes when its call is listed
            // anywhere; an empty list and notifications for other calls leave it open.
            if (info.callId.Contains(CallId))
            {
                CloseDialog("true");
            }
        }

        public DialogCloseListener RequestClose { get; } = new();

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;
            // The comparison ignores case, so "True" also gives OK. A null parameter passes
            // through the null-conditional without throwing, and it ends as None like any other
            // unmatched text.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog() => true;

        public virtual void OnDialogClosed()
        {

        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                // If reading CallId throws, the ParentWindow read is skipped. The exception is
                // then ignored, and both properties keep their earlier values.
                CallId = parameters.GetValue<int>("CallId");
                ParentWindow = parameters.GetValue<Avalonia.Controls.Window>("Window");
            }
            catch (System.Exception)
            {
            }
        }
    }
}
