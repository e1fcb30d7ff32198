/*
 * Login form code-behind where each proxy click handler moves focus to its matching text box and
 * puts the caret after any existing text.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace welvorix.avalonia;

public partial class SIPLogin : UserControl
{
    public SIPLogin() {
        InitializeComponent();
    }
    
    private void UsernameFocusProxy_Click(object? sender, RoutedEventArgs e) {
        FocusTextBox(Username);
    }

    private void PasswordFocusProxy_Click(object? sender, RoutedEventArgs e) {
        FocusTextBox(Password);
    }

    private void AuthUsernameFocusProxy_Click(object? sender, RoutedEventArgs e) {
        FocusTextBox(AuthUsername);
    }

    private void DomainFocusProxy_Click(object? sender, RoutedEventArgs e) {
        FocusTextBox(Domain);
    }

    private static void FocusTextBox(TextBox textBox) {
        // Disabled boxes are skipped, so a proxy click never focuses them.
        if (!textBox.IsEnabled)
            return;
        textBox.Focus();
        // A null Text counts as length zero, so the caret goes to index 0.
        textBox.CaretIndex = (textBox.Text?.Length ?? 0);
    }
}
