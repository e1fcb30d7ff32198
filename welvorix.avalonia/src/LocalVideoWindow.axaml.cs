/*
 * Plain window that Prism's dialog service can show through IDialogWindow, keeping the dialog
 * outcome in Result.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Prism.Dialogs;

namespace welvorix.avalonia;

public partial class LocalVideoWindow : Window, IDialogWindow
{
    public IDialogResult? Result { get; set; }

    public LocalVideoWindow()
    {
        InitializeComponent();
    }
}
