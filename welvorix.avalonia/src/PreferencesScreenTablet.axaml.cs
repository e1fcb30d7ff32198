/*
 * Forwards the user's language and video-quality combo box choices from this view to commands on
 * its PreferencesScreenViewModel data context.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using welvorix.core;

namespace welvorix.avalonia;

public partial class PreferencesScreenTablet : UserControl
{
	public PreferencesScreenTablet()
	{
		InitializeComponent();
	}

	private void Languages_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
	{
		// A null selection or any other sender is ignored; the command receives the language's
		// Name rather than the LanguageString itself.
		if (sender is ComboBox comboBox && comboBox.SelectedValue is LanguageString language)
		{
			var selectedItem = language.Name;
			// DataContext must be a PreferencesScreenViewModel here, or the cast throws.
			var viewModel = (PreferencesScreenViewModel)DataContext!;

			viewModel.LanguageChangedCommand.Execute(selectedItem);
		}
	}

	private void VideoQuality_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
	{
		if (sender is ComboBox comboBox && comboBox.SelectedValue is VideoQuality q)
		{
			((PreferencesScreenViewModel)DataContext!).VideoQualityCommand.Execute(q);
		}
	}
}
