/*
 * Backs a Prism dialog that shows an error text. The title is read once from the error-message
 * resources under "ProvisioningError". The message arrives in the "text" dialog parameter when the
 * dialog opens.
 */
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using System;

namespace WelvoRix.Windows.ViewModels
{
    internal class ErrorMessageViewModel : BindableBase, IDialogAware
    {
        private string _title;
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Starts empty, so the view shows no text until OnDialogOpened sets it.
        /// </summary>
        private string _errormessagetext = "";
        public string ErrorMessageText
        {
            get { return _errormessagetext; }
            set { SetProperty(ref _errormessagetext, value); }
        }

        public ErrorMessageViewModel( IErrorMessageResource stringResource)
        {
            this.Title = stringResource.GetString("ProvisioningError");
        }
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Maps "true" or "false", ignoring case, to OK or Cancel. Anything else, null included,
        /// leaves ButtonResult.None. The result goes out through RequestClose.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = new();

            if (parameter?.ToLower() == "true")
            {
                result = ButtonResult.OK;
            }
            else if (parameter?.ToLower() == "false")
            {
                result = ButtonResult.Cancel;
            }

            this.RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            this.RequestClose?.Invoke(dialogResult);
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
