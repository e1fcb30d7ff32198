/*
 * Backs a confirmation dialog for removing a contact group. The group comes from the "group"
 * dialog parameter when the dialog opens or from a Group published on DeleteGroupEvent, and is
 * kept in CurrentGroup. Confirming removes that group through the contacts service, publishes
 * RefreshGroupsEvent and then dismisses the dialog. Dismissal raises RequestClose with a Cancel
 * result on Windows, macOS and Linux. On other platforms it publishes false on DeleteGroupEvent.
 */
using System;
using System.Text;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.business;
using welvorix.core;
using welvorix.dbcontext;
using welvorix.services;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class DeleteGroupViewModel : BindableBase, IDialogAware
{
    private IContactsService _contactsService;
    private IEventAggregator _ea;
    private bool _isMobile;

    public Group CurrentGroup { get; set; }
    public bool IsMobile
    {
        get { return _isMobile; }
        set { SetProperty(ref _isMobile, value); }
    }

    public DelegateCommand DeleteGroupCommand { get; private set; }
    public DelegateCommand CancelCommand { get; private set; }

    private string _title = String.Empty;
    public string Title
    {
        get { return _title; }
        set { SetProperty(ref _title, value); }
    }

    public DeleteGroupViewModel(IContactsService contactsService, IEventAggregator ea, IStringResource stringResource)
    {
        _contactsService = contactsService;
        _ea = ea;

        DeleteGroupCommand = new DelegateCommand(DeleteGroup);
        CancelCommand = new DelegateCommand(CancelDialog);

        Title = stringResource.GetString("DeleteGroup") ?? "Delete Group";

        _ea.GetEvent<DeleteGroupEvent>().Subscribe(SetDeleteGroup, ThreadOption.UIThread);

        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            IsMobile = false;
        }
        else
        {
            IsMobile = true;
        }
    }

    private void DeleteGroup()
    {
        // CurrentGroup is passed on unchanged. It holds whatever OnDialogOpened or SetDeleteGroup
        // last assigned.
        _contactsService.RemoveGroup(CurrentGroup);
        // This is published only after RemoveGroup returns. If RemoveGroup throws, no refresh
        // event is raised and the dialog is not dismissed.
        _ea.GetEvent<RefreshGroupsEvent>().Publish();

        CancelDialog();
    }

    private void CancelDialog()
    {
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            CloseDialog("false");
        }
        else
        {
            _ea.GetEvent<DeleteGroupEvent>().Publish(false);
        }
    }

    protected virtual void CloseDialog(string? parameter)
    {
        ButtonResult result = ButtonResult.None;
        // ToLower makes the match case-insensitive. Null or any text other than true or false
        // leaves the result as None.
        if (parameter?.ToLower() == "true")
            result = ButtonResult.OK;
        else if (parameter?.ToLower() == "false")
            result = ButtonResult.Cancel;

        RaiseRequestClose(new DialogResult(result));
    }

    public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

    /// <summary>
    /// Because this is virtual, a subclass can inspect or replace the close result before
    /// RequestClose is invoked.
    /// </summary>
    public virtual void RaiseRequestClose(IDialogResult dialogResult)
    {
        RequestClose.Invoke(dialogResult);
    }

    public virtual bool CanCloseDialog() => true;

    public virtual void OnDialogClosed() { }

    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
        CurrentGroup = parameters.GetValue<Group>("group");
    }

    private void SetDeleteGroup(object obj)
    {
        // The false that CancelDialog publishes on mobile fails this type test, so CurrentGroup
        // stays unchanged.
        if (obj is Group group)
        {
            CurrentGroup = group;
        }
    }
}
