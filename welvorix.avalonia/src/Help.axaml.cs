/*
 * Once loaded, this control places the view registered as "WebHelp" into a Prism region chosen by
 * platform: MasterDetailView on Android or iOS, SettingsDetailView elsewhere. It also turns a
 * picked help link in its list into a command on its view model. The region manager comes from the
 * constructor and is used only when the control loads.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Prism.Navigation.Regions;
using System;
using System.Linq;
#pragma warning disable CS8602
#pragma warning disable CS8622

namespace welvorix.avalonia;

public partial class Help : UserControl
{
    IRegionManager _regionManager;

    public Help(IRegionManager regionManager)
    {
        _regionManager = regionManager;
        InitializeComponent();

        Loaded += Help_Loaded;
        Unloaded += Help_Unloaded;
    }

    private void Help_Loaded(object? sender, EventArgs e)
    {
        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
        {
            // Unregister from MasterDetailView if currently registered
            var settingsDetailRegion = _regionManager.Regions["MasterDetailView"];
            // Only the first view whose type name is WebHelp is removed before registering again,
            // and this repeats on every load.
            var existingView = settingsDetailRegion.Views.FirstOrDefault(v => v.GetType().Name == "WebHelp");
            if (existingView != null)
            {
                settingsDetailRegion.Remove(existingView);
            }

            _regionManager.RegisterViewWithRegion("MasterDetailView", "WebHelp");
        } else
        {
            // Unregister from SettingsDetailView if currently registered
            var settingsDetailRegion = _regionManager.Regions["SettingsDetailView"];
            var existingView = settingsDetailRegion.Views.FirstOrDefault(v => v.GetType().Name == "WebHelp");
            if (existingView != null)
            {
                settingsDetailRegion.Remove(existingView);
            }

            _regionManager.RegisterViewWithRegion("SettingsDetailView", "WebHelp");
        }
    }

    private void Help_Unloaded(object? sender, EventArgs e)
    {
    }

    private void ListBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Requiring added items skips deselection events, including the one raised when
        // SelectedItem is cleared below.
        if (sender is Avalonia.Controls.ListBox listBox && e.AddedItems.Count > 0)
        {
            // DataContext must be a HelpViewModel for the cast to succeed. Non-link items run no
            // command but are still deselected.
            if (e.AddedItems[0] is welvorix.core.HelpLink item)
            {
                ((HelpViewModel)DataContext).OpenHelpLinkCommand?.Execute(item);
            }
            // Deselect after handling
            listBox.SelectedItem = null;
        }
    }

}
