// Added for the WPF program's core (WelvoRix.Core): what kind of entry a contact detail is, as
// the contact screens, imports and number lookup use it. The imports store phone numbers as
// Personal, which the screens and lookup read as PhoneNumber: one value.
namespace WelvoRix.Core;

public enum PersonDetailType
{
    PhoneNumber,
    SipAccount,
    HashTag,
    QuickDial,
    Twitter,
    Work,
    Fax,
    Address,
    Personal = PhoneNumber
}
