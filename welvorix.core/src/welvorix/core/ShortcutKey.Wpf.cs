/*
 * Models one keyboard shortcut held in a Preferences instance's ShortcutKeys, pairing a fixed
 * action id with a display label, four modifier flags and a key. The full constructor writes the
 * backing fields directly, so no per-flag PropertyChanged fires. It then calls CreateCombination
 * to fill KeyCombination.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace WelvoRix.Core
{
    /// <summary>
    /// One shortcut binding. KeyCombination is display text rebuilt only by CreateCombination, so
    /// changing Shift, Ctrl, Alt, Win or Character does not update it. Setting KeyCombination raises
    /// PropertyChanged (a saved edit shows in the preferences' list); ActionString raises none.
    /// </summary>
    public class ShortcutKey : INotifyPropertyChanged
    {
        public List<string> Combinations;
        public int Id { get; set; }
        private string _keycombination;
        private string _actionString;
        private string _action;
        /// <summary>
        /// Public backing fields; writing them directly skips the PropertyChanged that the matching
        /// properties raise.
        /// </summary>
        public bool _keyenabled, _shift, _ctrl, _alt, _win;
        public string _character;

        /// <summary>
        /// Sets only the action id. The flags stay false, Character and ActionString stay null, and
        /// KeyCombination is null until CreateCombination runs.
        /// </summary>
        public ShortcutKey(string action) 
        {
            _action = action;
        }
        public ShortcutKey(bool enabled, string action, string actionString, bool shift, bool ctrl, bool alt, bool win, string character) : this(action)
        {
            _keyenabled = enabled;
            _actionString = actionString;
            _ctrl = ctrl;
            _shift = shift;
            _alt = alt;
            _win = win;
            _character = character;
            KeyCombination = "";
            CreateCombination();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public string KeyCombination
        {
            get { return _keycombination; }
            set
            {
                _keycombination = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("KeyCombination"));
            }
        }

        public string ActionString
        {
            get { return _actionString; }
            set
            {
                _actionString = value;
            }
        }
        /// <summary>
        /// Parts are joined with " + " in the fixed order Shift, Control, Alt, Win, then the key,
        /// so Shift and Alt with key "M" give "Shift + Alt + M". No modifiers and a null key give
        /// "", but an empty non-null key still adds an entry, so Shift alone with "" gives "Shift +
        /// ". The result is stored through the setter, which raises PropertyChanged, and is also
        /// returned.
        /// </summary>
        public string CreateCombination()
        {
            //update key combination
            List<string> result = new List<string>();
            if (Shift) result.Add("Shift");
            if (Ctrl) result.Add("Control");
            if (Alt) result.Add("Alt");
            if (Win) result.Add("Win");
            if (Character != null)
                result.Add(Character.ToString());
            KeyCombination = string.Join(" + ", result);
            return KeyCombination;
        }
        public int PreferencesId { get; set; }
        /// <summary>
        /// Link back to the owning Preferences; neither constructor sets it or PreferencesId.
        /// </summary>
        public Preferences Parent { get; set; }
        public string Action
        {
            get { return _action; }
            set { _action = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Action")); }
        }
        public bool KeyEnabled
        {
            get { return _keyenabled; }
            set { _keyenabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("KeyEnabled")); }
        }
        public bool Shift
        {
            get { return _shift; }
            set { _shift = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Shift")); }
        }
        public bool Ctrl
        {
            get { return _ctrl; }
            set { _ctrl = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Ctrl")); }
        }
        public bool Alt
        {
            get { return _alt; }
            set { _alt = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Alt")); }
        }
        public bool Win
        {
            get { return _win; }
            set { _win = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Win")); }
        }
        public string Character
        {
            get { return _character; }
            set { _character = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Character")); }
        }
    }
}
