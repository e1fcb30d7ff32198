/*
 * Runs a dialog that lets the user pick which other call the current call should be transferred to
 * in an attended transfer. When the dialog opens, it reads the call being transferred from the
 * "transfercall" parameter and offers every other call in the call control's display list as a
 * target. Choosing a target links it to that call through ReferId, asks it to start the attended
 * transfer, and closes the dialog with OK. Cancelling closes it with Cancel. Both paths go through
 * CloseDialog, which maps a string to a Prism ButtonResult and fires RequestClose.
 */
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace welvorix.avalonia
{
    public class SelectTransferDialogViewModel : ViewModelBase, IDialogAware
    {
        public DelegateCommand<CallCollection> SelectTransferCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        private CallCollection _mainCall;
        public CallCollection MainCall { 
            get { return _mainCall; } 
            set { SetProperty(ref _mainCall, value); } 
        }

        private ObservableCollection<CallCollection> _transfercalls = new ();
        public ObservableCollection<CallCollection> TransferCalls { 
            get { return _transfercalls; } 
            set { SetProperty(ref _transfercalls, value); }
        }

        private CallCollection _call;
        public CallCollection Call { 
            get { return _call; } 
            set { SetProperty(ref _call, value); }
        }

        private Config _config;
        public Config Config { 
            get { return _config; } 
            set { SetProperty(ref _config, value); }
        }
        private ICallControl _callcontrol;
        private ILogger<SelectTransferViewModel> _log;

        private bool _trigger;
        public bool Trigger { 
            get { return _trigger; } 
            set { SetProperty(ref _trigger, value); }
        }

        public SelectTransferDialogViewModel(ICallControl callcontrol, 
            ILogger<SelectTransferViewModel> log)
        {
            _callcontrol = callcontrol;
            _log = log;
            SelectTransferCommand = new DelegateCommand<CallCollection>(SelectTransferCall);
            CancelCommand = new DelegateCommand(CancelDialog);
        }

        /// <summary>
        /// The selected target gets the call being transferred as its ReferId before the transfer
        /// starts, so OnDialogOpened must already have set Call. Any exception from the transfer is
        /// caught and ignored. The dialog closes with OK whether or not a target was passed.
        /// </summary>
        private void SelectTransferCall(CallCollection cc)
        {
            try { 
                if (cc != null) { 
                    cc.ReferId = Call;
                    cc.SelectedAttendedTransferCall();
                }
            } catch (Exception) { 
            }

            CloseDialog("true");
        }

        private void CancelDialog()
        {
            // Cancel closes the dialog only on Windows, macOS or Linux. On any other operating
            // system this command does nothing.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux()) { 
                CloseDialog("false");
            }
        }

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // Matching ignores case, so "TRUE" gives OK. A null parameter or any other text leaves
            // the result as None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            this.RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose.Invoke(dialogResult);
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
            // If the parameter is missing or is not a CallCollection, Call becomes null and the
            // previous TransferCalls list is kept unchanged.
            Call = parameters["transfercall"] as CallCollection;

            if (Call != null) { 
                TransferCalls = _callcontrol.CallDisplayList.Where(call => call != Call).ToObservableCollection();
            }
        }

        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();
    }
}
