/*
 * Code-behind for a tablet dial pad that sets up an in-call region, follows view-mode changes and
 * forwards input to DialPadViewModel. The constructor stores the region manager, builds the XAML
 * and defers region wiring to the first Loaded event. View-mode notifications are applied to
 * DialerGrid on the UI thread. Key, text and button handlers read DataContext as DialPadViewModel
 * and run its commands.
 */
using System;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using welvorix.business;


namespace welvorix.avalonia;

public partial class DialPadTablet : UserControl
{
    private IRegionManager _regionManager;
    
    public DialPadTablet(IRegionManager regionManager, IEventAggregator ea)
    {
        _regionManager = regionManager;
        
        InitializeComponent(true);
        this.Loaded += DialpadTablet_Loaded;
        
        // ThreadOption.UIThread makes sure UpdateViewMode changes DialerGrid layout on the UI
        // thread, even when the event is published from another thread.
        ea.GetEvent<ViewModeNotification>().Subscribe(UpdateViewMode, ThreadOption.UIThread);
    }
    
    private void UpdateViewMode(string mode)
    {
        ViewModeChange.HandleViewMode(DialerGrid, mode);
    }

    private void DialpadTablet_Loaded(object sender, EventArgs e)
    {
        // Unsubscribing first means that if the control is loaded again, the region is not set up
        // a second time and the two views are not registered twice.
        this.Loaded -= DialpadTablet_Loaded;
        // register the class instance with this view
        RegionManager.SetRegionManager(DialpadIncallView, this._regionManager); 
  
        // name the region hosted by this view
        RegionManager.SetRegionName(DialpadIncallView, "DialpadIncallView");

        // register each view with the region, providing the unique control name
        _regionManager.RegisterViewWithRegion("DialpadIncallView", "InCallScreenEmpty");
        _regionManager.RegisterViewWithRegion("DialpadIncallView", "MultiInCallScreenTablet");
    }

    private void DialPadText_OnDoubleTapped(object? sender, TappedEventArgs e)
    {
        // Assumes DataContext is a DialPadViewModel.
        var vm = (DialPadViewModel)this.DataContext;
        vm.HideShowRecentsListCommand.Execute();
    }

    private void DialText_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            var dpvm = (DialPadViewModel)this.DataContext;
            var num = dpvm?.DialNum;

            if (dpvm == null)
            {
                return;
            }
           
            // Places a call with "Voice" as the command parameter.
            dpvm.MakeCallCommand.Execute("Voice");
        }
    }
    
    /// <summary>
    /// For example, "+1 (555) 010-0100" passes every check, while "555a" is rejected at 'a'.
    /// </summary>
    private static bool IsAllowedDialChar(char c)
    {
        // digits, plus, hash, star, and common punctuation
        return (c >= '0' && c <= '9') ||
               c == '+' || c == '*' || c == '#' ||
               c == '-' || c == ' ' || c == '(' ||
               c == ')' || c == '.';
    }
    
    // Handle Enter key to place call
    private void DialNumberBox_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            if (this.DataContext is DialPadViewModel dpvm)
            {                
                dpvm.MakeCallCommand.Execute("Voice");
                // Marking Enter handled stops the key from going further up the visual tree.
                e.Handled = true;
            }
        }
    }
    
    // Validate text input to allow only digits and common dialing chars
    private void DialNumberBox_OnTextInput(object? sender, TextInputEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text))
            return;

        // If any character is not allowed, mark handled (prevents typing)
        foreach (var ch in e.Text)
        {
            // A single bad character rejects the whole input chunk, so pasting "12a" inserts
            // nothing, not even "12".
            if (!IsAllowedDialChar(ch))
            {
                e.Handled = true;
                return;
            }
        }
    }
    
    private void Backspace_Click(object? sender, RoutedEventArgs e)
    {
        // forward to the viewmodel release command
        if (this.DataContext is DialPadViewModel dpvm)
        {
            dpvm.BackspaceReleasedCommand?.Execute();
        }
    }
    
    private void ZeroButton_Click(object? sender, RoutedEventArgs e)
    {
        if (this.DataContext is DialPadViewModel dpvm)
        {
            // One click runs both the press and the release commands, passing "0".
            dpvm.ZeroBtnPressedCommand?.Execute("0");
            dpvm.ZeroBtnReleasedCommand?.Execute();
        }
    }
}
