/*
 * Message input box in which Enter sends the text through the MessagingViewModel command and
 * Shift+Enter inserts a line break at the caret.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelvoRix.Windows.Views {
    /// <summary>
    /// MessageDetail.xaml 的交互逻辑
    /// </summary>
    public partial class MessageDetail: UserControl {
        public MessageDetail () {
            InitializeComponent();
        }

        private void MessageText_PreviewKeyDown (object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (e.Key == Key.Enter)
            {
                if (Keyboard.Modifiers.HasFlag (ModifierKeys.Shift))
                {
                    var caret = textBox.CaretIndex;
                    textBox.Text = textBox.Text.Insert (caret, Environment.NewLine);
                    // Setting Text resets the caret, so it is placed after the inserted break: for
                    // example, index 5 becomes 7 with a two-character newline.
                    textBox.CaretIndex = caret + Environment.NewLine.Length;
                    e.Handled = true;
                }
                else
                {
                    if (MessageText.Text != "" && MessageText.Text != "")
                    {
                        ((ViewModels.MessagingViewModel) this.DataContext).EnterButtonPressedCommand.Execute (MessageText.Text);
                    }
                }
                // Enter is always consumed, so a plain Enter never adds a line, even when the box
                // is empty and nothing is sent.
                e.Handled = true;
            }
        }
    }
}
