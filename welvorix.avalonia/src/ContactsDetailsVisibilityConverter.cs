/*
 * Computes visibility flags for a contact's detail list, chosen by a parameter string. Most
 * parameters count the details whose type is File. ShowIfZero and the fallback look at the whole
 * collection. The two video parameters also require the active settings profile to have SIP video
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class ContactsDetailsVisibilityConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Any unset binding hides the element. The second binding only matters through this
            // check.
            if (values.Any(x => x is UnsetValueType))
            {
                return false;
            }
            // The first binding must be an ObservableCollection<PersonDetail>. Any other type
            // hides the element.
            if (values[0] is ObservableCollection<PersonDetail>)
            {
                var collectionCount = (ObservableCollection<PersonDetail>)values[0];
                var functionType = parameter as string;

                if (functionType == "SeparatorShowIfOne")
                {
                    // With three details of which two are File: SeparatorShowIfOne is true,
                    // ShowIfTwoOrMore is true, ShowIfOne is false and ShowIfZero is false.
                    return collectionCount.Count(x => x.DetailType == PersonDetailType.File) >= 1;
                }
                else if (functionType == "ShowIfTwoOrMore")
                {
                    return collectionCount.Count(x => x.DetailType == PersonDetailType.File) >= 2;
                }
                else if (functionType == "ShowIfZero")
                {
                    // Unlike the other cases, ShowIfZero counts every detail, not only File ones.
                    return collectionCount.Count == 0;
                }
                else if (functionType == "ShowIfOne")
                {
                    return collectionCount.Count(x => x.DetailType == PersonDetailType.File) == 1;
                }
                else if (functionType == "ShowIfOneVideo")
                {
                    // The active profile is read at conversion time. A missing profile counts the
                    // same as video being disabled.
                    var profile = Prism.Ioc.ContainerLocator.Container.Resolve<ISettingsService>().ActiveProfile();
                    if ( profile == null || profile.EnableSipVideo == false)
                        return false;
                    else
                        return collectionCount.Count(x => x.DetailType == PersonDetailType.File) == 1;
                }
                else if (functionType == "ShowIfTwoOrMoreVideo")
                {
                    // Same video gate as above, paired with the two-or-more File count.
                    var profile = Prism.Ioc.ContainerLocator.Container.Resolve<ISettingsService>().ActiveProfile();
                    if (profile == null || profile.EnableSipVideo == false)
                        return false;
                    else
                        return collectionCount.Count(x => x.DetailType == PersonDetailType.File) >= 2;
                }
                else
                    return collectionCount.Count != 0;
            }
            else
                return false;
        }

        /// <summary>
        /// One-way only; returns null.
        /// </summary>
        public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
