/*
 * Confirms and carries out the deletion of one contact in a dialog. The contact arrives under the
 * "contact" parameter in OnDialogOpened, which has to run before the delete command. DeleteContact
 * removes the contact through the contacts service, saves, and closes the dialog. Both delete and
 * cancel pass "false" to CloseDialog, so both close with a Cancel result.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Windows;

namespace WelvoRix.Windows.ViewModels
{
    public class DeleteContactViewModel : BindableBase, IDialogAware
    {
        private IContactsService _contactsService;
        public PersonModel Contact { get; set; }
        private string _title;
        public DelegateCommand DeleteContactCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public DeleteContactViewModel(IContactsService contactsService, IStringResource stringResource)
        {
            _contactsService = contactsService;
            DeleteContactCommand = new DelegateCommand(DeleteContact);
            CancelCommand = new DelegateCommand(CancelDialog);
            Title = stringResource.GetString("DeleteContactnq");
        }

        /// <summary>
        /// Saving comes right after removal, so the deletion is stored before the dialog closes.
        /// </summary>
        private void DeleteContact()
        {
            _contactsService.RemoveContact(Contact);
            _contactsService.SaveChanges();
            CloseDialog("false");
        }

        private void CancelDialog()
        {
            CloseDialog("false");
        }

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                SetProperty(ref _title, value);
            }
        }

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The comparison ignores case. "true" gives OK, "false" gives Cancel, and null or any
        /// other text gives None.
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
            // The key must match the one the opener uses; ContactsScreenViewModel passes the
            // person under "contact".
            Contact = parameters.GetValue<PersonModel>("contact");
        }
    }
}
