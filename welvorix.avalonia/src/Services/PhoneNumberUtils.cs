/*
 * Adapts the PhoneNumbers library for simple checks and normalisation of phone-number strings.
 * Only IsAlphaNumber uses the library instance; the strip methods call static members.
 */
using PhoneNumbers;
using welvorix.services.interfaces;
using System;
using System.Text.RegularExpressions;

namespace welvorix.avalonia.Services
{
    public class PhoneNumberUtils : IPhoneNumberUtils
    {
        private PhoneNumberUtil _phoneNumberUtil;

        public PhoneNumberUtils()
        {
            try
            {
                // A failure in GetInstance is swallowed, which leaves _phoneNumberUtil null for
                // IsAlphaNumber.
                _phoneNumberUtil = PhoneNumberUtil.GetInstance();
            }
            catch ( Exception )
            {

            }
        }

        /// <summary>
        /// Returns true only for non-empty input made up entirely of digits.
        /// </summary>
        public bool isNumeric(string sstring)
        {
            if (sstring == null || sstring.Length == 0)
                return false;
            foreach (char c in sstring)
            {
                // char.IsDigit also accepts non-ASCII decimal digits, so "١٢" counts as numeric
                // while "12a" does not.
                if (!char.IsDigit(c))
                    return false;
            }
            return true;
        }

        public bool containsAlpha(string args)
        {
            // Only ASCII letters count, and null gives false. For example, "*72#" gives false and
            // "SALES" gives true.
            if (args != null && Regex.IsMatch(args, "^.*[a-zA-Z].*$"))
                return true;
            return false;
        }

        public bool IsAlphaNumber(string n)
        {
            return _phoneNumberUtil.IsAlphaNumber(n);
        }

        public string StripNumber(string s)
        {
            return PhoneNumberUtil.Normalize(s);
        }

        public string StripNumberDiallableCharsOnly(string s)
        {
            // Keeps only digits, '+', '*' and '#', so "+1 (555) 010-0000" becomes "+15550100000".
            return PhoneNumberUtil.NormalizeDiallableCharsOnly(s);
        }
    }
}
