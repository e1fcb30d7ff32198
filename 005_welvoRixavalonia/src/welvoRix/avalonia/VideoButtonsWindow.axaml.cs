using Avalonia.Controls;
using Prism.Dialogs;
using System;
using System.Threading.Tasks;

namespace welvorix.avalonia;

public partial class VideoButtonsWindow : Window, IDialogWindow
{
    public VideoButtonsWindow()
    {
        InitializeComponent();
    }

    public IDialogResult? Result { get; set; }

    /// <summary>
    /// These explicit members pass Prism's IDialogWindow calls and events straight to this Window's
    /// own members, so the dialog service can drive it.
    /// </summary>
    void IDialogWindow.Close() => Close();

    WindowBase? IDialogWindow.Owner => Owner;

    Task IDialogWindow.ShowDialog(Window owner) => ShowDialog(owner);

    event EventHandler? IDialogWindow.Opened
    {
        add => Opened += value;
        remove => Opened -= value;
    }

    event EventHandler<WindowClosingEventArgs>? IDialogWindow.Closing
    {
        add => Closing += value;
        remove => Closing -= value;
    }
}
