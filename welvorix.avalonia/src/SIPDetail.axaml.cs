/*
 * Keeps the account text boxes of a form visible above an on-screen keyboard. Focus on any of
 * seven named boxes, or a click on a matching proxy control that focuses one, leads to a routine
 * that scrolls the form's scroll viewer. That routine runs at once, again at input priority, and
 * twice more after delays, so later layout changes are also caught.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;

namespace welvorix.avalonia;

public partial class SIPDetail : UserControl
{
    /// <summary>
    /// Height kept free at the bottom of the scroll viewer for the keyboard. A box whose bottom
    /// lies lower than the viewer height minus this value gets scrolled up.
    /// </summary>
    private const double KeyboardClearance = 420;
    private const double FocusedFieldTopPadding = 120;

    public SIPDetail()
    {
        InitializeComponent();
        // The final true means focus still arrives when a child has marked the event handled. With
        // both tunnel and bubble the handler can run twice per focus, which only repeats the same
        // scroll.
        AddHandler(InputElement.GotFocusEvent, SIPDetail_GotFocus, RoutingStrategies.Tunnel | RoutingStrategies.Bubble, true);
    }

    private TextBox? FindBox(string name) => this.FindControl<TextBox>(name);

    private void SIPDetail_GotFocus(object? sender, RoutedEventArgs e)
    {
        if (e.Source is TextBox textBox && IsAccountTextBox(textBox))
            QueueEnsureTextBoxVisible(textBox);
    }

    private bool IsAccountTextBox(TextBox textBox)
    {
        // Compares references with each lookup. A name that isn't found gives null and never
        // matches.
        return textBox == FindBox("AccountName")
            || textBox == FindBox("Username")
            || textBox == FindBox("Password")
            || textBox == FindBox("DisplayName")
            || textBox == FindBox("AuthUsername")
            || textBox == FindBox("Domain")
            || textBox == FindBox("Proxy");
    }

    private void AccountNameFocusProxy_Click(object? sender, RoutedEventArgs e) => FocusTextBox(FindBox("AccountName"));
    private void UsernameFocusProxy_Click(object? sender, RoutedEventArgs e) => FocusTextBox(FindBox("Username"));
    private void PasswordFocusProxy_Click(object? sender, RoutedEventArgs e) => FocusTextBox(FindBox("Password"));
    private void DisplayNameFocusProxy_Click(object? sender, RoutedEventArgs e) => FocusTextBox(FindBox("DisplayName"));
    private void AuthUsernameFocusProxy_Click(object? sender, RoutedEventArgs e) => FocusTextBox(FindBox("AuthUsername"));
    private void DomainFocusProxy_Click(object? sender, RoutedEventArgs e) => FocusTextBox(FindBox("Domain"));
    private void ProxyFocusProxy_Click(object? sender, RoutedEventArgs e) => FocusTextBox(FindBox("Proxy"));

    private void FocusTextBox(TextBox? textBox)
    {
        if (textBox == null || !textBox.IsEnabled)
            return;

        textBox.Focus(NavigationMethod.Pointer);
        // Puts the caret after the last character, or at 0 when Text is null.
        textBox.CaretIndex = textBox.Text?.Length ?? 0;
        QueueEnsureTextBoxVisible(textBox);
    }

    private void QueueEnsureTextBoxVisible(TextBox textBox)
    {
        EnsureTextBoxVisible(textBox);
        Dispatcher.UIThread.Post(() => EnsureTextBoxVisible(textBox), DispatcherPriority.Input);
        // The delayed passes are not awaited and run on their own.
        _ = EnsureTextBoxVisibleAfterDelay(textBox, 150);
        _ = EnsureTextBoxVisibleAfterDelay(textBox, 350);
    }

    private async Task EnsureTextBoxVisibleAfterDelay(TextBox textBox, int delayMilliseconds)
    {
        // After ConfigureAwait(false) the code may resume off the UI thread, so the scroll goes
        // back through the dispatcher.
        await Task.Delay(delayMilliseconds).ConfigureAwait(false);
        await Dispatcher.UIThread.InvokeAsync(() => EnsureTextBoxVisible(textBox), DispatcherPriority.Input);
    }

    private void EnsureTextBoxVisible(TextBox textBox)
    {
        try
        {
            if (!textBox.IsEffectivelyVisible)
                return;

            // Asks ancestors to reveal the box plus KeyboardClearance units below it.
            textBox.BringIntoView(new Avalonia.Rect(0, 0, textBox.Bounds.Width, textBox.Bounds.Height + KeyboardClearance));

            var scrollViewer = this.FindControl<ScrollViewer>("SIPDetailScrollViewer");
            if (scrollViewer == null)
                return;

            var transform = textBox.TransformToVisual(scrollViewer);
            if (!transform.HasValue)
                return;

            var topLeft = transform.Value.Transform(new Point(0, 0));
            var bottom = topLeft.Y + textBox.Bounds.Height;
            var visibleBottom = scrollViewer.Bounds.Height - KeyboardClearance;

            if (bottom <= visibleBottom)
                return;

            // Example: viewer height 800 gives visibleBottom 380. A box at Y 500 with height 40
            // has bottom 540, so an offset of 200 becomes max(0, 200+500−120) = 580, leaving its
            // top 120 below the viewer top.
            var desiredOffset = Math.Max(0, scrollViewer.Offset.Y + topLeft.Y - FocusedFieldTopPadding);
            scrollViewer.Offset = new Avalonia.Vector(scrollViewer.Offset.X, desiredOffset);
        }
        catch (Exception)
        {
        }
    }
}
