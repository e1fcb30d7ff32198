using System;
using Avalonia.Data;
using NetSparkleUpdater;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// Base class for navigable view models. Every navigation check tells listeners whether the
    /// target is a detail view or a master view.
    /// </summary>
    public class ViewModelBase : BindableBase, INavigationAware
    {
        public ViewModelBase()
        {

        }

        private String _title = string.Empty;

        /// <summary>
        /// Gets the title for display
        /// </summary>
        public String Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// called when navigating here to determine if this request can be handled
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // This always returns true, so Prism reuses an existing view instance for the
            // navigation. The mode event is raised as a side effect of the check.
            return OnNavigatingTo(navigationContext);
        }

        /// <summary>
        /// called to notify that we are navigating from this view model and will allow the view model to do clean up procedures
        /// </summary>
        /// <param name="navigationContext"></param>
        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// called to notify that we are navigating to this view model
        /// </summary>
        /// <param name="navigationContext"></param>
        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// called to notify that we are navigating to this view 
        /// used for filtering navigation
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public virtual bool OnNavigatingTo(NavigationContext navigationContext)
        {
            // The full original URI text is compared, so a URI carrying a query or extra path does
            // not match and publishes "MasterMode".
            string cur_uri = navigationContext.Uri.OriginalString;

            // The names listed here are detail-pane views. Any other name, including a new view
            // not added to this list, publishes "MasterMode".
            if (cur_uri == "RecentsDetailTablet"
                || cur_uri == "DisplayContactTablet"
                || cur_uri == "ContactsDetailTablet"
                || cur_uri == "SIPAccountsTablet"
                || cur_uri == "AdvancedTablet"
                || cur_uri == "DialPlanTablet"
                || cur_uri == "Devices"
                || cur_uri == "AlertsAndSounds"
                || cur_uri == "SIPLog"
                || cur_uri == "AlertsAndSoundsTablet"
                || cur_uri == "Help"
                || cur_uri == "About"
                || cur_uri == "AudioCodecs"
                || cur_uri == "VideoCodecs"
                || cur_uri == "PreferencesScreenTablet"
                || cur_uri == "Devices"
                || cur_uri == "ShortcutKeys"
                || cur_uri == "SIPDetailTablet"
                || cur_uri == "EditRuleTablet"
                || cur_uri == "EditShortcutKey"
                || cur_uri == "SIPLoginTablet"
                || cur_uri == "InCallScreenTablet"
                || cur_uri == "IncomingCall"
                || cur_uri == "MultiInCallScreenTablet"
                || cur_uri == "EditContactTablet"
                || cur_uri == "NewMessageTablet"
                || cur_uri == "AddXmppBuddyView"
                || cur_uri == "AddSipBuddyView"
                || cur_uri == "AddFavoriteView"
                || cur_uri == "ContactPickerView"
                || cur_uri == "DetailFavoriteView"
                || cur_uri == "BuddyTypePickerView" 
                || cur_uri == "MessageDetailTablet"
                || cur_uri == "MessageDetailEmpty"
                || cur_uri == "XmppDetailTablet"
                || cur_uri == "XmppDetail")
            {
                // The aggregator is resolved from the global container on every call because none
                // is injected. The container must therefore be initialised before any navigation.
                Prism.Ioc.ContainerLocator.Container.Resolve<Prism.Events.IEventAggregator>()
                    .GetEvent<ViewModeNotification>()
                    .Publish("DetailMode");
            }
            else
            {
                Prism.Ioc.ContainerLocator.Container.Resolve<Prism.Events.IEventAggregator>()
                    .GetEvent<ViewModeNotification>()
                    .Publish("MasterMode");
            }
              
            return true;
        }
    }
}
