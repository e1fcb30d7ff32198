/*
 * Builds the controls that display reactions: a wrapping panel for layout and, for each item, a
 * rounded light-gray chip whose text is bound to Emoji. Neither builder uses its provider
 * argument.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace welvorix.avalonia;

public partial class MessageDetailTablet : UserControl
{
  private static class TemplateBuilders
  {
    public static object BuildItemsPanel(System.IServiceProvider provider)
    {
      // Chips wrap onto new rows when space runs out.
      return new WrapPanel();
    }

    public static object BuildItemChip(System.IServiceProvider provider)
    {
      var border = new Border
      {
        Background = new ImmutableSolidColorBrush(0xFFF0F0F0),
        CornerRadius = new CornerRadius(10, 10, 10, 10),
        Padding = new Thickness(4, 2, 4, 2),
        Margin = new Thickness(1, 1, 1, 1)
      };

      var text = new TextBlock();
      // With no explicit source, the binding reads Emoji from the inherited DataContext.
      border.Child = text;
      // Binds to the reaction's Emoji.
      text.Bind(TextBlock.TextProperty, new Binding("Emoji"));
      text.FontSize = 14;
      text.FontFamily = FontFamily.Default;

      return border;
    }
  }
}
