/*
 * Prism dialog window that the user can drag by its pointer handlers: a press records the grab
 * point and arms a flag, each move shifts the window by the pointer's drift from that point, and a
 * release disarms the flag.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Prism.Dialogs;

namespace welvorix.avalonia;

public partial class AboutWindow : Window, IDialogWindow
{

    public AboutWindow()
    {
        InitializeComponent();
    }

    public IDialogResult Result { get; set; }
    
    private bool _mouseDownForWindowMoving = false;
    private PointerPoint _originalPoint;

    void InputElement_OnPointerMoved(object sender, PointerEventArgs e)
    {
        if (!_mouseDownForWindowMoving) return;

        PointerPoint currentPoint = e.GetCurrentPoint(this);
        // The pointer position is relative to the window, which moves along with it, so the window
        // keeps the grab point under the pointer: grab at (10,10), pointer now at (15,12), so the
        // window shifts by (5,2).
        this.Position = new(
            this.Position.X + (int)(currentPoint.Position.X - _originalPoint.Position.X),
            this.Position.Y + (int)(currentPoint.Position.Y - _originalPoint.Position.Y)
        );
    }

    void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
    {
        // In maximized or full-screen state the flag stays false, so pointer moves leave the
        // window where it is.
        if (this.WindowState == WindowState.Maximized || this.WindowState == WindowState.FullScreen) return;

        _mouseDownForWindowMoving = true;
        _originalPoint = e.GetCurrentPoint(this);
    }

    void InputElement_OnPointerReleased(object sender, PointerReleasedEventArgs e) => _mouseDownForWindowMoving = false;
}
