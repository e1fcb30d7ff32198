/*
 * Avalonia user control whose constructor builds its content from the generated XAML initializer.
 */
namespace welvorix.avalonia;

public partial class VoiceMessages : Avalonia.Controls.UserControl
{
	public VoiceMessages()
	{
		InitializeComponent(true);
	}
}
