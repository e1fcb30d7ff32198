/*
 * While the control sits in the visual tree, the nearest ancestor Grid named "SafeAreaFrame" gets
 * a white background, and on leaving the tree its saved brush is put back. The attach handler
 * fills both fields and the detach handler empties them.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Avalonia.Media;

namespace welvorix.avalonia;

public partial class CallStatistics : UserControl
{
    private Grid? _safeAreaFrame;
    private IBrush? _previousSafeAreaBackground;

    public CallStatistics()
    {
        InitializeComponent();
        AttachedToVisualTree += CallStatistics_AttachedToVisualTree;
        DetachedFromVisualTree += CallStatistics_DetachedFromVisualTree;
    }

    private void CallStatistics_AttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        // Ancestors are walked from the parent outward, so the closest matching grid wins.
        _safeAreaFrame = this.GetVisualAncestors()
            .OfType<Grid>()
            .FirstOrDefault(g => g.Name == "SafeAreaFrame");

        // With no such ancestor, nothing is saved or changed.
        if (_safeAreaFrame == null)
            return;

        _previousSafeAreaBackground = _safeAreaFrame.Background;
        _safeAreaFrame.Background = Brushes.White;
    }

    private void CallStatistics_DetachedFromVisualTree(
        object? sender,
        VisualTreeAttachmentEventArgs e)
    {
        if (_safeAreaFrame != null)
        {
            _safeAreaFrame.Background = _previousSafeAreaBackground;
        }

        _safeAreaFrame = null;
        _previousSafeAreaBackground = null;
    }
}
