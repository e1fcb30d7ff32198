/*
 * Backs the contact import dialog. A file path is chosen through the browse command, and an
 * append-or-erase choice is recorded. Import hands both, with the chosen format text, to a
 * BrowseContacts helper. It then publishes DismissImportContacts and closes the dialog with OK.
 * Cancel closes with Cancel and imports nothing.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// The import dialog: a CSV or vCard file is picked and imported through BrowseContacts, appended to
/// the contacts or replacing them.
/// </summary>
public class ImportContactsViewModel : BindableBase, IDialogAware
{
    private readonly BrowseContacts _bc;
    private readonly IEventAggregator _ea;
    private string _selectedImportMethod;
    private string _fileLocation = "";
    private string _username = "";
    private string _password = "";
    private string _domain = "";
    private bool _isBusy;
    /// <summary>
    /// Stays Append unless EraseContactsCommand runs; the last of the two commands run decides what
    /// Import passes.
    /// </summary>
    private AppendContactsOption _appendOption = AppendContactsOption.Append;

    public ImportContactsViewModel(IStringResource stringResource, IFilePickerService filePickerService, IContactsService contactsService,
        ICSVStringResource csvstringResource, IErrorMessageResource errorResource, IEventAggregator ea)
    {
        _ea = ea;
        _bc = new BrowseContacts(filePickerService, contactsService, csvstringResource, errorResource, ea);
        ImportMethods = new ObservableCollection<string> { stringResource.GetString("CommaSeparatedValues"), stringResource.GetString("vCard") };
        // The first entry is the CSV text, so the dialog opens with CSV selected.
        SelectedImportMethod = ImportMethods[0];
        BrowseCommand = new DelegateCommand(Browse);
        ImportCommand = new DelegateCommand(Import);
        CancelCommand = new DelegateCommand(() => RequestClose.Invoke(new DialogResult(ButtonResult.Cancel)));
        AppendContactsCommand = new DelegateCommand(() => _appendOption = AppendContactsOption.Append);
        EraseContactsCommand = new DelegateCommand(() => _appendOption = AppendContactsOption.Erase);
    }

    public ObservableCollection<string> ImportMethods { get; }
    public string SelectedImportMethod { get => _selectedImportMethod; set => SetProperty(ref _selectedImportMethod, value); }
    public string FileLocation { get => _fileLocation; set => SetProperty(ref _fileLocation, value); }
    public string Username { get => _username; set => SetProperty(ref _username, value); }
    public string Password { get => _password; set => SetProperty(ref _password, value); }
    public string Domain { get => _domain; set => SetProperty(ref _domain, value); }
    public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }

    public DelegateCommand BrowseCommand { get; }
    public DelegateCommand ImportCommand { get; }
    public DelegateCommand CancelCommand { get; }
    public DelegateCommand AppendContactsCommand { get; }
    public DelegateCommand EraseContactsCommand { get; }

    private async void Browse()
    {
        // The picked path replaces FileLocation; the user can still edit it before importing.
        FileLocation = await _bc.BrowseContactsLocation();
    }

    /// <summary>
    /// Imports the chosen file, then closes the dialog with OK.
    /// </summary>
    private void Import()
    {
        IsBusy = true;
        // The format is passed as its display string from ImportMethods, not as a separate value;
        // ImportCSV is passed whichever method is selected.
        _bc.ImportContacts(FileLocation, new DisplayImportOptions(SelectedImportMethod, ImportContactsOption.ImportCSV), _appendOption);
        IsBusy = false;
        // The path is cleared before the dismiss event is published and before the dialog closes,
        // so the field starts empty the next time this instance is shown.
        FileLocation = "";
        _ea.GetEvent<DismissImportContacts>().Publish();
        RequestClose.Invoke(new DialogResult(ButtonResult.OK));
    }

    public DialogCloseListener RequestClose { get; } = new DialogCloseListener();
    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }
    public void OnDialogOpened(IDialogParameters parameters) { }
}
