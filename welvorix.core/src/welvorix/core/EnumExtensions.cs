/*
 * Turns enum values into display text: ToName reads a DescriptionAttribute on the enum member and
 * falls back to the member name. LocalizedDescriptionAttribute supplies that description from an
 * IStringResource resolved through the Prism container when the attribute is built.
 */
using System;
using System.ComponentModel;
using Prism.Ioc;

namespace welvorix.core;

public static class EnumExtensions
{
    public static T? GetAttribute<T>(this Enum value) where T : Attribute
    {
        // The value must be a named member: a combined or undefined value's ToString finds no
        // member, so indexing [0] throws.
        var attributes = value.GetType().GetMember(value.ToString())[0].GetCustomAttributes(typeof(T), false);
        
        if (attributes.Length == 0) return null;
        return (T)attributes[0];
    }

    public static string ToName(this Enum value)
    {
        var name = GetAttribute<DescriptionAttribute>(value);
        return name != null ? name.Description : value.ToString();
    }
}

public class LocalizedDescriptionAttribute : DescriptionAttribute
{
    private IStringResource _stringResource;
    private string _resourceKey;
	
	public LocalizedDescriptionAttribute(string resourceKey)
	{
		this._resourceKey = resourceKey;
        IContainerProvider container = ContainerLocator.Container;
		_stringResource = container.Resolve<IStringResource>();
	}

	public override string Description
	{
		get
		{
		    string displayName = _stringResource.GetString(_resourceKey);
            // A key with no text shows as "[[Idle]]" for key "Idle".
            return string.IsNullOrWhiteSpace(displayName)
				? string.Format("[[{0}]]", _resourceKey)
				: displayName;
		}
	}
}
