/*
 * A non-resizable dialog window for Prism's dialog service that can be moved by dragging with the
 * pointer. When it opens, it writes a text report to a fixed disk path. The report covers the
 * content type, both data contexts and every ComboBox in the visual tree. The pointer pressed,
 * moved and released handlers share a drag flag and an anchor point, and move the window while a
 * press is active.
 */
using System;
using System.Text;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Prism.Commands;
using Prism.Dialogs;
using welvorix.core;


namespace welvorix.avalonia
{

    public partial class VideoSettingsWindow : Window, IDialogWindow
    {

        public VideoSettingsWindow()
        {
            InitializeComponent();
            CanResize = false;
            // Runs once the window is shown, so the content's visual descendants can be walked.
            Opened += (s, e) =>
            {
                try
                {
                    var sb = new StringBuilder();
                    sb.AppendLine($"Window opened at {DateTime.Now}");
                    sb.AppendLine($"Content type: {Content?.GetType().FullName}");
                    sb.AppendLine($"Content DC: {(Content as Control)?.DataContext?.GetType().FullName}");
                    sb.AppendLine($"Window DC: {DataContext?.GetType().FullName}");

                    if (Content is Control content)
                    {
                        foreach (var child in content.GetVisualDescendants())
                        {
                            if (child is ComboBox cb)
                                sb.AppendLine($"  ComboBox: Name={cb.Name} ItemCount={cb.ItemCount} ItemsSource={cb.ItemsSource?.GetType().Name}");
                        }
                    }

                    File.WriteAllText(@"C:\avalonia\vswindow_debug.txt", sb.ToString());
                }
                catch (Exception ex)
                {
                    // This nested try makes sure a failure while writing the error report stays
                    // inside the Opened handler.
                    try
                    {
                        File.WriteAllText(@"C:\avalonia\vswindow_error.txt", ex.ToString());
                    }
                    catch (Exception)
                    {
                    }
                }
            };
        }

        /// <summary>
        /// Part of Prism's dialog window contract; nothing in this class sets it.
        /// </summary>
        public IDialogResult? Result { get; set; }


        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        
        private void InputElement_OnPointerMoved(object? sender, PointerEventArgs e)
        {
            if (!_mouseDownForWindowMoving) return;

            PointerPoint currentPoint = e.GetCurrentPoint(this);
            // The pointer is read relative to the window, and the window follows it. For example,
            // a press at (10,10) with the pointer now at (25,12) shifts the window by (15,2),
            // which puts the pointer back at (10,10).
            Position = new PixelPoint(Position.X + (int)(currentPoint.Position.X - _originalPoint.Position.X),
                                      Position.Y + (int)(currentPoint.Position.Y - _originalPoint.Position.Y));
        }

        private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Dragging is ignored while the window is maximized or full screen.
            if (WindowState == WindowState.FullScreen || WindowState == WindowState.Maximized) return;

           _mouseDownForWindowMoving = true;
            _originalPoint = e.GetCurrentPoint(this);

        }
        private void InputElement_OnPointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            _mouseDownForWindowMoving = false;
        }

        /// <summary>
        /// Set by a press and cleared on release; pointer moves only shift the window while it is
        /// true.
        /// </summary>
        private bool _mouseDownForWindowMoving = false;
        private PointerPoint _originalPoint;


    }
}
