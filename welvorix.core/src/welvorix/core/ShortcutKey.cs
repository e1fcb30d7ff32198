/*
 * Models one keyboard shortcut bound to an action: four modifier flags, a character and a readable
 * combination string. The full constructor writes the flags straight into the backing fields and
 * then calls CreateCombination, which reads them back through the properties and joins the present
 * parts into KeyCombination. A modifier changed later through its property raises PropertyChanged
 * but does not rebuild KeyCombination; CreateCombination has to be called again. PreferencesId and
 * Parent link the key to a Preferences object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace welvorix.core
{
    public class ShortcutKey : INotifyPropertyChanged
    {
        private string _keycombination;
        private string _actionString;
        private string _action;
        /// <summary>
        /// These backing fields are public; assigning them directly raises no PropertyChanged.
        /// </summary>
        public bool _keyenabled;
        public bool _shift;
        public bool _ctrl;
        public bool _alt;
        public bool _win;
        public string _character;

        public event PropertyChangedEventHandler PropertyChanged;
        public List<string> Combinations;


        public int Id { get; set; }

        /// <summary>
        /// Leaves the combination and character empty, every flag false and ActionString null.
        /// </summary>
        public ShortcutKey(string action)
        {
            _action = action;


            _keycombination = string.Empty;
            _character = string.Empty;
            Combinations = new List<string>();
        }
        /// <summary>
        /// The single-argument constructor runs first, then its defaults are overwritten.
        /// KeyCombination is cleared and then rebuilt from the new flags.
        /// </summary>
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
        public string KeyCombination
        {
            get { return _keycombination; }
            set { _keycombination = value; }
        }
        public string ActionString
        {
            get { return _actionString; }
            set { _actionString = value; }
        }

        /// <summary>
        /// Parts are added in a fixed order: Shift, Control, Alt, Win, then the character. For
        /// example, Shift and Ctrl with "K" give "Shift + Control + K". A null Character is
        /// skipped, but an empty one is not null and is still added, so Shift alone with "" gives
        /// "Shift + ".
        /// </summary>
        public string CreateCombination()
        {
            List<string> p = new List<string>();

            if (Shift)
            {
                p.Add("Shift");
            }
            if (Ctrl)
            {
                p.Add("Control");
            }
            if (Alt)
            {
                p.Add("Alt");
            }
            if (Win)
            {
                p.Add("Win");
            }
            if (Character != null)
            {
                p.Add(Character.ToString());
            }
            // With no parts, string.Join returns an empty string.
            KeyCombination = string.Join(" + ", p);
            return KeyCombination;
        }


        public int PreferencesId { get; set; }
        public Preferences Parent { get; set; }

        /// <summary>
        /// This setter, like the other flag and character setters, assigns without an equality
        /// check and always raises PropertyChanged. KeyCombination and ActionString raise none.
        /// </summary>
        public string Action
        {

            get => _action;
            set
            {
                _action = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Action)));
            }
        }
        public bool KeyEnabled
        {
            get => _keyenabled;
            set
            {
                _keyenabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KeyEnabled)));
            }
        }
        public bool Shift
        {
            get => _shift;
            set
            {
                _shift = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Shift)));
            }
        }
        public bool Ctrl
        {
            get => _ctrl;
            set
            {
                _ctrl = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Ctrl)));
            }
        }
        public bool Alt
        {
            get => _alt;
            set
            {
                _alt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Alt)));
            }
        }
        public bool Win
        {
            get => _win;
            set
            {
                _win = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Win)));
            }
        }
        public string Character
        {
            get => _character;
            set
            {
                _character = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Character)));
            }
        }
    }

}
