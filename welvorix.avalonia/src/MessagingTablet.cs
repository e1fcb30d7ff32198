/*
 * Code-behind for a tablet messaging view. When built with a region manager and event aggregator,
 * it hosts a detail region on load with three registered views, and applies view-mode
 * notifications to the grid. Left presses on message items and search-box edits are passed as
 * commands to a MessagingViewModel taken from DataContext.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.core;

namespace welvorix.avalonia
{
    public partial class MessagingTablet : UserControl
    {
        /// <summary>
        /// Set only by the injected constructor; the parameterless path leaves it null but never
        /// attaches the Loaded handler that reads it.
        /// </summary>
        private IRegionManager _regionManager;

        // The XAML loader needs a public parameterless constructor; the app builds the view through the one below.
        public MessagingTablet() => InitializeComponent();

        public MessagingTablet(IRegionManager regionManager, IEventAggregator ea)
        {
            _regionManager = regionManager;
            InitializeComponent();
            this.Loaded += MessagingTablet_Loaded;
            // UIThread delivery lets UpdateViewMode touch MessagingGrid safely even if the
            // notification is published from another thread.
            ea.GetEvent<ViewModeNotification>().Subscribe(UpdateViewMode, ThreadOption.UIThread);
        }

        private void UpdateViewMode(string mode) => ViewModeChange.HandleViewMode(MessagingGrid, mode);

        private void MessagingTablet_Loaded(object? sender, EventArgs e)
        {
            RegionManager.SetRegionManager(MessageDetailView, _regionManager);
            // This name must match the region string in the three RegisterViewWithRegion calls
            // below.
            RegionManager.SetRegionName(MessageDetailView, "MessageDetailView");
            _regionManager.RegisterViewWithRegion("MessageDetailView", "MessageDetailTablet");
            _regionManager.RegisterViewWithRegion("MessageDetailView", "NewMessageTablet");
            _regionManager.RegisterViewWithRegion("MessageDetailView", "MessageDetailEmpty");
        }

        private void MessageItem_OnPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            PointerPoint point = e.GetCurrentPoint((Control?)sender);
            // Other buttons return early without setting Handled, so the event keeps routing.
            if (point.Properties.IsLeftButtonPressed == false)
                return;
            if (sender is Control control && control.DataContext is MessageSummary message)
            {
                if (DataContext is MessagingViewModel viewModel)
                {
                    viewModel.SelectedItemChangedCommand.Execute(message);
                    // Handled is set only after the command runs; without a MessagingViewModel the
                    // press stays unhandled.
                    e.Handled = true;
                }
            }
        }

        private void SearchMessage_OnTextChanged(object? sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                // Unlike the press handler, this is a hard cast and throws if DataContext is null
                // or another type.
                var vm = (MessagingViewModel)DataContext!;
                vm.FilterChangedCommand.Execute(((TextBox)e.Source!).Text);
            }
        }
    }
}
