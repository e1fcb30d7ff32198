/*
 * Contract for moving between the app's screens. Call, recents and account detail pages take core
 * model types, and SIP login can take Prism navigation parameters.
 */
namespace welvorix.services.interfaces;

using welvorix.core;
using Prism.Navigation;

public interface IPlatformNavigation {
    bool IsNavigatedToTabsManual();
    void NavigateToPermissions();
    void NavigateToPreviousTab(string previousTab);
    void NavigateToDialPad();
    void NavigateToLoginScreen();
    void NavigateToSipLogin();
    /// <summary>
    /// This overload of the parameterless SIP login navigation accepts Prism NavigationParameters
    /// for the target page.
    /// </summary>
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
    void NavigateToXmppDetail(XmppProfile p);
    void RegisterSettingsViews();
}
