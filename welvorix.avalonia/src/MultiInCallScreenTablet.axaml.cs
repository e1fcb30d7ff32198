/*
 * Builds a new resource dictionary for the tablet multi-call view, holding one fresh instance of
 * each converter type under a key equal to its type name, plus one ellipse geometry.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace welvorix.avalonia;

public partial class MultiInCallScreenTablet : UserControl
{
    private static ResourceDictionary CreateViewResources()
    {
        // Each call creates new converter objects, so dictionaries from separate calls share no
        // instances.
        var resources = new ResourceDictionary();
        resources.Add("KeyEnabledConverter", new KeyEnabledConverter());
        resources.Add("IncallBtnColorConverter", new IncallBtnColorConverter());
        resources.Add("SingleCallConverter", new SingleCallConverter());
        resources.Add("CallStateConverter", new CallStateConverter());
        resources.Add("AvatarFontSizeConverter", new AvatarFontSizeConverter());
        resources.Add("AvatarInitialsTextConverter", new AvatarInitialsTextConverter());
        resources.Add("AvatarImageSourceConverter", new AvatarImageSourceConverter());
        resources.Add("ContactIdVisibilityConverter", new ContactIdVisibilityConverter());
        resources.Add("CallHeightConverter", new CallHeightConverter());
        resources.Add("CallStateVisibilityConverter", new CallStateVisibilityConverter());
        resources.Add("ContactIdToImageConverter", new ContactIdToImageConverter());
        resources.Add("SplitCallVisibilityConverter", new SplitCallVisibilityConverter());
        resources.Add("ContactIdIconVisibilityConverter", new ContactIdIconVisibilityConverter());
        resources.Add("TransferColorConverter", new TransferColorConverter());
        // Rect.Parse reads x, y, width, height, so "0,0,40,40" is a 40 by 40 box at the origin,
        // and the ellipse inside it is a circle of diameter 40.
        resources.Add("AvatarClipGeometry", new EllipseGeometry { Rect = Rect.Parse("0,0,40,40") });
        return resources;
    }
}
