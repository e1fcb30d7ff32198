/*
 * Builds avatar initials from a contact id and a caller name. A Guid in the first value is looked
 * up among the contacts service's contacts, and a match whose full name contains a letter gives up
 * to two initials. Otherwise the caller name is used if it contains a letter and differs from the
 * localized "Unknown" string. If neither source applies the result is an empty string, and unset
 * values or a first value that is not a Guid leave the target unchanged.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace welvorix.avalonia
{
    public class AvatarMultiInitialsTextConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            // Unlike the check in the icon and image converters, both of the first two values must
            // be set here.
            if (!(values[0] is UnsetValueType) && !(values[1] is UnsetValueType))
            {
                if (values[0] is Guid contactId)
                {
                    var container = ContainerLocator.Container;
                    // Contacts may be null, in which case the null-conditional makes match null
                    // and the caller name is tried. When several contacts share the id, the first
                    // one wins.
                    PersonModel match = container.Resolve<IContactsService>().Contacts?.FirstOrDefault(c => c.ContactIdentifier == contactId);
                    if (match != null)
                    {
                        if (match.FullName != null)
                        {
                            if (match.FullName.Any(char.IsLetter))
                            {
                                return ReturnInitials(match.FullName);
                            }
                        }
                    }

                    string callerName = values[1] as string;
                    var stringResources = container.Resolve<IStringResource>();

                    if (callerName != null)
                    {
                        // Excluding the localized "Unknown" string means that placeholder caller
                        // name produces an empty string rather than initials.
                        if (callerName != stringResources.GetString("Unknown") && callerName.Any(char.IsLetter))
                        {
                            return ReturnFontImageLetters(callerName);
                        }
                    }

                    return "";
                }
            }

            return BindingOperations.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        private string ReturnInitials(string fullName)
        {
            var contactSplit = StringExtension.StripPunctuation(fullName);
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
}
