using Avalonia.Input;

namespace welvorix.avalonia
{
    /// <summary>
    /// Translates a key press on the in-call screens into a keypad tone character.
    /// </summary>
    public static class KeyHelper
    {
        /// <summary>
        /// The typed symbol when it is a keypad character (0-9, * or #); a space for any other key.
        /// </summary>
        public static char TranslateKey(KeyEventArgs e)
        {
            string? symbol = e.KeySymbol;
            if (symbol != null && symbol.Length == 1 && "0123456789*#".Contains(symbol[0]))
                return symbol[0];
            return ' ';
        }
    }
}
