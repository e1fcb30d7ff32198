using System.ComponentModel;

namespace WelvoRix.Core;

/// <summary>
/// The options offered on the contact group menu.
/// </summary>
[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum GroupOption
{
    /// <summary>
    /// Menu text comes from LocalizedDescription through the type converter.
    /// </summary>
    [LocalizedDescription("New Group")]
    NewGroup,
    [LocalizedDescription("Delete Group")]
    DeleteGroup,
    [LocalizedDescription("Rename Group")]
    RenameGroup
}
