/*
 * Backs a dialog that lets the user pick which account a new buddy belongs to. BuddyAccountItem
 * describes one row: a profile id, a display name and an account type. The rows arrive in the
 * "Accounts" dialog parameter. Choosing a row closes the dialog with a ButtonResult that encodes
 * only the account type, not the profile id.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;

namespace welvorix.avalonia
{
    public class BuddyAccountItem
    {
        public int ProfileId { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        public string AccountType { get; set; } = string.Empty;
    }

    public class BuddyTypePickerDialogViewModel : BindableBase, IDialogAware
    {
        private ObservableCollection<BuddyAccountItem> _accounts = new();

        public ObservableCollection<BuddyAccountItem> Accounts
        {
            get => _accounts;
            set => SetProperty(ref _accounts, value);
        }

        public DelegateCommand<BuddyAccountItem> SelectAccountCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

        public BuddyTypePickerDialogViewModel()
        {
            SelectAccountCommand = new DelegateCommand<BuddyAccountItem>(SelectAccount);
            CancelCommand = new DelegateCommand(() =>
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel)));
        }

        private void SelectAccount(BuddyAccountItem? account)
        {
            if (account == null)
                return;

            // ButtonResult.Yes = XMPP, ButtonResult.OK = SIP
            var result = account.AccountType == "XMPP" ? ButtonResult.Yes : ButtonResult.OK;
            RequestClose.Invoke(new DialogResult(result));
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
            // Without the parameter, the previous or empty list is kept.
            if (parameters.ContainsKey("Accounts"))
            {
                Accounts = parameters.GetValue<ObservableCollection<BuddyAccountItem>>("Accounts");
            }
        }
    }
}
