/*
 * Lays out a master/detail grid side by side at widths of 1000 or more, and below that shows only
 * the pane named by Mode. It also publishes the wide state through the Prism event aggregator.
 */
using Avalonia.Controls;
using Prism.Events;
using Prism.Ioc;
using welvorix.core;

namespace welvorix.avalonia;

public class ViewModeChange {
    public static void HandleViewMode(Grid grid, string Mode) {
        ColumnDefinitions columns = grid.ColumnDefinitions;

        // handle the main frame (show at wide widths or in master mode)
        foreach (Control control in grid.Children) {
            if (control is Grid controlFrame) {
                // Only direct child grids tagged "GridZero" are affected, and the event is
                // published once per such child, so nothing is published if none matches.
                if (Identifier.GetResponsiveId(controlFrame) == "GridZero") {
                    // publish wide view notifivation
                    IEventAggregator eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();

                    if (grid.Bounds.Width >= 1000) {
                        eventAggregator.GetEvent<WideViewNotification>().Publish(true);
                    }
                    else {
                        eventAggregator.GetEvent<WideViewNotification>().Publish(false);
                    }

                    // When narrow, this frame stays visible only in "MasterMode".
                    controlFrame.IsVisible = grid.Bounds.Width >= 1000 || Mode == "MasterMode";
                }
            }
        }

        foreach (var column in columns) {
            var id = Identifier.GetResponsiveId(column);
            if (id == "Master") {
                // Example: at width 800 in "DetailMode", Master collapses to 0 pixels and Detail
                // takes the star width. At width 1200, Master is fixed at 320 pixels whatever the
                // Mode.
                column.Width = grid.Bounds.Width >= 1000
                    ? new GridLength(320, GridUnitType.Pixel)
                    : (Mode == "MasterMode" ? GridLength.Star : new GridLength(0, GridUnitType.Pixel));
            }
            else if (id == "Detail") {
                column.Width = grid.Bounds.Width >= 1000
                    ? GridLength.Star
                    : (Mode == "DetailMode" ? GridLength.Star : new GridLength(0, GridUnitType.Pixel));
            }
        }
    }
}
