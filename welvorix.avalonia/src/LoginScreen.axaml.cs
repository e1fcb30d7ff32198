/*
 * Avalonia user control whose content is defined in paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace welvorix.avalonia;

public partial class LoginScreen : UserControl
{
	public LoginScreen()
	{
		// Loads that markup; its declared child controls exist only after this.
		this.InitializeComponent();
	}
}
