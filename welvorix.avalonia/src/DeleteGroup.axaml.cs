/*
 * Avalonia user control whose content comes entirely from its paired XAML markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class DeleteGroup : UserControl
{
	public DeleteGroup()
	{
		// Builds the child controls from that markup; without this call the control shows nothing.
		InitializeComponent();
	}
}
