/*
 * Dialog view model that shows a message from an update check. The dialog service calls
 * OnDialogOpened, which copies the "text" parameter into ErrorMessageText. CancelCommand closes
 * the dialog through CloseDialog and RaiseRequestClose, which pass a ButtonResult to RequestClose.
 */
using System;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using Prism.Navigation;
using welvorix.core;

namespace welvorix.avalonia;

internal class UpdatesStatusViewModel : BindableBase, IDialogAware
{
    private bool _isMobile;

    public DelegateCommand CancelCommand { get; private set; }

    private string _errormessagetext = "";

    public string ErrorMessageText
    {
        get => _errormessagetext;
        set => SetProperty(ref _errormessagetext, value);
    }

    private string _title = string.Empty;
    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

    public UpdatesStatusViewModel(IStringResource stringResource)
    {
        // Falls back to "Update Check" when the string resource returns null.
        Title = stringResource.GetString("UpdateCheck") ?? "Update Check";
        CancelCommand = new DelegateCommand(CancelDialog);
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            IsMobile = false;
        }
        else
        {
            IsMobile = true;
        }
    }

    public bool IsMobile
    {
        get => _isMobile;
        set => SetProperty(ref _isMobile, value);
    }

    void CancelDialog()
    {
        CloseDialog("false");
    }

    /// <summary>
    /// The comparison ignores case: "true" gives Yes, "false" gives No, and null or any other text
    /// gives None. CancelDialog always passes "false", so cancelling reports No.
    /// </summary>
    protected virtual void CloseDialog(string parameter)
    {
        var result = ButtonResult.None;

        if (parameter?.ToLower() == "true")
            result = ButtonResult.Yes;
        else if (parameter?.ToLower() == "false")
            result = ButtonResult.No;

        RaiseRequestClose(new DialogResult(result));
    }

    public virtual void RaiseRequestClose(IDialogResult dialogResult)
    {
        RequestClose.Invoke(dialogResult);
    }

    /// <summary>
    /// The dialog never blocks a close request.
    /// </summary>
    public virtual bool CanCloseDialog() => true;

    public virtual void OnDialogClosed()
    {
    }

    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
        // Replaces the message each time the dialog opens.
        ErrorMessageText = parameters.GetValue<string>("text");
    }
}
