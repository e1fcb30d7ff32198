/*
 * Restricts a TextBox to digits, star and hash once the attached IsNumericOnly flag is set to
 * true, by stripping every other character each time Text changes.
 */
using System;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;

namespace welvorix.avalonia {

    public class NumericTextBoxBehavior {
        public static readonly AttachedProperty<bool> IsNumericOnlyProperty =
            AvaloniaProperty.RegisterAttached<NumericTextBoxBehavior, TextBox, bool>("IsNumericOnly");

        static NumericTextBoxBehavior() {
            IsNumericOnlyProperty.Changed.Subscribe(x => HandleNumericChanged(x.Sender, x.NewValue.GetValueOrDefault()));
        }

        public static bool GetIsNumericOnly(TextBox textBox) {
            return textBox.GetValue(IsNumericOnlyProperty);
        }

        public static void SetIsNumericOnly(TextBox textBox, bool value) {
            textBox.SetValue(IsNumericOnlyProperty, value);
        }
        
        private static void HandleNumericChanged( AvaloniaObject element, bool isNumericOnly) {
            if (element is not TextBox textBox) return;
            
            if (isNumericOnly) {
                textBox.PropertyChanged += (s, e) => {
                    if (e.Property == TextBox.TextProperty) {
                        // For "12a#" the filter gives "12#"; writing it back raises another Text
                        // change, but that pass finds nothing to strip and stops there.
                        var filtered = Regex.Replace(textBox.Text ?? "", "[^0-9*#]", "");
                        if (filtered != textBox.Text) {
                            textBox.Text = filtered;
                        }
                    }
                };
            }
        }
    }
}
