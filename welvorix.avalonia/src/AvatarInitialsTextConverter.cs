/*
 * Turns a bound name into avatar initials of at most two characters, and defines the
 * StripPunctuation string extension that the avatar converters share. A bool true parameter takes
 * initials straight from the name. Otherwise a name that StringUtils.IsDigitsOnly accepts yields
 * an empty string. Null or non-string values leave the target unchanged.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace welvorix.avalonia
{
    public class AvatarInitialsTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                bool isDesktop = false;

                // A string parameter from markup is not a bool, so only an actual bool true
                // selects the direct initials path.
                if (parameter is bool desktop)
                {
                    isDesktop = desktop;
                }

                string fullName = value as string;
                if (fullName == null)
                {
                    return BindingOperations.DoNothing;
                }
                if (isDesktop)
                {
                    return ReturnInitials(fullName);
                }
                else
                {
                    return ReturnFontImageLetters(fullName);
                }
            }
            return BindingOperations.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string ReturnInitials(string fullName)
        {
            // Example: "+1 John Smith" keeps the plus sign, which is not punctuation, and drops
            // the digit to give "+ John Smith". It then returns "+J", because the loop stops at
            // two characters.
            var contactSplit = fullName.StripPunctuation();

            var contactDigitsSplit = Regex.Replace(contactSplit, "[0-9]", "");

            string[] initialsSplit = contactDigitsSplit.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);

            string initial = "";

            foreach (string str in initialsSplit)
            {
                initial += str.Substring(0, 1).ToUpper();

                if (initial.Length == 2)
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

    public static class StringExtension
    {
        /// <summary>
        /// Removes every character that char.IsPunctuation accepts, such as commas, hyphens and
        /// apostrophes; letters, digits and symbols such as + stay.
        /// </summary>
        public static string StripPunctuation(this string s)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in s)
            {
                if (!char.IsPunctuation(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
