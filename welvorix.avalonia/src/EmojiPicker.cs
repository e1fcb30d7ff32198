/*
 * Builds a wrap panel, at most 240 wide, with one button per emoji, and hands the clicked emoji
 * string to whatever command is bound to EmojiCommand.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;

namespace welvorix.avalonia;

/// <summary>
/// A small grid of emoji buttons; clicking one runs EmojiCommand with the emoji as its parameter
/// (message input and message reactions).
/// </summary>
public class EmojiPicker : UserControl
{
    public static readonly StyledProperty<ICommand?> EmojiCommandProperty =
        AvaloniaProperty.Register<EmojiPicker, ICommand?>(nameof(EmojiCommand));

    public ICommand? EmojiCommand
    {
        get => GetValue(EmojiCommandProperty);
        set => SetValue(EmojiCommandProperty, value);
    }

    private static readonly string[] Emojis =
    {
        "😀", "😂", "😊", "😍", "😢", "😮", "😡", "👍", "👎", "👏", "🙏", "❤️", "🎉", "🔥", "✅", "❌"
    };

    public EmojiPicker()
    {
        var panel = new WrapPanel { MaxWidth = 240 };
        foreach (var emoji in Emojis)
        {
            var button = new Button { Content = emoji, FontSize = 18, Padding = new Thickness(4) };
            button.Classes.Add("Transparent");
            button.Click += (_, _) =>
            {
                // The command is read when the button is clicked, so a binding set after
                // construction still applies. With no command, or one whose CanExecute refuses the
                // emoji, the click does nothing.
                if (EmojiCommand?.CanExecute(emoji) == true)
                    EmojiCommand.Execute(emoji);
            };
            panel.Children.Add(button);
        }
        Content = panel;
    }
}
