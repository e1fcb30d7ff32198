/*
 * Code-behind for an Avalonia user control whose constructor only loads its markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class About : UserControl
{
	public About()
	{
		InitializeComponent();
	}
}
