using System.ComponentModel;

namespace WelvoRix.Core;

/// <summary>
/// The sources from which contacts can be imported.
/// </summary>
[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum ImportContactsOption
{
    /// <summary>
    /// The order sets the numeric values used by the type converter.
    /// </summary>
    ImportCSV,
    ImportWebservice,
    ImportLDAP
}
