/*
 * Pins a small video window to its owner window's top-right area and publishes the native handle
 * of the window hosting this control. On load, and only on Windows, it sizes itself and positions
 * its parent window relative to the view model's ParentWindow. It then repositions on each owner
 * resize and sends the handle through the event aggregator.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Prism.Events;
using welvorix.core;
using welvorix.services;
using welvorix.services.interfaces;
using Avalonia.Controls.Primitives;

namespace welvorix.avalonia
{
    public partial class LocalVideo : UserControl
    {
        public LocalVideo(IEventAggregator ea)
        {
            InitializeComponent();

            Loaded += (sender, args) =>
            {

                if (OperatingSystem.IsWindows())        // only supporting Windows for this
                {
                    Height = 100;
                    Width = 100;

                    LocalVideo lv = (LocalVideo)sender;
                    Window w = (Window)lv.Parent;
                    Window p = ((LocalVideoViewModel)lv.DataContext).ParentWindow;

                    // Running the placement again on every owner resize keeps this window aligned
                    // with the owner's right side.
                    p.SizeChanged += SizeChangedHandler;

                    // Position is in device pixels and Width in device-independent units, so the
                    // width gap is scaled. For example, X=200, widths 800 and 100, and scaling 1.5
                    // give 200+700*1.5=1250.
                    double x = p.Position.X + (p.Width - w.Width) * p.RenderScaling;
                    double y = p.Position.Y;

                    w.Position = new PixelPoint((int)x, (int)y);

                    w.ClipToBounds = true;      // window content is clipped to window area

                    RenderInfo ri = new();
                    ri.localhandle = w.TryGetPlatformHandle().Handle;

                    ea.GetEvent<LocalVideoWindowActive>().Publish(ri);
                }
            };
        }

        private void SizeChangedHandler(object? sender, SizeChangedEventArgs e)
        {
            // The sender is the owner window, the only window this handler is attached to.
            Window p = (Window)sender;
            Window w = (Window)Parent;

            double x = p.Position.X + (p.Width - w.Width) * p.RenderScaling;
            double y = p.Position.Y;

            w.Position = new PixelPoint((int)x, (int)y);            
        }
    }
}
