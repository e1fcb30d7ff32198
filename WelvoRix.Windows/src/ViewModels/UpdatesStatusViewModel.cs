/*
 * Shows a dialog with the status of an update check. The title comes from the "UpdateCheck" string
 * resource and the message from the "text" dialog parameter on opening. Closing raises
 * RequestClose, with "true" mapped to OK and "false" to Cancel.
 */
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Text;

namespace WelvoRix.Windows.ViewModels
{
    class UpdatesStatusViewModel : BindableBase, IDialogAware
    {
        string _title;

        public UpdatesStatusViewModel(IStringResource stringResource)
        {
            Title = stringResource.GetString("UpdateCheck");
        }

        public event Action<IDialogResult> RequestClose;

        public string ErrorMessageText
        {
            get { return _errormessagetext; }
            set {SetProperty(ref _errormessagetext, value); }
        }
        /// <summary>
        /// Starts empty, so the bound text shows nothing until the dialog is opened.
        /// </summary>
        private string _errormessagetext = "";

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// "true" and "false" are matched case-insensitively; any other value, null included,
        /// closes with None.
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

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            ErrorMessageText = parameters.GetValue<string>("text");
        }

    }
}
