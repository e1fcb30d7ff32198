/*
 * String checks for numeric and alphabetic content, plus two stripping helpers for phone numbers.
 */
namespace WelvoRix.Services.Interfaces
{
    public interface IPhoneNumberUtils
    {
        bool isNumeric(string sstring);

        bool containsAlpha(string args);

        bool IsAlphaNumber(string n);

        string StripNumber(string s);

        string StripNumberDiallableCharsOnly(string s);
    }
}
