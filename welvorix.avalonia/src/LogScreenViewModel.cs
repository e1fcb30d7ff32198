/*
 * Backs a screen that shows, clears, deletes and exports a log file named siplog. The constructor
 * works out the log file path and its folder from the account name and the platform's base folder.
 * OnNavigatedTo then reads the file on a worker thread and hands its lines to the UI thread,
 * filling both Lines and LogText. ReadLog may replace the stored file path with the first siplog*
 * match in the folder, so later delete and export commands act on whichever file the last read
 * found. Exceptions in reading and file handling are caught and dropped.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Avalonia.Platform.Storage;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class LogScreenViewModel : ViewModelBase
{

    private ISettingsService _settingsService;
    private IStringResource _stringResource;
    private IRegionManager _regionManager;
    private IAppConfiguration _appConfig;
    private Config _config;
    private bool _isMobile;
    
    public DelegateCommand SendtoSupportCommand { get; set; }
    public DelegateCommand NavigateBackToMasterCommand { get; set; }
    public DelegateCommand DeleteLogCommand { get; set; }
    public DelegateCommand ExportLogCommand { get; set; }
    public DelegateCommand ClearLogCommand { get; set; }
    public string Title 
    { 
        get => _title; 
        set => SetProperty(ref _title, value); 
    }
    private string _title = string.Empty;
        
    public string LogFile 
    { 
        get => _logFile; 
        set => SetProperty(ref _logFile, value); 
    }
    private string _logFile = string.Empty;
    
    public ObservableCollection<string> Lines => _lines;
    private ObservableCollection<string> _lines = new ObservableCollection<string>();
    
    public string LogText 
    { 
        get => _logText; 
        set => SetProperty(ref _logText, value); 
    }
    private string _logText = string.Empty;

    public Config Config 
    { 
        get => _config;
        set => SetProperty(ref _config, value); 
    }    
    
    public bool IsMobile
    {
        get => _isMobile;
        set => SetProperty(ref _isMobile, value); 
    }
    
    /// <summary>
    /// _folderpath is the folder searched for siplog* files by ReadLog and ClearLog; _logFilepath
    /// is the single file that is read, deleted and exported.
    /// </summary>
    private string _folderpath = string.Empty;
    private string _logFilepath = string.Empty;

    public LogScreenViewModel(ISettingsService settingsService,IStringResource stringResource,IRegionManager regionManager,IAppConfiguration appConfig)
    {
        _regionManager = regionManager;
        _stringResource = stringResource;
        _settingsService = settingsService;
        _appConfig = appConfig;
        
        SendtoSupportCommand = new DelegateCommand(SendToSupport);
        ExportLogCommand = new DelegateCommand(ExportLog);
        DeleteLogCommand = new DelegateCommand(DeleteLog);
        ClearLogCommand = new DelegateCommand(ClearLog);
        NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);

        // Only the first stored Config is used; if the list is empty, Config gets the type's
        // default.
        Config = _settingsService.Config.FirstOrDefault();
        
        // Windows, macOS and Linux count as desktop; every other platform, such as iOS or Android,
        // sets IsMobile to true.
        if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() | OperatingSystem.IsLinux())
            IsMobile = false;
        else
            IsMobile = true;

        var folder = appConfig.AccountName();
        // For example, a base folder "/base" and account "acct" on macOS give
        // "/base/acct/siplog.txt". On a platform matching none of the branches below, both paths
        // keep their empty initial values.
        var dpath = EnvironmentUtils.GetFolderPath(false);

        // On Windows and macOS the log lives in a subfolder named after the account. On iOS,
        // Android and Linux it sits directly in the base folder, where the engine writes it.
        if (OperatingSystem.IsWindows())
        {
            _logFilepath = $"{dpath}\\{folder}\\siplog.txt";
            _folderpath = Path.Combine(dpath ?? "", folder); ;
        }
        else if (OperatingSystem.IsMacOS())
        {
            _logFilepath = $"{dpath}/{folder}/siplog.txt";
            _folderpath = Path.Combine(dpath ?? "", folder); ;
        }
        else if (OperatingSystem.IsIOS())
        {
            _logFilepath = dpath + "/siplog.txt";
            _folderpath = dpath;
        }
        else if (OperatingSystem.IsAndroid() || OperatingSystem.IsLinux())
        {
            _logFilepath = dpath + "/siplog.txt";
            _folderpath = dpath;
        }
        
    }

    /// <summary>
    /// Desktop platforms return to the tablet-style settings view and the rest to SettingsScreen.
    /// The chosen view name is also passed as the "viewtype" parameter.
    /// </summary>
    private void NavigateBackToMaster()
    {
        var p = new NavigationParameters();
        
        if (OperatingSystem.IsMacOS() || OperatingSystem.IsWindows() | OperatingSystem.IsLinux())
        {
            p.Add("viewtype", "SettingsScreenTablet");
            _regionManager.RequestNavigate("MasterDetailView", "SettingsScreenTablet", p);
        }
        else
        {
            p.Add("viewtype", nameof(SettingsScreen));
            _regionManager.RequestNavigate("MasterDetailView", nameof(SettingsScreen), p);
        }
        
    }
    
    /// <summary>
    /// ReadLog runs on the thread pool so file I/O does not block the UI. This try only covers
    /// starting the task, and ReadLog handles its own exceptions.
    /// </summary>
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        try
        {
            Task.Run(() =>
            {
                ReadLog();
            });
    
        }
        catch (Exception)
        {
            
        }

    }

    private void ReadLog()
    {
        
        // When preferences are missing or the siplog flag is off, a localized message goes into
        // both Lines and LogText, with an English fallback, and the file is not opened.
        var preferences = _settingsService.UserPreferences?.FirstOrDefault();
            
        if (preferences == null || !preferences.siplog )
        {
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                _lines.Add(_stringResource.GetString("LogNotEnabled") ?? "Log Not Enabled");
                LogText = _stringResource.GetString("LogNotEnabled") ?? "Log Not Enabled";
            });
            return;
            
        }
        
        try
        {

            var fname = "siplog";
            
            // The prefix match finds any file starting with "siplog", such as siplog.txt or
            // siplog.1. Whichever the system lists first replaces _logFilepath.
            var files = Directory.GetFiles(_folderpath, fname + "*");

            if (files.Length != 0)
                _logFilepath = files[0];
            
            if(File.Exists(_logFilepath))
            {
                var items = new List<string>();
                
                // FileShare.ReadWrite lets the file be read while another writer still has it
                // open. Lines are gathered into a local list before anything touches the bound
                // collection.
                using (var fs = new FileStream(_logFilepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var fsr = new StreamReader(fs, System.Text.Encoding.UTF8))
                {
                    string line;
                    while ((line = fsr.ReadLine()) != null)
                        items.Add(line);
                }

                // Bound state is changed only on the UI thread. Lines is replaced in full, and
                // LogText joins with "\n", so the items ["a","b"] become "a\nb".
                Dispatcher.UIThread.InvokeAsync(() =>
                {

                    _lines.Clear();
                    foreach (var item in items)
                        _lines.Add(item);

                    LogText = string.Join("\n",items);
                });

            }
        }
        catch (Exception)
        {
        }
    }

    private void SendToSupport()
    {
        
    }

    /// <summary>
    /// Removes only the file at _logFilepath and clears Lines while leaving LogText as it is.
    /// Nothing changes if the file does not exist.
    /// </summary>
    private void DeleteLog()
    {
        try
        {
            if (File.Exists(_logFilepath))
            {
                _lines.Clear();
                File.Delete(_logFilepath);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Both views are emptied before any file work, so they stay cleared even if the folder search
    /// or a delete throws partway. Then every siplog* file in the folder is deleted.
    /// </summary>
    private void ClearLog()
    {
        try
        {
            _lines.Clear();
            LogText = string.Empty;
            
            var filename = "siplog";
                
            var files = Directory.GetFiles(_folderpath, filename + "*");

            foreach (var file in files)
                File.Delete(file);

        }
        catch (Exception)
        {
        }
    }
    
    /// <summary>
    /// Runs as an async void command handler, so this try is the only place that catches exceptions
    /// raised after an await.
    /// </summary>
    private async void ExportLog()
    {
        try
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {

                if (File.Exists(_logFilepath))
                {
                    var folder = _appConfig.AccountName();
                    var dpath = EnvironmentUtils.GetFolderPath(false);
                    
                    // Rebuilds the account subfolder, in the same form the constructor uses for
                    // Windows and macOS, to serve as the picker's starting folder.
                    var logdir = OperatingSystem.IsWindows()
                        ? $"{dpath}\\{folder}"
                        : $"{dpath}/{folder}"; 
                    
                    if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
                    {

                        var topLevel = TopLevel.GetTopLevel(lifetime.MainWindow);

                        var suggestedLocation =
                            await topLevel?.StorageProvider.TryGetFolderFromPathAsync(new Uri(logdir));

                        // Start async operation to open the dialog.
                        var file = await topLevel?.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
                        {
                            SuggestedFileName = "siplog.txt",
                            SuggestedStartLocation = suggestedLocation,
                        });

                        // filepath is null when the dialog is cancelled or the chosen file has no
                        // local path. The copy runs only to a path that does not exist yet, so no
                        // file is overwritten.
                        var filepath = file?.TryGetLocalPath();
                        
                        if (filepath != null && !File.Exists(filepath))
                            File.Copy(_logFilepath, filepath);
                    }
                }
            }
            else
            {
                // Mobile platforms have no save picker here; the log path is handed to the
                // IRecordAudioService resolved from the container.
                var svc = ContainerLocator.Container.Resolve<IRecordAudioService>();
                svc.SendLogFile(_logFilepath);
            }

        }
        catch (Exception)
        {
        }
        
    }
}
