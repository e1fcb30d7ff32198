using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using WelvoRix.Core;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// The screen shown while provisioning sets the accounts up (MainWindowViewModel.ShowSetupScreen).
    /// Provisioning's main screen notification moves on from it; a failed sign-in goes back to the
    /// sign-in screen, where the error message leaves the user.
    /// </summary>
    public class SetupViewModel : BindableBase, INavigationAware
    {
        private readonly IRegionManager _regionManager;
        private bool _progressValue;
        private bool _shown;

        public bool ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        public SetupViewModel(IEventAggregator ea, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            ea.GetEvent<SignInResultEvent>().Subscribe(SignInResult, ThreadOption.UIThread);
        }

        /// <summary>
        /// Only a result that comes while this screen shows counts: the reprovision timer's later
        /// results must not leave the main screen.
        /// </summary>
        private void SignInResult(bool result)
        {
            if (_shown)
            {
                ProgressValue = false;
                if (!result)
                {
                    _regionManager.RequestNavigate("TabRegion", "LoginScreen");
                }
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _shown = true;
            ProgressValue = true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _shown = false;
        }
    }
}
