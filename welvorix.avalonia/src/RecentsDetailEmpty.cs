using Avalonia.Controls;
using Avalonia.Layout;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

/// <summary>
/// Empty-state pane of the recents detail region, shown while no call is selected.
/// </summary>
public class RecentsDetailEmpty : UserControl
{
    public RecentsDetailEmpty()
    {
        var caption = new Label { Content = AppResources.NoCallSelected, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        caption.Classes.Add("DCaptionTextStyle");
        Content = caption;
    }
}
