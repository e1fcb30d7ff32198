using System;
using System.ComponentModel;

namespace WelvoRix.Core;

// The WPF program's core (WelvoRix.Core) names enum members the same way as welvorix.core's
// EnumExtensions.ToName: the WPF converters show contact detail names through it.
public static class EnumExtensions
{
    /// <summary>
    /// Returns the Description text if the member has one, and otherwise the plain member name.
    /// </summary>
    public static string ToName(this Enum value)
    {
        var attributes = value.GetType().GetMember(value.ToString())[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
        return attributes.Length != 0 ? ((DescriptionAttribute)attributes[0]).Description : value.ToString();
    }
}
