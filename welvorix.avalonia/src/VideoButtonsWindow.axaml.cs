/*
 * Avalonia window that Prism can host as a dialog, through its IDialogWindow interface.
 */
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

    /// <summary>
    /// IDialogWindow requires this property; it stays null until something assigns it.
    /// </summary>
    public IDialogResult? Result { get; set; }
}
