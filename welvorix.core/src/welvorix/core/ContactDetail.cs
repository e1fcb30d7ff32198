using System.ComponentModel;

namespace WelvoRix.Core;

/// <summary>
/// This class is used to replicate the list of predefined Web phone numbers, etc available
/// when creating a new contact ( and potential in some other contexts.
/// The values are used to populate a dropdown ( wrapped by different names ) in
/// the UI
/// </summary>
[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum ContactDetail
{
    /// <summary>
    /// LocalizedDescription gives the dropdown text, shown through EnumDescriptionTypeConverter;
    /// the member order sets both the displayed order and the numeric values.
    /// </summary>
    [LocalizedDescription("Mobile")]
    Mobile,
    [LocalizedDescription("Home")]
    Home,
    [LocalizedDescription("Work")]
    Work,
    [LocalizedDescription("Softphone")]
    Softphone,
    [LocalizedDescription("Email")]
    Email,
    [LocalizedDescription("Fax")]
    Fax,
    [LocalizedDescription("Address")]
    Address,
    [LocalizedDescription("Other")]
    Other,
    [LocalizedDescription("Website")]
    Website,
    // detail kinds the WPF program's contact screens and imports also use (no display text of
    // their own: they show by name)
    PhoneNumber,
    Company,
    CompanyFullName,
    Notes,
    HashTag,
    QuickDial,
    Twitter
}
