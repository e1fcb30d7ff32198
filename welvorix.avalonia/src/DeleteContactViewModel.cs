/*
 * Backs a confirmation dialog for removing a contact. The contact comes either from the "contact"
 * dialog parameter when the dialog opens or from a PersonModel published on DeleteContactEvent.
 * Confirming does not call the contacts service; it publishes the contact's full name and then the
 * contact itself for subscribers elsewhere, and then dismisses the dialog. On Windows, macOS and
 * Linux, dismissal invokes Prism's RequestClose. On other platforms it publishes false on
 * DeleteContactEvent, which this class's own handler ignores because false is not a PersonModel.
 */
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
using System;
using System.Text;

namespace welvorix.avalonia;

public class DeleteContactViewModel : BindableBase, IDialogAware
{
    private IContactsService _contactsService;
    private PersonModel _contact;
    private bool _isMobile;
    private IEventAggregator _ea;

    public PersonModel Contact
    {
        get { return _contact; }
        set { SetProperty(ref _contact, value); }
    }

    public bool IsMobile
    {
        get { return _isMobile; }
        set { SetProperty(ref _isMobile, value); }
    }

    public DelegateCommand DeleteContactCommand { get; private set; }
    public DelegateCommand CancelCommand { get; private set; }

    private string _title = String.Empty;
    public string Title
    {
        get { return _title; }
        set { SetProperty(ref _title, value); }
    }

    public DeleteContactViewModel(IContactsService contactsService, IEventAggregator ea, IStringResource stringResource)
    {
        _contactsService = contactsService;
        _ea = ea;

        DeleteContactCommand = new DelegateCommand(DeleteContact);
        CancelCommand = new DelegateCommand(CancelDialog);

        // ThreadOption.UIThread means Contact's change notification is raised on the UI thread.
        // SetDeleteContact filters out payloads that are not a PersonModel.
        _ea.GetEvent<DeleteContactEvent>().Subscribe(SetDeleteContact, ThreadOption.UIThread);

        Title = stringResource.GetString("DeleteContact") ?? "Delete Contact";

        // Any platform other than these three, for example Android or iOS, counts as mobile.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            IsMobile = false;
        }
        else
        {
            IsMobile = true;
        }
    }

    private void DeleteContact()
    {
        // With no contact set, the dialog just closes and neither event is raised.
        if (Contact == null)
        {
            CancelDialog();
            return;
        }

        _ea.GetEvent<RewriteSummaryNamesEvent>().Publish(Contact.FullName);
        _ea.GetEvent<RefreshContactsDelete>().Publish(Contact);

        // Closing goes through the cancel path, so on desktop the result is Cancel even after a
        // delete.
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
            _ea.GetEvent<DeleteContactEvent>().Publish(false);
        }
    }

    public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

    public virtual bool CanCloseDialog() => true;

    protected virtual void CloseDialog(string? parameter)
    {
        ButtonResult result = ButtonResult.None;
        // ToLower makes the match case-insensitive, so "True" gives OK. Null or any other text
        // gives None.
        if (parameter?.ToLower() == "true")
            result = ButtonResult.OK;
        else if (parameter?.ToLower() == "false")
            result = ButtonResult.Cancel;

        RequestClose.Invoke(new DialogResult(result));
    }

    public virtual void OnDialogClosed() { }

    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
        Contact = parameters.GetValue<PersonModel>("contact");
    }

    private void SetDeleteContact(object obj)
    {
        if (obj is PersonModel person)
        {
            Contact = person;
        }
    }
}
