/*
 * Backs the new-group dialog: the group being edited comes from the "group" dialog parameter or
 * from a NewGroupEvent carrying a Group, and saving stores it through the contacts service and
 * publishes RefreshGroupsEvent. Closing depends on the platform: on Windows, macOS and Linux it
 * goes through Prism's RequestClose, and on any other OS it publishes NewGroupEvent with false.
 */
using Microsoft.Extensions.Logging;

using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;

using welvorix.avalonia;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    class NewGroupViewModel : BindableBase, IDialogAware
    {
        private IContactsService _contactsService;
        private IEventAggregator _ea;
        string _title = string.Empty;
        Group _newgroup = new Group();
        bool _isMobile;

        public DelegateCommand SaveGroupCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();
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

        public bool IsMobile
        {
            get => _isMobile;
            set => SetProperty(ref _isMobile, value);
        }

        public NewGroupViewModel(IContactsService contactsService, IEventAggregator ea, 
            IStringResource stringResource)
        {
            _contactsService = contactsService;
            _ea = ea;

            this.NewGroup = new Group();
            Title = stringResource.GetString("NewGroup") ?? "New Group";
            this.SaveGroupCommand = new DelegateCommand(this.SaveGroup);

            // The same event is published with false on close; SetNewGroup ignores payloads that
            // are not a Group, so that signal does not replace NewGroup.
            _ea.GetEvent<NewGroupEvent>().Subscribe(SetNewGroup, ThreadOption.UIThread);

            CancelCommand = new DelegateCommand(this.CancelDialog);

            // Any OS other than these three counts as mobile.
            if (OperatingSystem.IsWindows() ||
                OperatingSystem.IsMacOS() ||
                OperatingSystem.IsLinux())
            {
                IsMobile = false;
            }
            else IsMobile = true;
        }

        private void CancelDialog()
        {
            if (OperatingSystem.IsWindows() ||
                OperatingSystem.IsMacOS() ||
                OperatingSystem.IsLinux())
            {
                CloseDialog("false");
            }
            else _ea.GetEvent<NewGroupEvent>().Publish(false);
        }

        /// <summary>
        /// Null or empty names save nothing. The name comparison is exact and case-sensitive, so
        /// "Work" and "work" count as different. A name that already exists saves nothing and
        /// leaves the dialog open.
        /// </summary>
        public void SaveGroup()
        {
            if (NewGroup.Name != "" && NewGroup.Name != null)
            {
                Group? g = null;
                // An empty group list skips the search, leaving g null, so the group is saved.
                if (_contactsService.Groups.Count != 0)
                {
                    g = _contactsService.Groups.FirstOrDefault(x => x.Name == NewGroup.Name);
                }
                if (g == null)
                {
                    _contactsService.UpdateGroup(NewGroup);
                    _ea.GetEvent<RefreshGroupsEvent>().Publish();
                    // After a successful save the dialog closes the same way as Cancel, so on
                    // desktop the result is ButtonResult.Cancel.
                    CancelDialog();
                }
            }
        }

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // Matching ignores case, so "TRUE" gives OK and "False" gives Cancel; null or any
            // other text gives None.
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

        public virtual bool CanCloseDialog()
        {
            // No check is made here; the dialog can always be closed.
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            NewGroup = parameters.GetValue<Group>("group");
        }

        /// <summary>
        /// Accepts only Group payloads and ignores everything else, including the false published
        /// on mobile cancel.
        /// </summary>
        private void SetNewGroup(object obj)
        {
            if (obj is Group)
            {
                NewGroup = (Group)obj;
            }
        }
    }
}
