/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace welvorix.avalonia;

public partial class BuddyTypePickerDialog : UserControl
{
	public BuddyTypePickerDialog()
	{
		InitializeComponent();
	}
}
