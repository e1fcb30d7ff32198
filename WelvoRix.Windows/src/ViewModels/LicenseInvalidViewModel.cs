/*
 * View model for a dialog that reports a license error. The title comes from the "LicenseError"
 * resource string, and the message text is taken from the "text" dialog parameter when the dialog
 * opens. Closing goes through RequestClose, with "true" or "false" mapped to OK or Abort.
 */
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using System;

namespace WelvoRix.Windows.ViewModels
{
    class LicenseInvalidViewModel : BindableBase, IDialogAware
    {
        private string _title;
        private string _errormessagetext = "";

        public event Action<IDialogResult> RequestClose;
  
        public string ErrorMessageText
        {
            get => _errormessagetext;
            set => SetProperty(ref _errormessagetext, value);
        }

        public LicenseInvalidViewModel(IErrorMessageResource stringResource)
        {
            Title = stringResource.GetString("LicenseError");
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// The comparison ignores case through ToLower. A null parameter or any other string leaves
        /// the result as ButtonResult.None.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Abort;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            // With no subscriber attached, the null-conditional invoke makes this a no-op.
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
            // This replaces the empty default in the field with the caller's "text" parameter.
            ErrorMessageText = parameters.GetValue<string>("text");
        }
    }
}
