/*
 * Pairs a context-menu action with the contact it applies to. Changing ItemName raises
 * PropertyChanged, while Contact is a plain field that raises no notification.
 */
using System.ComponentModel;

namespace WelvoRix.Core;

public class ContextMenuItem: INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    private ContextMenuItemName _name;
    
    public ContextMenuItem() { }

    public ContextMenuItem(ContextMenuItemName name, PersonModel pm)
    {
        ItemName = name;
        Contact = pm;
    }
    public ContextMenuItemName ItemName
    {
        get => _name;
        set
        {
            _name = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
        }
    }

    public PersonModel Contact;

}
