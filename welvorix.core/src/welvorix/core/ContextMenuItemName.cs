using System.ComponentModel;

namespace WelvoRix.Core;

/// <summary>
/// These enum values name the items of the contact
/// context menu.
/// </summary>
[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum ContextMenuItemName
{
    /// <summary>
    /// Call and CallMultipleNumbers show the same text, "Call"; they differ only in the action
    /// taken.
    /// </summary>
    [LocalizedDescription("Edit Contact")]
    EditContact,
    [LocalizedDescription("Delete Contact")]
    DeleteContact,
    [LocalizedDescription("Call")]
    Call,
    [LocalizedDescription("Call")]
    CallMultipleNumbers
}
