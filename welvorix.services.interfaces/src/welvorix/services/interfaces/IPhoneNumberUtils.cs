/*
 * Contract for classifying phone number strings and stripping them to reduced forms.
 */
namespace welvorix.services.interfaces;

public interface IPhoneNumberUtils
{
    bool isNumeric(string sstring);
    bool containsAlpha(string args);
    bool IsAlphaNumber(string n);
    string StripNumber(string s);
    string StripNumberDiallableCharsOnly(string s);
}
