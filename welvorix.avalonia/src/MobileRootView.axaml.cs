/*
 * Mobile root control that loads its XAML, keeps the injected Prism region manager and hooks
 * visual-tree attachment, with a helper that shows "MobileMainView" in the "RootView" region.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Prism.Events;
using Prism.Navigation.Regions;

namespace welvorix.avalonia;

public partial class MobileRootView : UserControl
{
    /// <summary>
    /// Injected region manager, used by CheckAndNavigateCallScreen to reach the "RootView" region.
    /// </summary>
    private IRegionManager _regionManager;

    public MobileRootView(IRegionManager regionManager, IEventAggregator ea)        // Constructor will be invoked via parameter injection
    {
        InitializeComponent();
        _regionManager = regionManager;
        this.AttachedToVisualTree += MobileRootView_AttachedToVisualTree;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
    private void MobileRootView_AttachedToVisualTree(object? sender, Avalonia.VisualTreeAttachmentEventArgs e)
    {
    }

    /// <summary>
    /// Registration runs first so the region can resolve the view when navigation is requested
    /// right after.
    /// </summary>
    private void CheckAndNavigateCallScreen()
    {
        // Register MobileMainView with the RootView region.
        _regionManager.RegisterViewWithRegion("RootView", "MobileMainView");
        // Navigate to the MainView
        _regionManager.RequestNavigate("RootView", "MobileMainView");
    }

}
