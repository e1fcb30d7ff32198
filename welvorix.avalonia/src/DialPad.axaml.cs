/*
 * Code-behind for the dial pad view that forwards taps, key presses, text changes and button
 * clicks to the DialPadViewModel found in DataContext, and does nothing when DataContext is not
 * that type. Contact picks from the item template and from the list selection both end in
 * ContactSelectedCommand. The zero button is handled separately: pointer press and release
 * handlers drive the zero commands and record the press in _zeroPointerDown, which the shared
 * digit click handler reads to decide whether it must act on zero itself.
 */
using Avalonia.Controls;
using welvorix.core;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prism.Navigation.Regions;
using welvorix.services;
using welvorix.business;

namespace welvorix.avalonia;

public partial class DialPad : UserControl
{
    private IRegionManager _regionManager;
    /// <summary>
    /// Set true on a pointer press of the zero button and false on its release; DialDigit_Click
    /// reads it to decide whether zero still needs handling.
    /// </summary>
    private bool _zeroPointerDown;
    private Button ZeroButton => this.FindControl<Button>("ZeroButton")!;

    public DialPad(IRegionManager regionManager)
    {
        this._regionManager = regionManager;

        InitializeComponent();

        Loaded += Dialpad_Loaded;
        // Registered with handledEventsToo so these handlers still run when the button has already
        // marked the pointer events as handled.
        ZeroButton.AddHandler(PointerPressedEvent, Zero_PointerPressed, handledEventsToo: true);
        ZeroButton.AddHandler(PointerReleasedEvent, Zero_PointerReleased, handledEventsToo: true);
    }

    private void Dialpad_Loaded(object? sender, EventArgs e)
    {
    }

    private void Item_OnTapped(object? sender, TappedEventArgs e)
    {
        // The tap source may be any element inside a contact item, so the loop climbs parents to
        // the enclosing StackPanel, whose DataContext holds the contact.
        Control source = (Control)e.Source;

        while (source is not StackPanel)
            source = (Control)source.Parent;

        if (source.DataContext is not PersonModel contact)
            return;

        // Item taps and list selection both reach the same command, so either way of picking a
        // contact behaves the same.
        DialPadViewModel? dialPadViewModel = DataContext as DialPadViewModel;
        dialPadViewModel?.ContactSelectedCommand.Execute(contact);
    }
    
    private void MessageContactsList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is not ListBox listBox)
            return;

        // Only the first newly added item is used; a change that only removes items adds none and
        // returns here.
        IList? items = e.AddedItems;
        if (items == null || items.Count == 0) 
            return;

        if (items[0] is PersonModel contact)
        {
            DialPadViewModel? dialPadViewModel = DataContext as DialPadViewModel;
            dialPadViewModel?.ContactSelectedCommand.Execute(contact);
        }

        // Clearing the selection lets the same contact be picked again, since reselecting an
        // already selected item would not raise SelectionChanged.
        listBox.SelectedItem = null;
    }

    private void DialPadText_OnDoubleTapped(object? sender, TappedEventArgs e)
    {
        DialPadViewModel? dialPadViewModel = DataContext as DialPadViewModel;
        dialPadViewModel?.HideShowRecentsListCommand.Execute();
    }

    private void DialText_OnKeyDown(object? sender, KeyEventArgs e)
    {  
        if (e.Key == Key.Enter)
        {
            DialPadViewModel? dialPadViewModel = DataContext as DialPadViewModel;
            // Enter places a voice call with whatever number the view model currently holds.
            if(dialPadViewModel != null)
                dialPadViewModel.MakeCallCommand.Execute("Voice");
        }
    }

    private void PhoneNum_OnPointerMoved(object? sender, PointerEventArgs e)
    {
        // Moving the pointer over the number field shows the contacts list, but only while the
        // command allows it.
        DialPadViewModel? dialPadViewModel = DataContext as DialPadViewModel;
        if (dialPadViewModel != null)
            if (dialPadViewModel.ShowContactsCommand?.CanExecute() == true)
                dialPadViewModel.ShowContactsCommand?.Execute();
    }

    private void PhoneNum_OnTextChanged(object sender, global::Avalonia.Controls.TextChangedEventArgs e)
    {
        // Each text change also shows the contacts list when the command allows it.
        DialPadViewModel? dialPadViewModel = DataContext as DialPadViewModel;
        if (dialPadViewModel != null)
            if (dialPadViewModel.ShowContactsCommand?.CanExecute() == true)
                dialPadViewModel.ShowContactsCommand?.Execute();
    }

    private void Backspace_Click(object? sender, RoutedEventArgs e)
    {
        var viewModel = DataContext as DialPadViewModel;
        viewModel?.BackspaceReleasedCommand?.Execute();
    }

    private void DialDigit_Click(object? sender, RoutedEventArgs e)
    {
        var viewModel = DataContext as DialPadViewModel;
        if (viewModel == null) return;

        var button = sender as AccessibleButton;
        
        // Get the digit from the button's CommandParameter
        var digit = button?.CommandParameter as string;
        // Buttons with no string CommandParameter, or an empty one, are ignored.
        if (string.IsNullOrEmpty(digit)) return;

        // A pointer click on zero is served by the press and release handlers, so the click itself
        // does nothing here unless it comes without a pointer press (automation or keyboard);
        // otherwise zero would be acted on twice.
        if (digit == "0")
        {
            // 0 is special - emits tone on press, stops on release
            // Automation and keyboard invocations have no press and release, so just emit the tone briefly
            if (button?.IsInvokingFromAutomation == true || !_zeroPointerDown)
            {
                // Press and release run back to back, so a tone that started is stopped right away
                // instead of waiting for a release that never comes.
                viewModel.ZeroBtnPressedCommand?.Execute("0");
                viewModel.ZeroBtnReleasedCommand?.Execute();
            }
        }
        else
        {
            // Regular digit - append and play tone
            viewModel.ProcessDialCommand?.Execute(digit);
        }
    }

    /// <summary>
    /// Starts zero's press behaviour as soon as the pointer goes down; the release handler ends it.
    /// </summary>
    private void Zero_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        _zeroPointerDown = true;
        var viewModel = DataContext as DialPadViewModel;
        viewModel?.ZeroBtnPressedCommand?.Execute("0");
    }

    private void Zero_PointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // Cleared before the release command so a later click sees zero as no longer held.
        _zeroPointerDown = false;
        var viewModel = DataContext as DialPadViewModel;
        viewModel?.ZeroBtnReleasedCommand?.Execute();
    }
}
