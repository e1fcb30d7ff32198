/*
 * Prism dialog window that loads its XAML layout when constructed and switches itself to full
 * screen once opened.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class CallStatisticsWindow : Window, Prism.Dialogs.IDialogWindow
{
    public Prism.Dialogs.IDialogResult? Result { get; set; }
    
    public CallStatisticsWindow()
    {
        InitializeComponent();
        
        // Runs from the Opened event, so full screen applies only after the window is shown.
        Opened += (_, _) => WindowState = WindowState.FullScreen;
    }
    
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
