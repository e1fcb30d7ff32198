/*
 * Wraps libphonenumber checks and number normalisation behind IPhoneNumberUtils, alongside two
 * plain character tests.
 */
using WelvoRix.Services.Interfaces;
using PhoneNumbers;
using System;
using System.Text.RegularExpressions;

namespace WelvoRix.Services
{
    public class PhoneNumberUtils : IPhoneNumberUtils
   {

        #region Fields

        private PhoneNumberUtil _phoneNumberUtil;

        #endregion

        #region Constructor

        public PhoneNumberUtils()
        {
            _phoneNumberUtil = PhoneNumberUtil.GetInstance();

        }
        #endregion

        #region Number Checking
        /// <summary>
        /// True only for a non-empty string made up entirely of digits.
        /// </summary>
        public bool isNumeric(string sstring)
      {
         if ( sstring == null || sstring.Length == 0 )
            return false;

         foreach ( char c in sstring )
         {
            // char.IsDigit accepts any Unicode decimal digit, so Arabic-Indic digits pass as well
            // as 0 to 9.
            if ( !char.IsDigit(c) )
               return false;
         }

         return true;
      }

      public bool containsAlpha(string args)
      {
         // Only ASCII letters count, and null gives false. For example, "12a" is true and "é12" is
         // false.
         if(args != null && Regex.IsMatch(args, "^.*[a-zA-Z].*$"))
         {
            return true;
         }

         return false;
      }

      public bool IsAlphaNumber( string n )

      {
         return _phoneNumberUtil.IsAlphaNumber( n );
      }

      public string StripNumber(string s)
      {
          // Normalize turns letters into keypad digits when the string looks like a vanity number
          // and drops every other non-digit, including the plus sign. The diallable-only form
          // below keeps +, * and #. So "+44 (20) 7946" becomes "44207946" here and "+44207946"
          // below.
          return PhoneNumberUtil.Normalize( s );
      }

      public string StripNumberDiallableCharsOnly( string s )
      {
          return PhoneNumberUtil.NormalizeDiallableCharsOnly( s );
        }
        #endregion
   }
}
