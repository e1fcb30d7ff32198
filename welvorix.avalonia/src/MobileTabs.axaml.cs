/*
 * Tab bar control that, when constructed, resolves services from the Prism container and
 * subscribes to the keypad and contacts checked-state events. On Android it also starts the
 * background service when setup is complete and the service is not already running.
 */
using System;
using Avalonia;
using welvorix.services.interfaces;
using Avalonia.Controls;
using Avalonia.Media;
using System.Reflection;
using System.Linq;
using welvorix.core;
using Avalonia.Layout;
using Prism.Ioc;
using Prism.Events;
using System.ComponentModel;

namespace welvorix.avalonia
{
    public partial class MobileTabs : UserControl
    {
        /// <summary>
        /// Assigned only on Android, so it stays null on other platforms.
        /// </summary>
        ISettingsService? _settings;
        public MobileTabs()
        {
            InitializeComponent();
            var _container = ContainerLocator.Container;
            var _eventAggregator = _container.Resolve<IEventAggregator>();

            // ThreadOption.UIThread runs the handler on the UI thread whichever thread publishes
            // the event.
            _eventAggregator.GetEvent<SetCheckedStateKeypadEvent>()
                .Subscribe(SetCheckedKeypad, ThreadOption.UIThread);

            _eventAggregator.GetEvent<SetCheckedStateContactsEvent>()
                .Subscribe(SetCheckedContacts, ThreadOption.UIThread);

            if (OperatingSystem.IsAndroid())
            {
                var android = _container.Resolve<IAndroidService>();
                var mainActivity = _container.Resolve<IMainActivityProvider>();
                var notification = _container.Resolve<IAndroidNotification>();

                _settings = _container.Resolve<ISettingsService>();
                // A null or empty Config gives a null config here, which skips the service start
                // below.
                var config = _settings.Config?.FirstOrDefault();

                var perm = _container.Resolve<IPermissions>();
                var result = mainActivity.IsServiceRunning();

                // All four conditions must hold: the config exists and is initialised, no
                // permission is missing, and the service is not running.
                if (config != null && config.initialised && !perm.CheckAnyPermissionNotGranted() && !mainActivity.IsServiceRunning())
                    android.StartService(); //restart if not running and all prefs completed.
            }
        }

        private void SetCheckedKeypad() { }
        private void SetCheckedContacts() { }
    }
}
