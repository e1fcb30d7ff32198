// Added for the WPF program's core (WelvoRix.Core): what kind of entry a contact detail is, as
// the contact screens, imports and number lookup use it.
namespace WelvoRix.Core;

public enum PersonDetailType
{
    PhoneNumber,
    SipAccount,
    HashTag,
    QuickDial,
    Twitter,
    Personal,
    Work,
    Fax,
    Address
}
