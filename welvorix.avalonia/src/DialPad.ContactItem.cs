/*
 * Builds the visual for one row of the dial pad's contact list in code. AddViewResources fills the
 * control's resource dictionary with a clip shape and converters. BuildContactItem later fetches
 * them back by key through FindResource, so the resources must be added before any row is built.
 * CreateContactItemTemplate wraps BuildContactItem in a data template. Each row is a circular
 * avatar beside a fixed-width name, both bound to the row's DisplayName and Avatar.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using DynamicData;
using Material.Icons;

namespace welvorix.avalonia;

public partial class DialPad : UserControl
{
    /// <summary>
    /// Each converter is stored under the string key that BuildContactItem looks up, so a key
    /// renamed here must also be renamed where it is looked up.
    /// </summary>
    private void AddViewResources()
    {
        // The 50 by 50 ellipse matches the 50-unit avatar image size and 25-unit corner radius, so
        // the clipped image shows as a full circle.
        Resources["ClipGeometry"] = new EllipseGeometry
        {
            Rect = Rect.Parse("0,0,50,50")
        };
        Resources["CallModeVisibility"] = new CallModeVisibility();
        Resources["AvatarImageSourceTrigger"] = new AvatarImageSourceTrigger();
        Resources["AvatarFontSizeConverter"] = new AvatarFontSizeConverter();
        Resources["AvatarFontFamilyConverter"] = new AvatarFontFamilyConverter();
        Resources["AvatarToVisibilityConverter"] = new AvatarToVisibilityConverter();
        Resources["AvatarImageSourceConverter"] = new AvatarImageSourceConverter();
        Resources["AvatarInitialsTextConverter"] = new AvatarInitialsTextConverter();
        Resources["ShowCallVideoButton"] = new ShowCallVideoButton();
        Resources["AvatarContactIconConverter"] = new AvatarContactIconConverter();
        Resources["PersonAccessibilityNameConverter"] = new PersonAccessibilityNameConverter();
        Resources["DialNumberAccessibilityNameConverter"] = new DialNumberAccessibilityNameConverter();
        Resources["BooleanInvertConverter"] = new BooleanInvertConverter();
    }

    private IDataTemplate CreateContactItemTemplate()
    {
        // The item object is ignored because the bindings resolve against the row's data context;
        // only the name scope is passed on.
        return new FuncDataTemplate<object>((_, nameScope) => BuildContactItem(nameScope));
    }

    private Control BuildContactItem(INameScope nameScope)
    {
        // A brush with zero alpha is invisible, but unlike a null background it still makes the
        // whole row, gaps included, respond to pointer input.
        var item = new StackPanel
        {
            Name = "Item",
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
        };
        item.Classes.Add("Spacing20");
        item.Classes.Add("Horizontal");
        // The null check lets the template build a row even when no name scope is supplied.
        nameScope?.Register("Item", item);
        // The Raw view keeps this panel out of the control and content views of the accessibility
        // tree.
        AutomationProperties.SetAccessibilityView(item, AccessibilityView.Raw);

        var avatar = new AvatarView();
        item.Children.Add(avatar);
        avatar.AvatarFontSize = 22d;
        // Only the initials produced by the converter are shown as the label, not the full
        // DisplayName.
        avatar.Bind(AvatarView.AvatarNameProperty, new Binding("DisplayName")
        {
            Converter = (IValueConverter)this.FindResource("AvatarInitialsTextConverter")
        });
        avatar.AvatarImageRadius = new CornerRadius(25d);
        avatar.Bind(AvatarView.AvatarImageProperty, new Binding("Avatar")
        {
            Converter = (IValueConverter)this.FindResource("AvatarImageSourceConverter")
        });
        avatar.AvatarImageSize = 50d;
        avatar.AvatarLabelMargin = new Thickness(0d);
        avatar.AvatarPathIconMargin = new Thickness(0d);
        // The person icon is taken from resources by key and is not bound to the row's data.
        avatar.SetValue(AvatarView.AvatarPathIconDataProperty, this.FindResource("person_regular"));
        avatar.AvatarPathIconSize = 25d;
        // The label and image visibilities use the same converter on Avatar, and only the label
        // passes "Invert", so one Avatar value drives both.
        avatar.Bind(AvatarView.AvatarLabelVisibilityProperty, new Binding("Avatar")
        {
            Converter = (IValueConverter)this.FindResource("AvatarToVisibilityConverter"),
            ConverterParameter = "Invert"
        });
        avatar.Bind(AvatarView.AvatarImageVisibilityProperty, new Binding("Avatar")
        {
            Converter = (IValueConverter)this.FindResource("AvatarToVisibilityConverter")
        });
        avatar.SetValue(AvatarView.AvatarClipGeometryProperty, this.FindResource("ClipGeometry"));

        // The placeholder icon's visibility depends on both Avatar and DisplayName, so one
        // converter receives both values in that order.
        var iconVisibility = new MultiBinding
        {
            Converter = (IMultiValueConverter)this.FindResource("AvatarContactIconConverter")
        };
        iconVisibility.Bindings.Add(new Binding("Avatar"));
        iconVisibility.Bindings.Add(new Binding("DisplayName"));
        avatar.Bind(AvatarView.AvatarPathIconVisibilityProperty, iconVisibility);

        var nameText = new TextBlock();
        item.Children.Add(nameText);
        nameText.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        nameText.Classes.Add("MBodyTextStyle");
        nameText.Classes.Add("NoWrap");
        nameText.VerticalAlignment = VerticalAlignment.Center;
        // The fixed 180-unit width and the NoWrap class keep the name column the same width on
        // every row, whatever the name's length.
        nameText.Width = 180d;
        AutomationProperties.SetAccessibilityView(nameText, AccessibilityView.Raw);

        return item;
    }
}
