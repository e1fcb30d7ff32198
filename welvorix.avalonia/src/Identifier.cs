/*
 * Switches a grid between a master/detail layout and a side-by-side layout by width, using one
 * attached string property both as a mode switch on the grid and as a tag on its columns and child
 * grids. Setting "MasterMode" or "DetailMode" on a grid records the mode and hooks its size
 * changes; each size change resizes the "Master" and "Detail" columns, shows or hides "GridZero"
 * child grids, and publishes the wide or narrow state through the Prism event aggregator.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using welvorix.core;
using welvorix.services;

namespace welvorix.avalonia {
    public class Identifier : AvaloniaObject {
        public static AttachedProperty<string> ResponsiveIdProperty =
            AvaloniaProperty.RegisterAttached<Identifier, Interactive, string>("ResponsiveId", "", false, BindingMode.TwoWay);

        /// <summary>
        /// One static value shared by every grid that uses this property; the most recent
        /// MasterMode or DetailMode assignment applies to all of them.
        /// </summary>
        static string Mode = "";

        static Identifier() {
            ResponsiveIdProperty.Changed.Subscribe(x => HandleResponsiveChanged(x.Sender, x.NewValue.GetValueOrDefault<string>() ?? ""));
        }

        public static void SetResponsiveId(AvaloniaObject element, string value) => element.SetValue(ResponsiveIdProperty, value);
        public static string GetResponsiveId(AvaloniaObject element) => element.GetValue(ResponsiveIdProperty);

        private static void HandleResponsiveChanged(AvaloniaObject element, string param) {
            if (param != "MasterMode" && param != "DetailMode")
                return;
            Mode = param;
            if (element is not Grid grid) return;
            
            grid.SizeChanged += (s, e) => HandleSizeChanged(e, grid);
            // Applies the layout at once when the grid already has a width, since no further size
            // change may follow.
            if (grid.Bounds.Width > 0)
                HandleSizeChanged(new SizeChangedEventArgs(Control.SizeChangedEvent, grid, grid.Bounds.Size, grid.Bounds.Size), grid);
        }

        private static void HandleSizeChanged(SizeChangedEventArgs e, Grid grid) {
            ColumnDefinitions columns = grid.ColumnDefinitions;

            foreach (Control child in grid.Children) {
                if (child is Grid && GetResponsiveId(child) == "GridZero") {
                    var eventAggregator = Prism.Ioc.ContainerLocator.Container.Resolve<Prism.Events.IEventAggregator>();
                    if (e.NewSize.Width >= 1000)
                        eventAggregator.GetEvent<WideViewNotification>().Publish(true);
                    else
                        eventAggregator.GetEvent<WideViewNotification>().Publish(false);

                    Grid child1 = (Grid)child;
                    child1.IsVisible = e.NewSize.Width < 1000 ? Mode == "MasterMode" : true;
                }
            }

            foreach (ColumnDefinition col in columns)
            {
                string id = GetResponsiveId(col);
                
                if (id == "Master")
                {
                    // Below 1000 only the column for the current mode is shown: at width 800 in
                    // MasterMode, Master takes Star and Detail gets 0; at 1200, Master is fixed at
                    // 320 and Detail takes the rest.
                    col.Width = e.NewSize.Width < 1000 ? (Mode == "MasterMode" ? GridLength.Star : new GridLength(0)) : new GridLength(320);
                }
                else if (id == "Detail")
                {
                    col.Width = e.NewSize.Width < 1000 ? (Mode == "DetailMode" ? GridLength.Star : new GridLength(0)) : GridLength.Star;
                }
            }
        }
    }
}
