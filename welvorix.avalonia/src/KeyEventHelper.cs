/*
 * Turns digit key presses in call-related text boxes into DTMF commands. An attached boolean adds
 * or removes the key handlers on a TextBox, and the key-down handler picks the command from the
 * box's DataContext. A single call sends through the in-call view model found on the parent, and a
 * call collection sends through its own command.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia {
    public static class KeyEventHelper {
        public static readonly AttachedProperty<bool> IsSubscribedProperty =
            AvaloniaProperty.RegisterAttached<TextBox, bool>("IsSubscribed", typeof(KeyEventHelper));

        static KeyEventHelper() {
            
            // Changed fires only when the value actually differs, so setting true twice does not
            // attach the handlers twice.
            IsSubscribedProperty.Changed.AddClassHandler<TextBox>((textBox, e) => OnIsSubscribedChanged(textBox, e));
        }

        private static void OnIsSubscribedChanged(TextBox textBox, AvaloniaPropertyChangedEventArgs e) {
            if ((bool)e.NewValue!) {
                textBox.KeyDown += TextBox_KeyDown;
                textBox.KeyUp += TextBox_KeyUp;
            } else {
                // The handlers are static methods, so removal matches the same delegates that were
                // added.
                textBox.KeyDown -= TextBox_KeyDown;
                textBox.KeyUp -= TextBox_KeyUp;
            }
        }
        
        public static bool GetIsSubscribed(TextBox textBox) {
            return textBox.GetValue(IsSubscribedProperty);
        }

        public static void SetIsSubscribed(TextBox textBox, bool value) {
            textBox.SetValue(IsSubscribedProperty, value);
        }

        private static void TextBox_KeyDown(object? sender, KeyEventArgs e)
        {
            try {
                TextBox? textBox = (TextBox)sender!;
                if (textBox.DataContext is CallDisplayInfo) {
                    CallDisplayInfo? call = (CallDisplayInfo)textBox.DataContext!;
                    // Expects the parent element's DataContext to be the in-call view model; if it
                    // is missing or of another type, the cast throws and the catch below writes
                    // the message to the console.
                    InCallScreenViewModel vm = (InCallScreenViewModel)textBox!.Parent!.DataContext!;

                    // Non-digit keys send nothing, and no key is marked handled, so the text box
                    // still processes it.
                    if (KeyHelper(e.Key) != "") {
                        object?[] param = [call, KeyHelper(e.Key)];
                        vm.DTMFKeyCommand.Execute(param);
                    }

                } else if (textBox.DataContext is CallCollection) {
                    CallCollection? collection = (CallCollection)textBox.DataContext!;

                    if (KeyHelper(e.Key) != "") {
                        object?[] param = [collection, KeyHelper(e.Key)];
                        collection.DTMFKeyCommand.Execute(param);
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }

        private static void TextBox_KeyUp(object? sender, KeyEventArgs e) {
        }

        /// <summary>
        /// Maps top-row and keypad digits to the same character, so NumPad7 and D7 both give "7";
        /// every other key gives the empty string.
        /// </summary>
        private static string KeyHelper(Key k) {
            switch (k) {
                   case Key.D0:      case Key.NumPad0: return "0";
                   case Key.D1:      case Key.NumPad1: return "1";
                   case Key.D2:      case Key.NumPad2: return "2";
                   case Key.D3:      case Key.NumPad3: return "3";
                   case Key.D4:      case Key.NumPad4: return "4";
                   case Key.D5:      case Key.NumPad5: return "5";
                   case Key.D6:      case Key.NumPad6: return "6";
                   case Key.D7:      case Key.NumPad7: return "7";
                   case Key.D8:      case Key.NumPad8: return "8";
                   case Key.D9:      case Key.NumPad9: return "9";
                   default: return "";
                }
        }
    }
}
