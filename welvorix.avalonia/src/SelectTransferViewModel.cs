/*
 * Drives a navigation page, rather than a dialog, for choosing the target of an attended transfer.
 * OnNavigatedTo reads the call being transferred from the "transfercall" navigation parameter and
 * lists every other call from the call control as a candidate. Selecting a candidate points its
 * ReferId at that call and starts the attended transfer on it. It then navigates the "MainView"
 * region to "MultiInCallScreen".
 */
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using System.Collections.ObjectModel;
using System.Linq;

namespace welvorix.avalonia
{
    public class SelectTransferViewModel : ViewModelBase
    {
        public DelegateCommand<CallCollection> SelectTransferCommand { get; private set; }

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
        private IRegionManager _regionManager;
        private ICallControl _callcontrol;
        private ILogger<SelectTransferViewModel> _log;

        private bool _trigger;
        public bool Trigger { 
            get { return _trigger; } 
            set { SetProperty(ref _trigger, value); }
        }

        public SelectTransferViewModel(ICallControl callcontrol, 
            IRegionManager regionManager,
            ILogger<SelectTransferViewModel> log)
        {
            _callcontrol = callcontrol;
            _regionManager = regionManager;
            _log = log;
            SelectTransferCommand = new DelegateCommand<CallCollection>(SelectTransferCall);
        }

        /// <summary>
        /// Call must already hold the call being transferred, as set by OnNavigatedTo. Navigation
        /// to the multi-call screen happens only if SelectedAttendedTransferCall returns without
        /// throwing.
        /// </summary>
        private void SelectTransferCall(CallCollection cc)
        {
            cc.ReferId = Call;
            cc.SelectedAttendedTransferCall();
            _regionManager.RequestNavigate("MainView", "MultiInCallScreen");
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            Call = navigationContext.Parameters["transfercall"] as CallCollection;

            // Without a usable parameter, Call becomes null and the old TransferCalls list stays
            // as it was.
            if (Call != null) { 
                TransferCalls = _callcontrol.CallDisplayList.Where(call => call != Call).ToObservableCollection();
            }
        }

    }
}
