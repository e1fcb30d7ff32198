/*
 * Backs the screen shown when configuration fails. It supplies four colour brushes for the view, a
 * retry command and a ProgressValue flag for a progress indicator. The constructor reads
 * preferences and app configuration from the settings service, then picks the brushes. Retry asks
 * SIP provisioning to set up the configuration again and turns the progress flag on. The flag is
 * turned off when a ShowErrorMessageEvent arrives or when the view is navigated to.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using welvorix.business;
using welvorix.core;
using welvorix.dbcontext;
using welvorix.services.interfaces;
using welvorix.services;
using SkiaSharp;
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;

namespace welvorix.avalonia
{
    /// <summary>
    /// Prism region view model; the container supplies the services through the constructor.
    /// </summary>
    public class ConfigFailedViewModel : ViewModelBase
    {

        IParseService _parse = null;
        IEventAggregator _ea = null;
        ISettingsService _settingsService = null;
        IBackgroundService _backgroundservice = null;
        ISIPProvisioning _sipprovisioning = null;
        IAppConfiguration _appConfig = null;
        IRegionManager _regionManager;
        IStringResource _stringResource = null;
        Preferences _prefs = null;
        Config _config = null;

        private SolidColorBrush _signinTextColor;
        private SolidColorBrush _signinColor;
        private SolidColorBrush _provisioningTextColor;
        private SolidColorBrush _backgroundColor;

        /// <summary>
        /// Shared progress state: Retry sets it true, while ShowErrorMessage and OnNavigatedTo set
        /// it false.
        /// </summary>
        private bool progressValue;

        /// <summary>
        /// Built with no CanExecute delegate, so the command can always execute.
        /// </summary>
        public DelegateCommand RetryCommand { get; private set; }

        public SolidColorBrush SignInTextColor
        {
            get { return _signinTextColor; }
            set { SetProperty(ref _signinTextColor, value); }
        }

        public SolidColorBrush SignInColor
        {
            get { return _signinColor; }
            set { SetProperty(ref _signinColor, value); }
        }
        public SolidColorBrush ProvisioningTextColor
        {
            get { return _provisioningTextColor; }
            set { SetProperty(ref _provisioningTextColor, value); }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            set { SetProperty(ref _backgroundColor, value); }
        }

        public bool ProgressValue
        {
            get { return progressValue; }
            set { SetProperty(ref progressValue, value); }
        }

        public DelegateCommand ExitCommand { get; private set; }

        public ConfigFailedViewModel(ISettingsService settingsService, IBackgroundService backgroundService, IParseService parse, ISIPProvisioning sipprovisioning, IEventAggregator ea, IRegionManager regionManager, IStringResource stringResource)
        {

            _parse = parse;
            _settingsService = settingsService;
            _ea = ea;
            _sipprovisioning = sipprovisioning;
            _regionManager = regionManager;
            _backgroundservice = backgroundService;
            _stringResource = stringResource;

            // FirstOrDefault yields null when the collection is empty, so _prefs and _config may
            // be null.
            _prefs = _settingsService.UserPreferences.FirstOrDefault();
            _config = _settingsService.Config.FirstOrDefault();
            _appConfig = _settingsService.AppConfig();

            RetryCommand = new DelegateCommand(Retry);

            // ThreadOption.UIThread delivers the handler on the UI thread, so the PropertyChanged
            // raised by ProgressValue reaches bound controls there even if the event is published
            // from a background thread.
            _ea.GetEvent<ShowErrorMessageEvent>().Subscribe(ShowErrorMessage, ThreadOption.UIThread);

            ProgressValue = false;

            // Brushes are assigned only for session cloud builds; otherwise all four properties
            // stay null.
            if(_appConfig.SessionCloud())
            {
                BrushConverter bc = new BrushConverter();
                // Fallback brushes, used only in the configured branch below when a colour string
                // fails to parse.
                SolidColorBrush defaultbackgroundColor = SolidColorBrush.Parse("#000000");
                SolidColorBrush defaultSignInColor = SolidColorBrush.Parse("#00FF00");
                SolidColorBrush defaultprovisioningTextColor = SolidColorBrush.Parse("#FFFFFF");
                SolidColorBrush defaultSignInTextColor = SolidColorBrush.Parse("#FFFFFF");

                // The "SessionCloud" type gets a fixed palette. Any other type reads its four
                // colours from app configuration.
                if (_appConfig.SessionCloudType() == "SessionCloud")
                {
                    BackgroundColor = SolidColorBrush.Parse("#1470A3");
                    SignInColor = SolidColorBrush.Parse("#009900");
                    ProvisioningTextColor = SolidColorBrush.Parse("#FFFFFF");
                    SignInTextColor = SolidColorBrush.Parse("#FFFFFF");
                }
                else
                {
                    // Each colour has its own try block, so one bad value affects only that brush.
                    // For example, a malformed background string gives the default background
                    // while the other three still come from configuration.
                    try
                    {
                        BackgroundColor = SolidColorBrush.Parse(_appConfig.ProvisioningBackgroundColor());
                    }
                    catch (Exception ex)
                    {
                        BackgroundColor = defaultbackgroundColor;
                    }

                    try
                    {
                        SignInColor = SolidColorBrush.Parse(_appConfig.ProvisioningSignInColor());
                    }
                    catch (Exception ex)
                    {
                        SignInColor = defaultSignInColor;
                    }

                    try
                    {
                        ProvisioningTextColor = SolidColorBrush.Parse(_appConfig.ProvisioningTextColor());
                    }
                    catch (Exception ex)
                    {
                        ProvisioningTextColor = defaultprovisioningTextColor;
                    }

                    try
                    {
                        SignInTextColor = SolidColorBrush.Parse(_appConfig.ProvisioningSignInTextColor());
                    }
                    catch (Exception ex)
                    {
                        SignInTextColor = defaultSignInTextColor;
                    }
                }
            }
        }

        public IBackgroundService Service
        {
            get { return _backgroundservice; }
        }

        /// <summary>
        /// The message text is ignored. The only effect is clearing the progress flag after a
        /// failure is reported through the event aggregator.
        /// </summary>
        private void ShowErrorMessage(string MessageText)
        {
            ProgressValue = false;
        }

        private void Retry()
        {

            // Outside session cloud builds, retry does nothing and the progress flag stays as it
            // was.
            if (_appConfig.SessionCloud())
            {
                // Starts provisioning with empty strings, false flags and null values, then shows
                // progress. The flag stays on until an error event or navigation clears it.
                _sipprovisioning.SetupConfig("", "", false, false, null, null);
                ProgressValue = true;
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance on every navigation to the view instead of
        /// creating a new one.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext) { return true; }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Because the instance is reused, this clears any progress left from an earlier retry
            // each time the view is shown.
            ProgressValue = false;
        }

    }

}
