using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;



namespace welvorix.avalonia
{
	/// <summary>
    /// UserControl for managing paid app subscriptions.
    /// </summary>
	public partial class Subscriptions : UserControl
	{
		/// <summary>
        /// Default constructor for Subscription management screen.
        /// </summary>
		public Subscriptions()
		{
			// Builds the control tree from the paired XAML; must run before anything else.
			InitializeComponent();
		}
    }
}
