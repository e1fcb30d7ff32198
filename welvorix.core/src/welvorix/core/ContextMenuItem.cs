/*
 * Menu entry that links an item name to a contact. Every ItemName set raises PropertyChanged under
 * the name "Name", even when the value is unchanged.
 */
using System.ComponentModel;

namespace welvorix.core;

public class ContextMenuItem : INotifyPropertyChanged
{
    private ContextMenuItemName _name;
    public ContextMenuItemName ItemName { get => _name; set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name")); } }

    public PersonModel Contact;

    public ContextMenuItem() { }

    public ContextMenuItem(ContextMenuItemName name, PersonModel pm)
    {
        ItemName = name;
        Contact = pm;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
