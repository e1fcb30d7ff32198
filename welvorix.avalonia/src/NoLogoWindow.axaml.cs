/*
 * Lets a Prism dialog window be dragged by the pointer. A press records the pointer point relative
 * to the window, each move while pressed shifts the window by the offset from it, and a release
 * ends dragging.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Prism.Dialogs;

namespace welvorix.avalonia;

public partial class NoLogoWindow : Window, IDialogWindow
{
    public NoLogoWindow()
    {
        InitializeComponent();
        CanResize = false;
    }

    public IDialogResult? Result { get; set; }
    
    private bool _mouseDownForWindowMoving = false;
    private PointerPoint _originalPoint;

    private void InputElement_OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (!_mouseDownForWindowMoving) return;

        PointerPoint currentPoint = e.GetCurrentPoint(this);
        // Since the window follows the pointer, the pressed point stays a fixed anchor in window
        // coordinates: pressed at (10,10), moved to (15,12) shifts the window by (5,2).
        Position = new PixelPoint(Position.X + (int)(currentPoint.Position.X - _originalPoint.Position.X),
            Position.Y + (int)(currentPoint.Position.Y - _originalPoint.Position.Y));
    }

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (WindowState == WindowState.Maximized || WindowState == WindowState.FullScreen)
        {
            return;
        }

        _mouseDownForWindowMoving = true;
        _originalPoint = e.GetCurrentPoint(this);
    }
    private void InputElement_OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        _mouseDownForWindowMoving = false;
    }
}
