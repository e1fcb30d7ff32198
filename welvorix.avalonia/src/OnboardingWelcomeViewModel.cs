/*
 * Handles the welcome onboarding step. Its NextCommand asks the region manager to show the
 * SubscribeNow view in the MainView region.
 */
using Prism.Commands;
using Prism.Navigation.Regions;

namespace welvorix.avalonia
{
    public class OnboardingWelcomeViewModel : ViewModelBase
    {
        private readonly IRegionManager _regionManager;

        public DelegateCommand NextCommand { get; }

        public OnboardingWelcomeViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            NextCommand    = new DelegateCommand(Next);
        }

        private void Next() => _regionManager.RequestNavigate("MainView", "SubscribeNow");
    }
}
