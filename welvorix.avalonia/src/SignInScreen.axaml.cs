/*
 * Code-behind for a user control whose content is defined entirely in its XAML markup.
 */
using Avalonia.Controls;


namespace welvorix.avalonia;

public partial class SignInScreen : UserControl
{
	public SignInScreen()
	{
		// Loads the paired .axaml markup; without this call the control shows nothing.
		this.InitializeComponent();
	}
}
