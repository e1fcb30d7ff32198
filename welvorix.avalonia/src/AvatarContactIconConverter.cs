/*
 * Decides whether a contact needs the generic avatar icon. It returns false when a non-empty image
 * byte array is bound, or when either name value contains a letter, and true otherwise. The
 * private initials helpers reduce a name to at most three uppercase letters.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace welvorix.avalonia
{
    public class AvatarContactIconConverter : IMultiValueConverter
    {
       public object Convert(IList<object> values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The check falls straight to true only when both of the first two values are unset;
            // at least two values must be bound for this indexing.
            if (!(values[0] is UnsetValueType) || !(values[1] is UnsetValueType))
            {
                var image = values[0] as byte[];
                if (image != null && image.Length > 0)
                    return false;

                if (values.Count > 1)
                {
                    string fullName = values[1] as string;

                    if (fullName != null)
                    {
                        // A name made only of digits, spaces or symbols does not count, so a bare
                        // number still gets the icon.
                        if (fullName.Any(char.IsLetter))
                        {
                            return false;
                        }
                    }
                }

                if (values.Count > 2)
                {
                    string callerName = values[2] as string;

                    if (callerName != null)
                    {
                        if (callerName.Any(char.IsLetter))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        private string ReturnInitials(string fullName)
        {
            // Example: "anna, bo 7" loses the comma and the digit to become "anna bo ", splits
            // into "anna" and "bo", and returns "AB". RemoveEmptyEntries ensures each piece has a
            // first character for Substring.
            var contactSplit = StringExtension.StripPunctuation(fullName);
            var contactDigitsSplit = Regex.Replace(contactSplit, "[0-9]", "");
            string[] initialsSplit = contactDigitsSplit.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);
            string initial = "";
            foreach (string str in initialsSplit)
            {
                initial += str.Substring(0, 1).ToUpper();
                if (initial.Length == 3)
                {
                    return initial;
                }
            }

            return initial;
        }

        private object ReturnFontImageLetters(string Title)
        {
            if (StringUtils.IsDigitsOnly(Title))
                return "";
            return ReturnInitials(Title);
        }
    }
}
