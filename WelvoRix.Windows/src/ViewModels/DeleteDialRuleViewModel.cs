using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using System;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Deletes dial rule from dial plan
    /// </summary>
    public class DeleteDialRuleViewModel : BindableBase, IDialogAware
    {
        #region Declarations

        /// <summary>
        /// Shared command holder. This dialog only executes its DeleteRuleCommand and never raises
        /// its own.
        /// </summary>
        private IDeleteRuleCommands _deleteRuleCommand;         // reference to delete rule commands
        private string _title;                                  // title displayed in dialog
        private DialRule _dialrule;                             // reference to dial rule to delete

        /// <summary>
        /// Dial plan rule object for binding
        /// </summary>
        public DialRule DialPlanRule
        {
            get => _dialrule;
            set => SetProperty(ref _dialrule, value);
        }

        #endregion

        /// <summary>
        /// Delete dial rule command - bound to GUI
        /// </summary>
        public DelegateCommand DeleteDialRuleCommand { get; private set; }

        /// <summary>
        /// Cancel dialog command 
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Setup delete dial rule dialog
        /// </summary>
        /// <param name="deleteRuleCommand"></param>
        /// <param name="stringResource"></param>
        public DeleteDialRuleViewModel(IDeleteRuleCommands deleteRuleCommand, IStringResource stringResource)
        {
            _deleteRuleCommand = deleteRuleCommand;
            DeleteDialRuleCommand = new DelegateCommand(DeleteRule);
            CancelCommand = new DelegateCommand(CancelDialog);
            // The title is looked up once from the "DeleteDialRule" string resource and does not
            // change while the dialog is open.
            Title = stringResource.GetString("DeleteDialRule");
        }


        #region Event handlers

        /// <summary>
        /// Closes delete dial rule dialog
        /// 
        /// Invoked after delete rule command is fired
        /// </summary>
        private void DeleteRule()
        {
            // The delete command runs before the close request is raised, so the rule is handed on
            // while the dialog is still open. If the command throws, the dialog stays open.
            _deleteRuleCommand.DeleteRuleCommand.Execute(DialPlanRule);
            CloseDialog("false");
        }

        /// <summary>
        /// Cancels dialog 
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

            // Matching is case-insensitive and null-safe. "True" gives OK, "FALSE" gives Cancel,
            // and null or any other text gives ButtonResult.None.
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
            // With no subscriber attached, the close request is dropped and the dialog stays open.
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// Can dialog close - always returns true
        /// </summary>
        /// <returns></returns>
        public virtual bool CanCloseDialog()
        {
            // Closing is never vetoed, so both the title bar close and the buttons always close
            // the dialog.
            return true;
        }

        /// <summary>
        /// Called by Prism when dialog is closed
        /// </summary>
        public virtual void OnDialogClosed()
        { }

        /// <summary>
        ///  Called by Prism when dialog is opened and loaded with parameters, if any
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // The rule comes from the "dialrule" dialog parameter. If the caller passes none,
            // GetValue returns the default, so DialPlanRule is null and the delete command
            // receives null.
            DialPlanRule = parameters.GetValue<DialRule>("dialrule");
        }

        #endregion
    }
}
