/*
 * Reports whether a string holds only ASCII digits once whitespace is removed; "12 34" gives true,
 * and an empty string also gives true.
 */
using System.Linq;

namespace welvorix.avalonia
{
    public static class StringUtils
    {
        public static bool IsDigitsOnly(string str)
        {
            str = new string(str.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());

            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
    }
}
