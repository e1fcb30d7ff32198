/*
 * Another code-behind whose control takes all its content from its own separate XAML file.
 */
using Avalonia.Controls;


namespace welvorix.avalonia;

public partial class SignInScreenTablet : UserControl
{
	public SignInScreenTablet()
	{
		// Builds the controls declared in this class's own .axaml file.
		this.InitializeComponent();
	}
}
