/*
 * Builds this control's value converters and item templates that show list entries as labels
 * styled with the DBodyTextStyle class, either through a converter or by an item's Name.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using welvorix.services.interfaces;
using System;
using Avalonia.Markup.Xaml;
using Material.Icons;
using Material.Icons.Avalonia;
using welvorix.avalonia.Services;

namespace welvorix.avalonia;

public partial class AdvancedTablet : UserControl
{
    /// <summary>
    /// Registers the converters in this control's Resources under string keys; it must run before
    /// any IP version item is built.
    /// </summary>
    private void AddLayoutResources()
    {
        Resources["IPVersionLanguageConverter"] = new IPVersionLanguageConverter();
        Resources["ShowVideoSettingsConverter"] = new ShowVideoSettingsConverter();
        Resources["BooleanToVisibilityConverter"] = new BooleanToVisibilityConverter();
    }

    private IDataTemplate CreateIPVersionItemTemplate()
    {
        // The converter is looked up each time an item is built, and the path-less binding passes
        // the item itself through it.
        return new FuncDataTemplate<object>((item, _) => new Label
        {
            [!ContentControl.ContentProperty] = new Binding
            {
                Converter = (Avalonia.Data.Converters.IValueConverter)Resources["IPVersionLanguageConverter"]
            },
            Classes = { "DBodyTextStyle" }
        });
    }

    /// <summary>
    /// Static because it needs no resources and binds only to the item's Name property.
    /// </summary>
    private static IDataTemplate CreateNamedItemTemplate()
    {
        return new FuncDataTemplate<object>((item, _) => new Label
        {
            [!ContentControl.ContentProperty] = new Binding("Name"),
            Classes = { "DBodyTextStyle" }
        });
    }
}
