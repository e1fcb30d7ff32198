/*
 * Code-behind for a messaging view that turns message taps, list selections and search typing into
 * commands on its MessagingViewModel data context. Once loaded, it also registers two detail views
 * with the "MasterDetailView" region. The region manager comes through the second constructor, and
 * only that constructor subscribes to Loaded.
 */
using System;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Input;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

public partial class Messaging : UserControl
{
    private IRegionManager _regionManager;
    
    // The XAML loader needs a public parameterless constructor; the app builds the view through the one below.
    public Messaging() => InitializeComponent();

    public Messaging(IRegionManager regionManager)
    {
        _regionManager = regionManager;
        InitializeComponent();
        Loaded += MessagingTablet_Loaded;
    }

    private void MessagingTablet_Loaded(object sender, EventArgs e)
    {
        _regionManager.RegisterViewWithRegion("MasterDetailView", "MessageDetail");
        _regionManager.RegisterViewWithRegion("MasterDetailView", "NewMessage");
    }

    private void StackPanelItem_OnTapped(object sender, TappedEventArgs e)
    {
        Control control = (Control)e.Source;
        
        // Climbs from the tapped element to its nearest Grid ancestor, whose DataContext holds the
        // tapped message summary.
        while(control is not Grid) 
            control = (Control)control.Parent;

        if (control.DataContext is MessageSummary message)
        {
            ((MessagingViewModel)DataContext).SelectedItemChangedCommand.Execute(message);
        }
    }

    private void MessageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox listBox)
        {
            // Only the first newly added item is forwarded to the view model.
            var selectedItems = e.AddedItems;
            if (selectedItems?.Count > 0)
            {
                var message = selectedItems[0] as MessageSummary;
                if (message != null)
                {
                    if (DataContext is MessagingViewModel viewModel)
                    {
                        viewModel.SelectedItemChangedCommand.Execute(message);
                    }
                }
                // Clearing the selection lets the same message be picked again. The
                // SelectionChanged raised by this clear has no added items, so the count check
                // skips it.
                listBox.SelectedItem = null;
            }
        }
    }

    /// <summary>
    /// The command runs on every text change with the box's current text.
    /// </summary>
    private void SearchMessage_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            ((MessagingViewModel)DataContext)?
                .FilterChangedCommand.Execute(((TextBox) e.Source!).Text);
        }
    }
}
