/*
 * Dialog view model that shows the SIP log file. The file is read once, in the constructor, into
 * LogFile for binding. The cancel command closes the dialog with an Abort result through
 * RequestClose.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;

namespace WelvoRix.Windows.ViewModels
{
    public class LogScreenViewModel : BindableBase, IDialogAware
    {
        string _title;
        string _logFile;

        public DelegateCommand CancelCommand { get; private set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string LogFile
        {
            get => _logFile;
            set => SetProperty(ref _logFile, value);
        }

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public LogScreenViewModel(ISettingsService settingsService, IStringResource stringResource)
        {
            Title = stringResource.GetString("Log");
            CancelCommand = new DelegateCommand(CancelDialog);

            // The log is read only at construction, so LogFile is a snapshot; lines written after
            // the dialog is created do not appear.
            ReadLog();
        }

        void ReadLog()
        {
            // The path is ApplicationData\WelvoRix\siplog.txt; when the folder is empty the path
            // becomes relative to the working directory.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) ?? "", "WelvoRix\\siplog.txt");
            try
            {
                // When the file is missing, LogFile stays null.
                if (File.Exists(path))
                {
                    // FileShare.ReadWrite lets the open succeed while another writer still has the
                    // log open.
                    FileStream logFile = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    var sr = new StreamReader(logFile);
                    string log = sr.ReadToEnd();
                    LogFile = log;
                    sr.Close();
                    logFile.Close();
                }
            }
            catch (Exception)
            {

            }
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        /// <summary>
        /// ToLower makes the match case-insensitive. Null or any other text closes with
        /// ButtonResult.None.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Abort;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        void CancelRuleDialog()
        {
            CloseDialog("false");
        }

        /// <summary>
        /// Passing "false" closes the dialog with ButtonResult.Abort.
        /// </summary>
        void CancelDialog()
        {
            CloseDialog("false");
        }
    }
}
