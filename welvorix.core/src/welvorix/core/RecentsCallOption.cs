/*
 * Three values, 0 to 2, bound to EnumDescriptionTypeConverter but carrying no description
 * attributes.
 */
using System.ComponentModel;

namespace welvorix.core;

	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum RecentsCallOption
	{
		All,
		Missed,
		Recorded
	}
