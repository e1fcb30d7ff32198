/*
 * Code-behind for a screen that shows several calls at once. It forwards previous/next buttons and
 * avatar taps to MultiInCallList, and turns digit key presses in a text box into DTMF commands on
 * the InCallScreenViewModel. It also clears any explicit size so the screen stretches to fill its
 * host. That layout reset runs on load and again on every AppInForeground event. On iOS, loading
 * also schedules a delayed reflective call that dismisses a push flash mask.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using System;
using Prism.Events;
using Prism.Ioc;
using System.Reflection;
using System.Linq;
using Avalonia.Threading;
using System.Threading.Tasks;
using welvorix.core;
using welvorix.services.interfaces;
using System.Runtime.InteropServices;

namespace welvorix.avalonia;

public partial class MultiInCallScreen : UserControl
{
    public MultiInCallScreen()
    {
        InitializeComponent();

        Loaded += MultiInCallScreen_Loaded;

        try
        {
            // ThreadOption.UIThread makes OnAppInForeground run on the UI thread, which the layout
            // properties it touches require. If resolving or subscribing fails, the screen still
            // works but never resets on foreground.
            var ea = ContainerLocator.Container.Resolve<IEventAggregator>();
            ea.GetEvent<AppInForeground>().Subscribe(OnAppInForeground, ThreadOption.UIThread);
        }
        catch
        {
            // EventAggregator may not be registered or accessible here
        }
    }

    public void Next(object? source, RoutedEventArgs args)
    {
        MultiInCallList.Next();
    }

    public void Previous(object? source, RoutedEventArgs args)
    {
        MultiInCallList.Previous();
    }

    private void MultiInCallScreen_Loaded(object? sender, EventArgs e)
    {
        try
        {
            // Closes the navigation drawer if it is open when the screen appears. If the view
            // model cannot be resolved, load continues as normal.
            var drawerViewModel = ContainerLocator.Container.Resolve<DrawerViewModel>();
            if (drawerViewModel.IsDrawerOpen == true)
            {
                drawerViewModel.IsDrawerOpen = false;
            }
        }
        catch
        {
            // Drawer view model may not be available in all contexts
        }

        ScheduleLayoutReset("loaded");
        DismissIosPushFlashMaskWhenRendered();
    }

    private void DismissIosPushFlashMaskWhenRendered()
    {
        if (!OperatingSystem.IsIOS())
        {
            return;
        }

        Dispatcher.UIThread.Post(() =>
        {
            // The 1200 ms wait runs on a pool thread so the UI thread is not blocked. The call
            // itself is then marshalled back to the UI thread at Render priority.
            _ = Task.Run(async () =>
            {
                await Task.Delay(1200);

                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    try
                    {
                        // The AppDelegate type is looked up by name across every loaded assembly.
                        // If no assembly defines it, or it lacks a static
                        // DismissPushFlashMask(string), the null-conditional calls make this a
                        // no-op.
                        var appDelegateType = AppDomain.CurrentDomain
                            .GetAssemblies()
                            .Select(a => a.GetType("welvorix.avalonia.iOS.AppDelegate", false))
                            .FirstOrDefault(t => t != null);
                        var method = appDelegateType?.GetMethod(
                            "DismissPushFlashMask",
                            new[] { typeof(string) });
                        method?.Invoke(null, new object[] { "MultiInCallScreen rendered" });
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Dismiss iOS push flash mask failed: " + ex.Message);
                    }
                }, DispatcherPriority.Render);
            });
        }, DispatcherPriority.Render);
    }

    private void OnAppInForeground()
    {
        // A null VisualRoot means the control is not attached to a window, so there is nothing to
        // lay out.
        if (VisualRoot == null)
        {
            return;
        }

        ScheduleLayoutReset("foreground");
    }

    private void ScheduleLayoutReset(string reason)
    {
        // The reset runs once now and three more times: at Loaded priority, at Render priority,
        // and 150 ms later. A size applied by a later layout pass is therefore overwritten again.
        // Each run logs its stage, for example "foreground:render".
        ResetExplicitLayout(reason);

        Dispatcher.UIThread.Post(() => ResetExplicitLayout(reason + ":loaded"), DispatcherPriority.Loaded);
        Dispatcher.UIThread.Post(() => ResetExplicitLayout(reason + ":render"), DispatcherPriority.Render);

        _ = Task.Run(async () =>
        {
            await Task.Delay(150);
            await Dispatcher.UIThread.InvokeAsync(() => ResetExplicitLayout(reason + ":delayed"), DispatcherPriority.Render);
        });
    }

    private void ResetExplicitLayout(string reason)
    {
        try
        {
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
            VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;
            // In Avalonia, NaN means no explicit size and PositiveInfinity removes the maximum.
            // Together with Stretch, the control takes all the space its parent offers.
            Width = double.NaN;
            Height = double.NaN;
            MaxWidth = double.PositiveInfinity;
            MaxHeight = double.PositiveInfinity;

            // The same reset is applied to the named root element when it exists, and both are
            // re-measured.
            if (CallLayoutRoot is { } root)
            {
                root.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
                root.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;
                root.Width = double.NaN;
                root.Height = double.NaN;
                root.MaxWidth = double.PositiveInfinity;
                root.MaxHeight = double.PositiveInfinity;
                root.InvalidateMeasure();
                root.InvalidateArrange();
            }

            InvalidateMeasure();
            InvalidateArrange();
            Console.WriteLine("MultiInCallScreen layout reset: " + reason);
        }
        catch (Exception ex)
        {
            Console.WriteLine("MultiInCallScreen layout reset failed: " + ex.Message);
        }
    }

    private void AvatarTapped(object sender, Avalonia.Input.TappedEventArgs e)
    {
        var control = (Control)e.Source!;

        // Walks up from the tapped element to the first Border, which may be the element itself.
        // That Border's DataContext carries the call group to select.
        while (control is not Border)
        {
            control = (Control)control.Parent!;
        }

        if (control.DataContext is CallCollection calls)
        {
            MultiInCallList.SelectedItem = calls;
        }
    }

    private void DTMF_KeyDown(object sender, KeyEventArgs e)
    {
        var tb = (TextBox)e.Source!;
        var call = (CallDisplayInfo)tb.DataContext!;
        var viewModel = (InCallScreenViewModel)DataContext!;

        // Only digit keys map to a non-empty string, so every other key is ignored. For example,
        // D5 and NumPad5 both send "5" together with the call bound to the text box.
        if (KeyHelper(e.Key) != "")
        {
            viewModel.DTMFKeyCommand.Execute(new object[] { call, KeyHelper(e.Key) });
        }
    }

    private void DTMF_KeyReleased(object sender, KeyEventArgs e)
    {
        var viewModel = (InCallScreenViewModel)DataContext!;
        // Key release is forwarded for every key, not only digits.
        viewModel.DTMFKeyReleasedCommand.Execute();
    }

    /// <summary>
    /// Maps top-row and numeric-keypad digits to the same character. All other keys map to an empty
    /// string.
    /// </summary>
    private static string KeyHelper(Key key)
    {
        return key switch
        {
            Key.NumPad0 or Key.D0 => "0",
            Key.NumPad1 or Key.D1 => "1",
            Key.NumPad2 or Key.D2 => "2",
            Key.NumPad3 or Key.D3 => "3",
            Key.NumPad4 or Key.D4 => "4",
            Key.NumPad5 or Key.D5 => "5",
            Key.NumPad6 or Key.D6 => "6",
            Key.NumPad7 or Key.D7 => "7",
            Key.NumPad8 or Key.D8 => "8",
            Key.NumPad9 or Key.D9 => "9",
            _ => "",
        };
    }
}
