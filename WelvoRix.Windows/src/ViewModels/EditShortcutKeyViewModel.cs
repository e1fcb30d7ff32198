/*
 * Backs a Prism dialog for editing one ShortcutKey, which the opener passes under the
 * "ShortcutKey" key when the dialog opens. Saving builds the key combination on that object,
 * pushes the first stored user preferences back through the settings service and publishes
 * SaveSettingsEvent, then closes. Closing goes through CloseDialog, which maps a text flag to a
 * ButtonResult and raises RequestClose for the dialog service.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
#pragma warning disable CS4014

namespace WelvoRix.Windows.ViewModels
{
    internal class EditShortcutKeyViewModel : BindableBase, IDialogAware
    {
        private string _title;
        private ISettingsService _settingsService;
        private IEventAggregator _ea;
        public DelegateCommand SaveKeyCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private ShortcutKey _shortcutKey;

        public ShortcutKey ShortcutKey
        {
            get { return _shortcutKey; }
            set { SetProperty(ref _shortcutKey, value); }
        }

        public EditShortcutKeyViewModel(ISettingsService settingsService, IEventAggregator ea, IStringResource stringResource)
        {
            _settingsService = settingsService;
            _ea = ea;
            this.Title = stringResource.GetString("ShortcutKey");
            SaveKeyCommand = new DelegateCommand(SaveCombination);
            CancelCommand = new DelegateCommand(CancelDialog);


        }

        private void CancelDialog()
        {
            this.CloseDialog("false");
        }

        /// <summary>
        /// CreateCombination runs first, so the combination exists before the preferences are
        /// updated and the save event is published. FirstOrDefault passes null when UserPreferences
        /// is empty. The close sends "false", so the caller gets ButtonResult.Cancel even after a
        /// save.
        /// </summary>
        public void SaveCombination()
        {
            ShortcutKey.CreateCombination();
            _settingsService.UpdatePreferences(_settingsService.UserPreferences.FirstOrDefault());
            _ea.GetEvent<SaveSettingsEvent>().Publish();
            this.CloseDialog("false");

        }

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// The opener must pass the key under the exact name "ShortcutKey".
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            ShortcutKey = parameters.GetValue<ShortcutKey>("ShortcutKey");
        }

        /// <summary>
        /// Compares the flag ignoring case: "true" gives OK and "false" gives Cancel. Null or any
        /// other text leaves the default ButtonResult.None. The result then goes out through
        /// RequestClose.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = new();

            if (parameter?.ToLower() == "true")
            {
                result = ButtonResult.OK;
            }
            else if (parameter?.ToLower() == "false")
            {
                result = ButtonResult.Cancel;
            }

            this.RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            this.RequestClose?.Invoke(dialogResult);
        }

        private void CancelRuleDialog()
        {
            this.CloseDialog("false");
        }

       
    }
}
