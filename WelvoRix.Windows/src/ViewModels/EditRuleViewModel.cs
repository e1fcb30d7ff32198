/*
 * Backs a Prism dialog that shows one dial-plan rule and offers save, cancel and help commands;
 * the rule is received under the "dialrule" key when the dialog opens. Saving hands the rule to
 * the shared save-all-rules command and then closes. Both save and cancel close through
 * CloseDialog, which turns a text flag into a ButtonResult and raises RequestClose, so the dialog
 * service can close the window and run the caller's callback.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace WelvoRix.Windows.ViewModels
{
    class EditRuleViewModel : BindableBase, IDialogAware
    {
        private ISettingsService _settingsService;
        private ISaveAllRulesCommands _saveAllRulesCommands;

        public DelegateCommand SaveRuleCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand OpenHelpCommand { get; private set; }
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private DialRule _dialplanrule;

        public DialRule DialPlanRule
        {
            get { return _dialplanrule; }
            set { SetProperty(ref _dialplanrule, value); }
        }

        /// <summary>
        /// The title always comes from the "CreateRule" string resource, whichever rule is later
        /// opened in the dialog.
        /// </summary>
        public EditRuleViewModel(ISettingsService settingsService, ISaveAllRulesCommands saveAllRulesCommands, IStringResource stringResource)
        {
            _settingsService = settingsService;
            _saveAllRulesCommands = saveAllRulesCommands; 
            SaveRuleCommand = new DelegateCommand(SaveRule);
            CancelCommand = new DelegateCommand(CancelRuleDialog);
            OpenHelpCommand = new DelegateCommand(OpenHelp);

            this.Title = stringResource.GetString("CreateRule");

        }

        private void CancelRuleDialog()
        {
            this.CloseDialog("false");
        }

        /// <summary>
        /// The rule goes to the shared command while the dialog is still open, and only then does
        /// it close. The close passes "false", which CloseDialog maps to ButtonResult.Cancel, the
        /// same result that cancelling gives.
        /// </summary>
        private void SaveRule()
        {
            _saveAllRulesCommands.SaveRulesCommand.Execute(DialPlanRule);
            this.CloseDialog("false");
        }

        /// <summary>
        /// Compares the flag ignoring case: "true" gives OK, "false" gives Cancel, and null or any
        /// other text leaves the default ButtonResult, None.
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

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// If nothing has subscribed, the null-conditional call does nothing.
        /// </summary>
        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            this.RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {

        }
        /// <summary>
        /// Whoever opens the dialog must add the rule under the exact key "dialrule".
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            DialPlanRule = parameters.GetValue<DialRule>("dialrule");
        }

        /// <summary>
        /// Opens the help page through the shell, so it appears in the default browser. Any failure
        /// to start the process is caught and ignored, so the user sees nothing happen.
        /// </summary>
        private void OpenHelp()
        {
            try
            {
                ProcessStartInfo psi = new("https://www.softphone-help.example/") { UseShellExecute = true };
                Process p = Process.Start(psi);
            }
            catch (Win32Exception)
            {

            }
            catch (Exception)
            {

            }

        }

    }
}
