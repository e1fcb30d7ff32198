using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// Delete group dialog 
    /// </summary>
    public class DeleteGroupViewModel : BindableBase, IDialogAware
    {
        #region Declarations

        private IContactsService _contactsService;              // reference to contacts service
        private string _title;                                  // title displayed on dialog

        /// <summary>
        /// Reference to group to delete
        /// </summary>
        public Group CurrentGroup { get; set; }

        #endregion

        /// <summary>
        /// Command to delete group and close dialog
        /// </summary>
        public DelegateCommand DeleteGroupCommand { get; private set; }

        /// <summary>
        /// Command to cancel dialog
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Constructor for delete group dialog
        /// </summary>
        /// <param name="contactsService"></param>
        /// <param name="stringResource"></param>
        public DeleteGroupViewModel(IContactsService contactsService, IStringResource stringResource)
        {
            _contactsService = contactsService;
            DeleteGroupCommand = new DelegateCommand(DeleteGroup);
            CancelCommand = new DelegateCommand(CancelDialog);
            // Title is read once from the "DeleteGroup" string resource at construction.
            Title = stringResource.GetString("DeleteGroup");
        }

        #region Button commands

        /// <summary>
        /// Handles delete group button press
        /// 
        /// Saves changes to store, and closes dialog
        /// </summary>
        private void DeleteGroup()
        {
            // The group is removed first and then SaveChanges persists it. Reversing the order
            // would save the store before the removal. OK is returned only after both calls return
            // without throwing.
            _contactsService.RemoveGroup(CurrentGroup);
            _contactsService.SaveChanges();
            CloseDialog("true");
        }

        /// <summary>
        /// Close dialog triggered by cancel button
        /// </summary>
        private void CancelDialog()
        {
            CloseDialog("false");
        }

        #endregion

        #region IDialogAware requirements

        /// <summary>
        /// Title bar text
        /// </summary>
        public string Title
        {
            get { return _title; }
            set => SetProperty(ref _title, value);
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

            // Case-insensitive and null-safe. "true" gives OK, "false" gives Cancel, and anything
            // else gives ButtonResult.None.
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
            // If nothing has subscribed to RequestClose, the request is dropped and the dialog
            // stays open.
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// Can dialog close - always returns true
        /// </summary>
        /// <returns></returns>
        public virtual bool CanCloseDialog()
        {
            // Closing is never vetoed, so a cancel from the title bar closes the dialog just like
            // the buttons.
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
            // The group comes from the "group" dialog parameter. If the parameter is absent,
            // CurrentGroup is null and RemoveGroup receives null.
            CurrentGroup = parameters.GetValue<Group>("group");
        }

        #endregion
    }
}
