/*
 * Holds thirteen menu labels as bindable properties. SetProperty stores a value and raises a
 * change notification only when it differs from the old one, so bound menu items refresh in place
 * when another language's texts are assigned.
 */
using Prism.Mvvm;

namespace WelvoRix.Windows.ViewModels
{
    /// <summary>
    /// The menu's texts in the chosen language; each property notifies when it is set.
    /// </summary>
    public class LanguageValue : BindableBase
    {
        /// <summary>
        /// All fields start as null, so each label reads null until its text is first set.
        /// </summary>
        private string _softphone, _account, _preferences, _messages, _video, _exit, _contacts, _newGroup,
            _addContact, _importContacts, _help, _checkforUpdates, _about;

        /// <summary>
        /// Each property follows the same pattern, and the name passed to the notification comes
        /// from the calling property, so renaming a property keeps its notification correct.
        /// </summary>
        public string Softphone { get => _softphone; set => SetProperty(ref _softphone, value); }
        public string Account { get => _account; set => SetProperty(ref _account, value); }
        public string Preferences { get => _preferences; set => SetProperty(ref _preferences, value); }
        public string Messages { get => _messages; set => SetProperty(ref _messages, value); }
        public string Video { get => _video; set => SetProperty(ref _video, value); }
        public string Exit { get => _exit; set => SetProperty(ref _exit, value); }
        public string Contacts { get => _contacts; set => SetProperty(ref _contacts, value); }
        public string NewGroup { get => _newGroup; set => SetProperty(ref _newGroup, value); }
        public string AddContact { get => _addContact; set => SetProperty(ref _addContact, value); }
        public string ImportContacts { get => _importContacts; set => SetProperty(ref _importContacts, value); }
        public string Help { get => _help; set => SetProperty(ref _help, value); }
        public string CheckforUpdates { get => _checkforUpdates; set => SetProperty(ref _checkforUpdates, value); }
        public string About { get => _about; set => SetProperty(ref _about, value); }
    }
}
