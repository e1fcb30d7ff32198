/*
 * Backs the main window's menu: each command opens a Prism dialog or window by its registered
 * name, and several Prism events raised elsewhere reuse the same handlers, so other views open
 * messaging, accounts, new-message and video windows the same way. The constructor wires the
 * commands and subscriptions, loads the first Config, its help links and the active profile, and
 * then fills the localized menu captions. Messaging and video windows are first looked up among
 * the application's open windows, so a repeated request focuses the existing window instead of
 * opening another.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using WelvoRix.Windows.Views;
using WelvoRix.Windows.Views.Dialogs;

namespace WelvoRix.Windows.ViewModels
{
    internal class MenuViewModel : BindableBase
    {
        readonly IDialogService _dialogService;
        readonly IContactsService _contactsService;
        readonly ISettingsService _settingsService;
        readonly IEventAggregator _ea;
        readonly ICheckForUpdates _checkUpdates;
        readonly ILogger<DialpadViewModel> _log;
        readonly IRegistrationControl _registrationControl;
        readonly IStringResource _stringResource;

        Config _config;
        LanguageValue _languageDictionary;
        Profile _activeProfile;

        public DelegateCommand ShowAccountsCommand { get; private set; }
        public DelegateCommand ShowPreferencesCommand { get; private set; }
        public DelegateCommand ShowMessagesCommand { get; private set; }
        public DelegateCommand ImportContactsCommand { get; private set; }
        public DelegateCommand ExitCommand { get; private set; }
        public DelegateCommand NewGroupCommand { get; private set; }
        public DelegateCommand AddContactCommand { get; private set; }
        public DelegateCommand ShowAboutCommand { get; private set; }
        public DelegateCommand CheckForUpdatesCommand { get; private set; }
        public DelegateCommand<object> ShowVideoCommand { get; private set; }
        public DelegateCommand<HelpLink> OpenHelpLinkCommand { get; private set; }
        public Config Config { get { return _config; } set { SetProperty(ref _config, value); } }
        public ObservableCollection<HelpLink> HelpLinks { get; set; }
        public LanguageValue LanguageDictionary { get { return _languageDictionary; } set { _languageDictionary = value; } }
        public Profile ActiveProfile { get { return _activeProfile; } set { SetProperty(ref _activeProfile, value); } }
 
        public MenuViewModel(ISettingsService settingsService, IDialogService dialogService, IContactsService contactsService, IEventAggregator ea, 
        
                             IRegistrationControl registrationControl, ICheckForUpdates checkUpdates, IStringResource stringResource, 
                             ILogger<DialpadViewModel> log)
        {
            _dialogService = dialogService;
            _contactsService = contactsService;
            _checkUpdates = checkUpdates;
            _settingsService = settingsService;
            _ea = ea;
            _log = log;
            _registrationControl = registrationControl;
            _stringResource = stringResource;

            // Each command wraps a private handler with no CanExecute predicate, so every menu
            // item stays enabled.
            ShowAccountsCommand = new DelegateCommand(ShowAccounts);
            ShowPreferencesCommand = new DelegateCommand(ShowPreferences);
            ShowMessagesCommand = new DelegateCommand(ShowMessages);
            ImportContactsCommand = new DelegateCommand(ImportContacts);
            NewGroupCommand = new DelegateCommand(NewGroup);
            ExitCommand = new DelegateCommand(ExitAndShutdown);
            AddContactCommand = new DelegateCommand(AddContact);
            // ShowVideo takes the raw command parameter as object; a value that is not a boxed int
            // becomes a null call id there.
            ShowVideoCommand = new DelegateCommand<object>(ShowVideo);
            ShowAboutCommand = new DelegateCommand(ShowAbout);
            CheckForUpdatesCommand = new DelegateCommand(CheckForUpdates);
            OpenHelpLinkCommand = new DelegateCommand<HelpLink>(OpenHelpLink);


            // These handlers run on the publisher's thread, so any publisher off the UI thread
            // reaches window code off that thread; the video window's comes from the call engine's
            // thread, so it runs on the UI thread.
            ea.GetEvent<LaunchVideoViewNotification>().Subscribe(LaunchVideo, ThreadOption.UIThread);
            // LaunchAccounts reuses the parameterless ShowAccounts, so the menu item and the event
            // open the accounts window the same way.
            ea.GetEvent<LaunchAccounts>().Subscribe(ShowAccounts, ThreadOption.PublisherThread);
            ea.GetEvent<LaunchMessaging>().Subscribe(MessageContacts, ThreadOption.PublisherThread);
            // Both the new-message and the recents new-message events route to NewMessage, which
            // picks the dialog parameter from the payload's runtime type.
            ea.GetEvent<LaunchNewMessage>().Subscribe(NewMessage, ThreadOption.PublisherThread);
            ea.GetEvent<LaunchRecentsNewMessage>().Subscribe(NewMessage, ThreadOption.PublisherThread);
            // Publishing this event makes every menu caption be read again from the string
            // resource.
            ea.GetEvent<RefreshMenuStringsEvent>().Subscribe(PopulateMenu, ThreadOption.PublisherThread);
            



            // FirstOrDefault gives null when no Config is stored, and the next line dereferences
            // it, so at least one Config must exist before this view model is built.
            Config = settingsService.Config.FirstOrDefault();
            // A reference cast, so HelpLinks is the same collection instance as Config.helplinks;
            // it throws InvalidCastException unless helplinks is an
            // ObservableCollection<HelpLink>, while a null value passes through as null.
            HelpLinks = (ObservableCollection<HelpLink>)Config.helplinks;
            LanguageDictionary = new LanguageValue();
            ActiveProfile = settingsService.ActiveProfile();
            // LanguageDictionary has just been assigned, so PopulateMenu takes its non-null branch
            // here.
            PopulateMenu();
        }

        /// <summary>
        /// Both branches end in ResetLanguageDictionary; the null branch first supplies an empty
        /// LanguageValue to write into, which only matters when the refresh event arrives after
        /// LanguageDictionary was set to null.
        /// </summary>
        private void PopulateMenu()
        {
            if (LanguageDictionary == null)
            {
                LanguageDictionary = new LanguageValue();
                ResetLanguageDictionary();
                return;
            }

            ResetLanguageDictionary();
            
        }

        /// <summary>
        /// Overwrites every caption on the current LanguageValue in place, using a resource key
        /// equal to each property's name.
        /// </summary>
        private void ResetLanguageDictionary()
        {
            LanguageDictionary.Softphone = _stringResource.GetString("Softphone");
            LanguageDictionary.Account = _stringResource.GetString("Account");
            LanguageDictionary.Preferences = _stringResource.GetString("Preferences"); 
            LanguageDictionary.Messages = _stringResource.GetString("Messages");
            LanguageDictionary.Video = _stringResource.GetString("Video");
            LanguageDictionary.Exit = _stringResource.GetString("Exit");

            LanguageDictionary.Contacts = _stringResource.GetString("Contacts");
            LanguageDictionary.NewGroup  = _stringResource.GetString("NewGroup");
            LanguageDictionary.AddContact = _stringResource.GetString("AddContact");
            LanguageDictionary.ImportContacts = _stringResource.GetString("ImportContacts");

            LanguageDictionary.Help = _stringResource.GetString("Help");
            LanguageDictionary.CheckforUpdates = _stringResource.GetString("CheckforUpdates");
            LanguageDictionary.About = _stringResource.GetString("About"); 
        }

        /// <summary>
        /// UseShellExecute hands the link text to the shell, so a URL opens in the default handler;
        /// the general catch also ignores every other failure, including a null helplink, so a bad
        /// entry simply does nothing.
        /// </summary>
        private void OpenHelpLink(HelpLink helplink)
        {
          
               
                try 
                {
                    ProcessStartInfo psi = new ProcessStartInfo(helplink.Link) { UseShellExecute = true };
                    Process.Start(psi);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                  // do nothing if the help item is not a valid URI.
                }
                catch (Exception )
                {

                }
        }

        /// <summary>
        /// Delegates to the update checker; nothing is returned or shown by this method itself.
        /// </summary>
        private void CheckForUpdates()
        {
            _checkUpdates.CheckIfUpdateAvailable();
            
        }

        /// <summary>
        /// Modal: ShowDialog blocks until the NewGroup dialog, hosted in NoLogoWindow, closes; the
        /// dialog receives a fresh Group under the "group" key.
        /// </summary>
        private void NewGroup()
        {
            var viewModel = new Group();
            var p = new DialogParameters { { "group", viewModel } };

            _dialogService.ShowDialog("NewGroup", p, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.OK:
                        break;
                    case ButtonResult.Cancel:
                        break;
                    default:
                        break;
                }
            }, "NoLogoWindow");



        }

        /// <summary>
        /// Same modal pattern as NewGroup, but the EditContact dialog gets a new person from
        /// PersonModel.CreatePerson under the "person" key.
        /// </summary>
        private void AddContact()
        {
            var viewModel = PersonModel.CreatePerson();
            var p = new DialogParameters { { "person", viewModel } };

            _dialogService.ShowDialog("EditContact", p, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.OK:

                        break;
                    case ButtonResult.Cancel:

                        break;
                    default:
                        break;
                }

            }, "NoLogoWindow");
        }

        /// <summary>
        /// Handles LaunchMessaging: if a MessagingWindow is already open it is focused and told
        /// through SetSelectedMessageEvent which conversation to select, and no second Messaging
        /// window is opened; otherwise a non-modal Messaging window opens with the summary under
        /// "message".
        /// </summary>
        private void MessageContacts(MessageSummary message)
        {
            if (IsWindowOpen<MessagingWindow>())
            {
                // First cannot throw because IsWindowOpen just found at least one MessagingWindow;
                // with several open, only the first in Application.Current.Windows is focused.
                var window = Application.Current.Windows.OfType<MessagingWindow>().First();
                window.Focus();
                _ea.GetEvent<SetSelectedMessageEvent>().Publish(message);
                return;
            }




            var viewModel = message;
            var p = new DialogParameters { { "message", viewModel } };

            _dialogService.Show("Messaging", p, r =>
            {

                switch (r.Result)
                {
                    case ButtonResult.New:

                        break;
                    case ButtonResult.OK:

                        break;
                    case ButtonResult.Cancel:

                        break;


                    default:
                        break;
                }

            }, "MessagingWindow");
        }

        /// <summary>
        /// A PersonModel goes under "person" and a CallSummary under "summary"; any other payload,
        /// null included, is replaced by a new empty object under neither of those names.
        /// </summary>
        private void NewMessage(object something)
        {
            object payload = new object();
            string paramName = "";
            if (something is PersonModel)
            {
                paramName = "person";
                payload = something;
        
            }
            else if (something is CallSummary)
            {
                paramName = "summary";
                payload = something;
                
            }
            var p = new DialogParameters { { paramName, payload } };

            // Non-modal and with no open-window check, so each request opens another NewMessage
            // window in the LogoWindow host.
            _dialogService.Show("NewMessage", p, r =>
            {

                switch (r.Result)
                {
                    case ButtonResult.New:

                        break;
                    case ButtonResult.OK:

                        break;
                    case ButtonResult.Cancel:

                        break;


                    default:
                        break;
                }

            }, "LogoWindow");
        }

        /// <summary>
        /// Only the first entry of callId is used, and an empty collection makes First throw before
        /// any window is touched.
        /// </summary>
        private void LaunchVideo(CallDisplayInfo info)
        {
            ShowVideo(info.callId.First());
        }

        /// <summary>
        /// Exit goes through the registration control's controlled shutdown instead of closing
        /// windows here.
        /// </summary>
        private void ExitAndShutdown()
        {
            _registrationControl.StartControlledShutdown();

        }

        /// <summary>
        /// Modal import dialog in the NoLogoWindow host with empty parameters.
        /// </summary>
        private void ImportContacts()
        {
           
            var p = new DialogParameters { };

            _dialogService.ShowDialog("ImportContacts", p, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.OK:

                        break;
                    case ButtonResult.Cancel:
                    
                        break;
                    default:
                        break;
                }
            }, "NoLogoWindow");
           

        }

        /// <summary>
        /// Non-modal, with no open-window check here, unlike the messaging and video windows.
        /// </summary>
        private void ShowAccounts()
        {
                        
            var p = new DialogParameters { };

            _dialogService.Show("SIPAccounts", p, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.OK:

                        break;
                    case ButtonResult.Cancel:
                     
                        break;
                    default:
                        break;
                }
            }, "NoLogoWindow");
        }

        /// <summary>
        /// Non-modal preferences window in the NoLogoWindow host, opened the same way as the
        /// accounts window.
        /// </summary>
        private void ShowPreferences()
        {
            var p = new DialogParameters { };

            _dialogService.Show("PreferencesScreen", p, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.OK:

                        break;
                    case ButtonResult.Cancel:
                        
                        break;
                    default:
                        break;
                }
            }, "NoLogoWindow");

        }

        /// <summary>
        /// Menu path to messaging: the same focus-or-open logic as MessageContacts, but with no
        /// conversation to select, so the window opens with empty parameters.
        /// </summary>
        private void ShowMessages ()
        {
            
            if(IsWindowOpen<MessagingWindow>())
            {
                var window = Application.Current.Windows.OfType<MessagingWindow>().First();
                window.Focus();
                return;
            }
                    
            var p = new DialogParameters { };

            _dialogService.Show("Messaging", p, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.OK:
                        
                        break;
                    case ButtonResult.Cancel:
                     
                        break;
                    default:
                        break;
                }
            }, "MessagingWindow");
        }

        /// <summary>
        /// Without a name it returns the first open window of type T and ignores callId. With a
        /// name, &amp;&amp; ensures the DataContext is cast to VideoWindowViewModel only for
        /// windows whose Name matches; such a window with another DataContext throws
        /// InvalidCastException, and a null DataContext throws NullReferenceException. Example: for
        /// callId 7 it returns the matching window whose view model has CallId 7, or null.
        /// </summary>
        public static T IsWindowOpen<T>(int? callId, string name = null) where T : Window =>
        string.IsNullOrEmpty(name)
           ? Application.Current.Windows.OfType<T>().FirstOrDefault()
           : Application.Current.Windows.OfType<T>().FirstOrDefault(w => w.Name.Equals(name) && ((VideoWindowViewModel)w.DataContext).CallId == callId);
                    
        /// <summary>
        /// True when at least one open window is of type T; it reads Application.Current.Windows,
        /// which WPF allows only on the UI thread.
        /// </summary>
        public static bool IsWindowOpen<T>() where T : Window
        {

            var counter = Application.Current.Windows.OfType<T>();

            if (counter.Count() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The lookup uses Window as T, so any window type with the matching Name qualifies; any
        /// exception during the lookup is ignored, leaving videoview null so that a new video
        /// window opens.
        /// </summary>
        private void ShowVideo(object call)
        {
          
            // as int? unboxes a boxed int and yields null for null or any other type, e.g. the
            // string "7" gives null.
            var callId = call as int?;

            Window videoview = null;

            try
            {
                videoview = IsWindowOpen<Window>(callId, nameof(VideoWindowHolder));
            }
            catch (Exception )
            {
            }
            
            

            if (videoview != null)
            {
                videoview.Focus();
                return;
            }
            

            // callId may be null and is passed on unchanged; nameof(VideoWindowHolder) is both the
            // host window name here and the Name the lookup above compares.
            var p = new DialogParameters { { "callId", callId } };

            _dialogService.Show(nameof(VideoWindow), p, r =>
           {

               switch (r.Result)
               {
                   case ButtonResult.New:

                       break;
                   case ButtonResult.OK:

                       break;
                   case ButtonResult.Cancel:

                       break;


                   default:
                       break;
               }

           }, nameof(VideoWindowHolder));
        }

        /// <summary>
        /// Non-modal About screen in the AboutWindow host, with empty parameters.
        /// </summary>
        private void ShowAbout()
        {
            DialogParameters p = new DialogParameters { };

            _dialogService.Show(nameof(AboutScreen), p, r =>
            {
                switch (r.Result)
                {
                    case ButtonResult.OK:
                        break;

                    default:
                        break;
                }
            }, nameof(AboutWindow));
        }
    }
}
