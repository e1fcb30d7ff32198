/*
 * Backs the about dialog that Prism's dialog service hosts. The constructor reads the title from
 * the string resources and takes the first configuration held by the settings service. The dialog
 * closes only when RequestClose is raised. The cancel command does this by calling CloseDialog,
 * which turns its text argument into a Cancel result.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// View model for the about dialog; it only exposes a title, the first stored configuration
    /// and a cancel command that closes the dialog.
    /// </summary>
    public class AboutScreenViewModel : BindableBase, IDialogAware
    {
        private Config _config;
        private string _title;

        public DelegateCommand CancelCommand { get; private set; }

        public AboutScreenViewModel(ISettingsService settingsService, IStringResource stringResource)
        {
            Title = stringResource.GetString("About");
            CancelCommand = new DelegateCommand(CancelDialog);
            // FirstOrDefault leaves Config null when the settings service holds no configuration,
            // so anything bound to it must cope with null.
            Config = settingsService.Config.FirstOrDefault();
        }


        public Config Config
        {
            get
            {
                return _config;
            }

            set
            {
                SetProperty(ref _config, value);
            }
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

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        /// <summary>
        /// The text is compared without regard to case. "true" gives OK, "false" gives Cancel, and
        /// null or any other text gives None. For example, "False" yields Cancel.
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
            // The null-conditional call does nothing when no handler, such as the dialog service,
            // has subscribed yet.
            RequestClose?.Invoke(dialogResult);
        }

        private void CancelRuleDialog()
        {
            CloseDialog("false");
        }

        private void CancelDialog()
        {
            // Passing "false" makes the dialog close with a Cancel result.
            CloseDialog("false");
        }
    }
}
