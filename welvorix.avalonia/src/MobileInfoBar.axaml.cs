/*
 * Runs drawer, accounts and voicemail commands on the InfoBarViewModel in DataContext from three
 * buttons. A pointer press runs the command at once and records the time. The Click that follows
 * within 600 ms is then dropped, so each press runs once. On Android, a tunnel-phase handler on
 * the bar hit-tests the buttons itself before they get the press.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

public partial class MobileInfoBar : UserControl
{
    public const double AndroidBaseHeight = 56.0;
    /// <summary>
    /// Example: a press at tick 1000 makes a Click at 1400 ignored (400 &lt; 600), while a Click at
    /// 1600 runs.
    /// </summary>
    private const int SyntheticClickSuppressionMs = 600;
    private long _lastPointerCommandTick;

    public MobileInfoBar()
    {
        InitializeComponent();
    }

    private void MenuButton_OnClick(object? sender, RoutedEventArgs e)
    {
        // Drops the Click raised by a press that already ran this command.
        if (ShouldIgnoreSyntheticClick())
        {
            return;
        }

        ExecuteInfoBarCommand(vm => vm.ToggleDrawerCommand.Execute());
    }

    private void MenuButton_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // The tick is recorded first so this press's own Click is suppressed.
        MarkPointerCommand();
        ExecuteInfoBarCommand(vm => vm.ToggleDrawerCommand.Execute());
        e.Handled = true;
    }

    private void AccountsButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (ShouldIgnoreSyntheticClick())
        {
            return;
        }

        ExecuteInfoBarCommand(vm => vm.NavigateToAccountsCommand.Execute());
    }

    private void AccountsButton_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        MarkPointerCommand();
        ExecuteInfoBarCommand(vm => vm.NavigateToAccountsCommand.Execute());
        e.Handled = true;
    }

    private void VoicemailButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (ShouldIgnoreSyntheticClick())
        {
            return;
        }

        ExecuteInfoBarCommand(vm => vm.NavigateToVoicemailCommand.Execute());
    }

    private void VoicemailButton_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        MarkPointerCommand();
        ExecuteInfoBarCommand(vm => vm.NavigateToVoicemailCommand.Execute());
        e.Handled = true;
    }

    private void MobileInfoBar_OnPointerPressedTunnel(object? sender, PointerPressedEventArgs e)
    {
        // Other platforms leave presses to the buttons' own handlers.
        if (!OperatingSystem.IsAndroid())
        {
            return;
        }

        var point = e.GetPosition(this);
        // Buttons are tried in order, and the first whose area contains the point runs its
        // command.
        if (TryRunHitCommand(MenuButton, point, vm => vm.ToggleDrawerCommand.Execute()) ||
            TryRunHitCommand(AccountsButton, point, vm => vm.NavigateToAccountsCommand.Execute()) ||
            TryRunHitCommand(VoicemailButton, point, vm => vm.NavigateToVoicemailCommand.Execute()))
        {
            // Handling the press in the tunnel phase stops the buttons' ordinary handlers from
            // running the command again.
            e.Handled = true;
        }
    }

    private void MarkPointerCommand()
    {
        _lastPointerCommandTick = Environment.TickCount64;
    }

    private bool ShouldIgnoreSyntheticClick()
    {
        return Environment.TickCount64 - _lastPointerCommandTick < SyntheticClickSuppressionMs;
    }

    private bool TryRunHitCommand(Control? control, Point point, Action<InfoBarViewModel> execute)
    {
        // Hidden or disabled buttons never catch a press.
        if (control is null || !control.IsVisible || !control.IsEnabled)
        {
            return false;
        }

        var origin = control.TranslatePoint(new Point(0, 0), this);
        if (origin is null)
        {
            return false;
        }

        // Example: origin (200,0) with size 48x56 contains (220,30) but not (260,30).
        var bounds = new Rect(origin.Value, control.Bounds.Size);
        if (!bounds.Contains(point))
        {
            return false;
        }

        MarkPointerCommand();
        ExecuteInfoBarCommand(execute);
        return true;
    }

    private void ExecuteInfoBarCommand(Action<InfoBarViewModel> execute)
    {
        // Any other DataContext, null included, makes the command a no-op.
        if (DataContext is InfoBarViewModel vm)
        {
            execute(vm);
        }
    }
}
