/*
 * Backs a confirmation view for deleting a SIP account profile. It is shown either as a Prism
 * dialog or, on platforms other than Windows, macOS and Linux, as a view that talks over the event
 * aggregator. The profile arrives through the dialog's "profile" parameter or through a
 * DeleteAccountEvent carrying a Profile. Delete removes it through the registration control, and
 * both delete and cancel then finish the same way. On desktop the dialog closes and the app
 * navigates to the SIP accounts view; elsewhere DeleteAccountEvent is published with false.
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class DeleteSIPAccountViewModel : BindableBase, IDialogAware
{
    IEventAggregator? _ea = null;
    IRegistrationControl? _regcontrol = null;
    IPlatformNavigation? _platformNavigation = null;
    Prism.Navigation.Regions.IRegionManager? _regionManager = null;
    private welvorix.core.Profile? _profile;
    private bool _isMobile;
    public welvorix.core.Profile? SIPProfile { 
        get=>_profile; 
        set=>SetProperty(ref _profile, value);
    }

    public bool IsMobile
    {
        get => _isMobile;
        set => SetProperty(ref _isMobile, value);
    }

    public DelegateCommand DeleteProfileCommand { get; private set; }
    public DelegateCommand CancelCommand { get; private set; }

    public DeleteSIPAccountViewModel(IRegistrationControl regcontrol,Prism.Navigation.Regions.IRegionManager regionManager,IEventAggregator ea, IPlatformNavigation platformNavigation, core.IStringResource stringResource)
    {
        _regcontrol = regcontrol;
        _regionManager = regionManager;
        _ea = ea;
        _platformNavigation = platformNavigation;

        DeleteProfileCommand = new DelegateCommand(DeleteProfile);
        CancelCommand = new DelegateCommand(CancelDialog);

        // The handler sets a bound property, so it runs on the UI thread. This class also
        // publishes the same event with a bool, which the handler ignores.
        _ea.GetEvent<core.DeleteAccountEvent>().Subscribe(SetDeleteProfile,ThreadOption.UIThread);

        Title = stringResource.GetString("DeleteSIPAccount") ?? "Delete SIP Account"; ;

        // IsMobile is true on any OS other than Windows, macOS or Linux.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            IsMobile = false;
            return;
        }

        IsMobile = true;
    }

    void DeleteProfile()
    {        
        // SIPProfile must already be set, by OnDialogOpened or by the event, before this command
        // runs.
        _regcontrol!.DeleteSIPAccount(SIPProfile!);

        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            CloseDialog("false");
            return;
        }

        _ea!.GetEvent<core.DeleteAccountEvent>().Publish(false);
    }

    void CancelDialog()
    {
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            CloseDialog("false");
            return;
        }

        _ea!.GetEvent<core.DeleteAccountEvent>().Publish(false);        
    }

    private string _title = String.Empty;

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

    protected virtual void CloseDialog(string parameter)
    {
        ButtonResult result = ButtonResult.None;

        // The match ignores case, so "TRUE" gives OK and "false" gives Cancel. Any other string,
        // or null, leaves the result as None.
        if (parameter?.ToLower() == "true")
            result = ButtonResult.OK;
        else if (parameter?.ToLower() == "false")
            result = ButtonResult.Cancel;

        RaiseRequestClose(new DialogResult(result));
        // Every close path runs this navigation after the close request.
        _platformNavigation!.NavigateToSIPAccounts();

    }

    public virtual void RaiseRequestClose(IDialogResult dialogResult)
    {
        RequestClose.Invoke(dialogResult);
    }

    public virtual bool CanCloseDialog() => true;

    public virtual void OnDialogClosed() { }

    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
        SIPProfile = parameters.GetValue<welvorix.core.Profile>("profile");
    }

    void SetDeleteProfile(object obj)
    {
        // A payload that is not a Profile, such as the false published on cancel, leaves the
        // current profile unchanged.
        if(obj is welvorix.core.Profile profile)
        {
            SIPProfile = profile;
        }
    }
}
