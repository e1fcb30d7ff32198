/*
 * Backs a dialog that creates a contact group. The group object arrives through the "group" dialog
 * parameter when the dialog opens, and saving stores it in the contacts service only when its name
 * is non-empty and not already taken. Both saving and cancelling close the dialog through
 * RequestClose.
 */
using System;
using Prism.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using System.Linq;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Windows.ViewModels
{
    internal class NewGroupViewModel : BindableBase, IDialogAware
    {
        private IContactsService _contactsService;
        private string _title;
        private Group _newgroup;

        public DelegateCommand SaveGroupCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public Group NewGroup 
        { 
            get => _newgroup; 
            set => SetProperty(ref _newgroup, value);
        }

        public event Action<IDialogResult> RequestClose;

        public NewGroupViewModel(IContactsService contactsService, IStringResource stringResource)
        {
            _contactsService = contactsService;
            Title = stringResource.GetString("NewGroup");
            SaveGroupCommand = new DelegateCommand(SaveGroup);
            CancelCommand = new DelegateCommand(CancelRuleDialog);
        }

        private void CancelRuleDialog()
        {
            // Cancel uses the same "false" path that SaveGroup uses after a successful save.
            CloseDialog("false");
        }

        public void SaveGroup()
        {
            // An empty or null name leaves the dialog open without saving.
            if (NewGroup.Name != "" && NewGroup.Name != null)
            {
                Group exists = null;
                // Names are compared with ==, so the check is case-sensitive: "Family" blocks a
                // second "Family" but not "family". A duplicate name also leaves the dialog open
                // without saving.
                if (_contactsService.Groups.Count != 0)
                    exists = _contactsService.Groups.FirstOrDefault(x => x.Name == NewGroup.Name);
                if (exists == null)
                {
                    // UpdateGroup stages the group and SaveChanges persists it; the dialog closes
                    // only after both calls.
                    _contactsService.UpdateGroup(NewGroup);
                    _contactsService.SaveChanges();
                    CloseDialog("false");
                }
            }
        }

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

        public virtual bool CanCloseDialog() => true;

        public virtual void OnDialogClosed()
        {
            
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // When the "group" parameter is missing, GetValue gives null, and SaveGroup would then
            // dereference that null.
            NewGroup = parameters.GetValue<Group>("group");
        }
    }
}
