/*
 * Presents an incoming file-transfer offer as a Prism dialog and turns the user's choice into an
 * accept or reject call plus a status event. OnDialogOpened must run first: it copies the sender,
 * profile id, session id and filename from the dialog parameters into fields that AcceptTransfer
 * and DenyTransfer later reuse. Each command passes the stored profile id and sid to the
 * registration control, publishes a FileTransferStatusEvent with the outcome, then closes the
 * dialog with OK for accept or Cancel for deny.
 */
using System;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Dialogs;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class FileOfferDialogViewModel : BindableBase, IDialogAware
{
    private readonly IRegistrationControl _registrationControl;
    private readonly IEventAggregator _ea;

    /// <summary>
    /// Only OnDialogOpened fills these fields; if a command ran before it, the calls would get
    /// empty strings and a profile id of zero.
    /// </summary>
    private string _fromJid = string.Empty;
    private int _profileId;
    private string _sid = string.Empty;
    private string _filename = string.Empty;

    public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

    public string FromJid
    {
        get => _fromJid;
        set => SetProperty(ref _fromJid, value);
    }

    private string _requestMessage = string.Empty;
    public string RequestMessage
    {
        get => _requestMessage;
        set => SetProperty(ref _requestMessage, value);
    }

    public DelegateCommand AcceptCommand { get; }
    public DelegateCommand DenyCommand { get; }

    public FileOfferDialogViewModel(IRegistrationControl registrationControl, IEventAggregator ea)
    {
        _registrationControl = registrationControl;
        _ea = ea;
        AcceptCommand = new DelegateCommand(AcceptTransfer);
        DenyCommand = new DelegateCommand(DenyTransfer);
    }

    private void AcceptTransfer()
    {
        Console.WriteLine($"[FileOffer] AcceptTransfer: profileId={_profileId} sid={_sid}");
        _registrationControl.XmppAcceptFileTransfer(_profileId, _sid);
        var status = new FileTransferStatusInfo
        {
            ProfileId = _profileId,
            Jid = _fromJid,
            Filename = _filename,
            Status = MessageType.FileTransferAccepted
        };
        _ea.GetEvent<FileTransferStatusEvent>().Publish(status);
        CloseDialog("true");
    }

    private void DenyTransfer()
    {
        _registrationControl.XmppRejectFileTransfer(_profileId, _sid);
        var status = new FileTransferStatusInfo
        {
            ProfileId = _profileId,
            Jid = _fromJid,
            Filename = _filename,
            Status = MessageType.FileTransferDeclined
        };
        _ea.GetEvent<FileTransferStatusEvent>().Publish(status);
        CloseDialog("false");
    }

    protected virtual void CloseDialog(string parameter)
    {
        // A case-insensitive match on "true" gives OK; any other text, or null through the ?.
        // operator, gives Cancel.
        var res = parameter?.ToLower() == "true" ? ButtonResult.OK : ButtonResult.Cancel;
        RequestClose.Invoke(new DialogResult(res));
    }

    public virtual bool CanCloseDialog() => true;
    public virtual void OnDialogClosed() { }

    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
        FromJid = parameters.GetValue<string>("jid") ?? string.Empty;
        _profileId = parameters.GetValue<int>("profileId");
        _sid = parameters.GetValue<string>("sid") ?? string.Empty;
        _filename = parameters.GetValue<string>("filename") ?? string.Empty;
        var fileSize = parameters.GetValue<long>("fileSize");
        // A size of zero or less leaves the hint empty, so the message ends at the filename with
        // no parentheses.
        var sizeHint = fileSize > 0 ? FormatFileSize(fileSize) : "";
        RequestMessage = $"{FromJid} wants to send you a file: {_filename}" +
                         (sizeHint.Length > 0 ? $" ({sizeHint})" : "");
    }

    /// <summary>
    /// Uses binary units: 1536 becomes "1.5 KB" and 5242880 becomes "5.0 MB". There is no larger
    /// unit, so 2 GB shows as "2048.0 MB".
    /// </summary>
    private static string FormatFileSize(long bytes)
    {
        if (bytes < 1024) return $"{bytes} B";
        if (bytes < 1024 * 1024) return $"{bytes / 1024.0:F1} KB";
        return $"{bytes / (1024.0 * 1024.0):F1} MB";
    }
}
