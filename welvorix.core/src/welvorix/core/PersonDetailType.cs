/*
 * Contact detail kinds numbered 0 to 11 in declaration order. The default value is PhoneNumber.
 */
namespace welvorix.core;

    public enum PersonDetailType
    {
        PhoneNumber,
        Email,
        Website,
        IM,
        Fax,
        Address,
        SipAddress,
        Twitter,
        Other,
        File,
        Facebook,
        Indicator,
    }
