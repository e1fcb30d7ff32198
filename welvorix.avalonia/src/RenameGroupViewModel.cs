/*
 * Backs a dialog for renaming a contact group, editing one Group object that the view binds to. On
 * desktop it opens as a Prism dialog and receives the group through the "group" dialog parameter.
 * Elsewhere the group arrives through RenameGroupEvent, and closing publishes false on that same
 * event. Saving checks the name is non-empty and not used by another group, updates it in the
 * contacts service, publishes RefreshGroupsEvent and then closes.
 */
using welvorix.core;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace welvorix.avalonia
{
    public class RenameGroupViewModel : BindableBase, IDialogAware
    {
        IContactsService _contactsService;
        IEventAggregator _ea;
        private bool _isMobile;
        private string _title = string.Empty;
        /// <summary>
        /// The group being edited; the view binds its Name, and this same instance is passed to
        /// UpdateGroup.
        /// </summary>
        private Group _renamedgroup;

        //Binding Events
        public DelegateCommand SaveGroupCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        //Binding Variables
        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public bool IsMobile { get => _isMobile; set => SetProperty(ref _isMobile, value); }
        public Group RenamedGroup { get => _renamedgroup; set => SetProperty(ref _renamedgroup, value); }

        //Dialog close helper
        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

        public RenameGroupViewModel(IContactsService contactsService, IEventAggregator ea, IStringResource stringResource)
        {
            _contactsService = contactsService;
            _ea = ea;
            // Starts with an empty Group so bindings and SaveGroup have an object before a real
            // group is supplied.
            RenamedGroup = new();

            //Set Dialog Title
            Title = stringResource.GetString("RenameGroup") ?? "Rename Group";

            //Register Commands
            SaveGroupCommand = new DelegateCommand(SaveGroup);
            CancelCommand= new DelegateCommand(CancelDialog);

            //Subscribe to dialog open event (for groups on mobile)
            _ea.GetEvent<RenameGroupEvent>().Subscribe(SetRenamedGroup, ThreadOption.UIThread);
            //Determin if running on Mobile or Desktop OS
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                IsMobile = false;
            }
            else
            {
                IsMobile = true;
            }
        }
        public void SaveGroup() //Event handler to Save Group Event
        {
            if (RenamedGroup.Name != "" && RenamedGroup.Name != null)
            {
                IEnumerable<Group>? dup = null;
                if (_contactsService.Groups.Count != 0)
                {
                    // The query is deferred and only runs in Any() below; excluding the edited
                    // instance itself means an unchanged name is not a duplicate, and matching is
                    // case-sensitive.
                    dup = (from x in _contactsService.Groups where x.Name == RenamedGroup.Name && !ReferenceEquals(x, RenamedGroup) select x);
                }

                if (dup != null && !dup.Any())
                {
                    _contactsService.UpdateGroup(RenamedGroup);
                    _ea.GetEvent<RefreshGroupsEvent>().Publish();
                    // After a successful save, the dialog closes through the cancel path.
                    CancelDialog();
                }
            }
        }
        private void CancelDialog() //Common route for close from dialog
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                CloseDialog("false");
            }
            else //Publish Event for Mobile handling of Rename Group
            {
                _ea.GetEvent<RenameGroupEvent>().Publish(false);
            }
        }

        #region IDialogAware implementation
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // Matching is case-insensitive, so "TRUE" gives OK; null or any other text gives None.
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
        public virtual bool CanCloseDialog() //Default
        {
            return true;
        }
        public virtual void OnDialogClosed() //Default
        {
        }
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            // Replaces the placeholder group with the instance passed under the "group" key.
            RenamedGroup = parameters.GetValue<Group>("group");
        }
        //Utility function to pass data from ContactsView on mobile
        private void SetRenamedGroup(object obj)
        {
            if (obj is Group)
            {
                RenamedGroup = (Group)obj;
            }
        }
        #endregion
    }
}
