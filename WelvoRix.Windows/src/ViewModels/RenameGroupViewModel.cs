/*
 * Drives a dialog that renames a contact group. OnDialogOpened takes the group from the "group"
 * dialog parameter, and the view edits its Name. SaveGroupCommand stores the group through the
 * contacts service and closes with OK, while CancelCommand closes with Cancel. Both close through
 * CloseDialog, which turns "true" or "false" into a ButtonResult and raises RequestClose for the
 * dialog host.
 */
#nullable enable
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Extensions.Logging;
using Notifications.Wpf.Core;
using Prism.Events;


namespace WelvoRix.Windows.ViewModels
{
    class RenameGroupViewModel : BindableBase, IDialogAware
    {
        private IContactsService _contactsService;
     
     
        public DelegateCommand SaveGroupCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        private Group _currentgroup;

        public Group CurrentGroup
        {
            get { return _currentgroup; }
            set { SetProperty(ref _currentgroup, value); }
        }

        public event Action<IDialogResult> RequestClose;
     
        public RenameGroupViewModel(IContactsService contactsService, IStringResource stringResource)
        {
         
            _contactsService = contactsService;
    
            SaveGroupCommand = new DelegateCommand(SaveGroup);
            CancelCommand = new DelegateCommand(CancelRuleDialog);
            Title = stringResource.GetString("RenameGroup");
        }

        private void CancelRuleDialog()
        {
           CloseDialog("false");
        }

        private void SaveGroup()
        {
            // An empty or null name does nothing, and the dialog stays open.
            if (CurrentGroup.Name != "" && CurrentGroup.Name != null)
            {
                IEnumerable<Group> foundgroup = null;
                // The service is searched only when it holds groups; with an empty list foundgroup
                // stays null and nothing is saved.
                if (_contactsService.Groups.Count != 0)
                {
                    foundgroup = from x in _contactsService.Groups
                                 where x.Name == CurrentGroup.Name
                                 select x;
                }
                // Saves only when exactly one group in the service has the entered name; zero or
                // several matches leave the dialog open without saving. The LINQ query is
                // deferred, so Count() runs it here against the current list.
                if (foundgroup != null && foundgroup.Count() == 1)
                {
                    _contactsService.UpdateGroup(CurrentGroup);
                    // UpdateGroup comes before SaveChanges so that the changed group is part of
                    // what gets written.
                    _contactsService.SaveChanges();
                    CloseDialog("true");
                }
            }
        }

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // The comparison ignores case, so "TRUE" gives OK; any other string, or null, closes
            // with ButtonResult.None.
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
            // The Group instance passed in is edited in place through bindings and is the same
            // object later handed to UpdateGroup.
            CurrentGroup = parameters.GetValue<Group>("group");
            
        }
    }
}
