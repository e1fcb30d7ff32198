/*
 * Navigation contract for the app's screens: tabs, permissions, dial pad, login, call screen,
 * settings, SIP accounts and detail views. NavigateToSipLogin has an overload taking Prism
 * NavigationParameters, and NavigateToCallScreen has one taking a CallDisplayInfo.
 */
using Prism.Navigation;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IPlatformNavigation
    {
        bool IsNavigatedToTabsManual();

        void NavigateToPermissions();

        void NavigateToPreviousTab(string previousTab);

        void NavigateToDialPad();

        void NavigateToLoginScreen();

        void NavigateToSipLogin();

        void NavigateToSipLogin(NavigationParameters parameters);

        void NavigateToCallScreen(CallDisplayInfo info);

        void NavigateToCallScreen();

        void BackToCall();

        void CloseCallScreen();

        void NavigateToSettings();

        void NavigateToMainView();

        void NavigateToSIPAccounts();

        void NavigateToRecentsDetail(CallSummary summary);

        void NavigateToSIPDetail(Profile p);

        void RegisterSettingsViews();
    }
}
