using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using System;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Delete SIP Account dialog, 
    /// </summary>
    public class DeleteSIPAccountViewModel : BindableBase, IDialogAware
    {
        #region Declarations

        private IDeleteProfileCommands _deleteProfileCommand;   // reference to delete profile commands
        private string _title;                                  // title displayed in dialog
        private Profile _profile;                               // reference to SIP account profile 

        /// <summary>
        /// Sip profile to delete
        /// </summary>
        public Profile SIPProfile
        {
            get => _profile;
            set => SetProperty(ref _profile, value);
        }

        #endregion

        /// <summary>
        /// Delete selected SIP account command - bound to GUI
        /// </summary>
        public DelegateCommand DeleteProfileCommand { get; private set; }

        /// <summary>
        /// Cancel dialog command 
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Constructor, setup sip account dialog
        /// </summary>
        /// <param name="deleteProfileCommand"></param>
        /// <param name="stringResource"></param>
        public DeleteSIPAccountViewModel(IDeleteProfileCommands deleteProfileCommand, IStringResource stringResource)
        {
            _deleteProfileCommand = deleteProfileCommand;
            DeleteProfileCommand = new DelegateCommand(DeleteProfile);
            CancelCommand = new DelegateCommand(CancelDialog);
            // Title is read once from the "DeleteSIPAccount" string resource at construction.
            Title = stringResource.GetString("DeleteSIPAccount");
        }

        #region Event handlers

        /// <summary>
        /// Closes delete SIP Profile dialog
        /// 
        /// Invoked after delete profile command is fired
        /// </summary>
        private void DeleteProfile()
        {
            // The profile delete runs before the close request. An exception here leaves the
            // dialog open.
            _deleteProfileCommand.DeleteProfileCommand.Execute(SIPProfile);
            CloseDialog("false");
        }

        /// <summary>
        /// Closes delete SIP account dialog
        /// 
        /// Fired when cancel command is pressed
        /// </summary>
        private void CancelDialog()
        {
            CloseDialog("false");
        }

        #endregion

        #region IDialogAware requirements

        /// <summary>
        /// Dialog title bar text
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Event for IDialogAware - raised when what to close dialog
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Closes dialog by raising Close event
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // Case-insensitive and null-safe mapping. "true" gives OK, "false" gives Cancel, and
            // any other value, including null, gives ButtonResult.None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        /// <summary>
        /// Raises Close event to close dialog
        /// </summary>
        /// <param name="dialogResult"></param>
        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            // The close request is only delivered if something has subscribed to RequestClose.
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// Can dialog close - always returns true
        /// </summary>
        /// <returns></returns>
        public virtual bool CanCloseDialog()
        {
            // Closing is never vetoed.
            return true;
        }

        /// <summary>
        /// Called by Prism when the dialog closes
        /// </summary>
        public virtual void OnDialogClosed()
        { }

        /// <summary>
        ///  Called by Prism when the dialog is opened and loaded with parameters, if any
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // The profile comes from the "profile" dialog parameter. If it is absent, SIPProfile
            // is null and the delete command is executed with null.
            SIPProfile = parameters.GetValue<Profile>("profile");
        }

        #endregion
    }
}
