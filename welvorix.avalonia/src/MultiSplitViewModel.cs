/*
 * Holds the call collection for a split-call view: OnNavigatedTo takes it from the "splitcall"
 * navigation parameter, and SplitCallCommand passes the chosen CallDisplayInfo to that
 * collection's SplitCall. MainCall, Config and Trigger are bindable properties that raise change
 * notification through SetProperty.
 */
using Microsoft.Extensions.Logging;

using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Regions;

using welvorix.avalonia;
using welvorix.core;
using welvorix.services.interfaces;


namespace welvorix.avalonia
{
    public class MultiSplitViewModel : ViewModelBase
    {
        private CallCollection _mainCall;
        private CallCollection _call;
        private Config? _config;
        private ICallControl _callcontrol;
        private ILogger<MultiSplitViewModel> _log;
        private bool _trigger;

        public DelegateCommand<CallDisplayInfo> SplitCallCommand { get; private set; }

        public CallCollection MainCall
        {
            set => SetProperty(ref _mainCall, value);
            get => _mainCall;
        }
        public CallCollection Call
        {
            set => SetProperty(ref _call, value);
            get => _call;
        }

        public Config? Config
        {
            set => SetProperty(ref _config, value);
            get => _config;
        }

        public bool Trigger
        { 
            set => SetProperty(ref _trigger, value);
            get => _trigger;
        }

        public MultiSplitViewModel(ICallControl callcontrol, ILogger<MultiSplitViewModel> log)
        {
            _callcontrol = callcontrol;
            _log = log;
            SplitCallCommand = new DelegateCommand<CallDisplayInfo>(this.SplitCall);
        }

        /// <summary>
        /// A null parameter, for example a command bound without a selected call, is ignored;
        /// otherwise the collection received on navigation does the split.
        /// </summary>
        private void SplitCall (core.CallDisplayInfo call)
        {
            if (call != null)
            {
                Call.SplitCall(call);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The as cast sets Call to null when the parameter is not a CallCollection.
            Call = navigationContext.Parameters["splitcall"] as CallCollection;
        }
    }
}
