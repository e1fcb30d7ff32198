/*
 * User control whose content is loaded from its markup file.
 */
using Avalonia.Controls;


namespace welvorix.avalonia;

public partial class FileOfferDialog : UserControl
{
    public FileOfferDialog()
    {
        InitializeComponent();
    }
}
