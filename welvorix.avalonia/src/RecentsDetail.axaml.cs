/*
 * Shows a delete-recording confirmation as an overlay dialog, driven by the view model in
 * DataContext. The control watches that model's DeleteRecordingConfirmVisible flag. When the flag
 * turns true it builds a dimmed backdrop and a centred dialog in the window's overlay layer; when
 * it turns false it removes them. The dialog's buttons call the model's cancel and confirm
 * commands. A slider handler passes the slider position and its CallDetail to the model.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using welvorix.services;

namespace welvorix.avalonia;

public partial class RecentsDetail : UserControl
{
	/// <summary>
	/// Overlay tree currently added to the overlay layer, or null when no dialog is shown;
	/// RemoveOverlay detaches it through this field.
	/// </summary>
	private Grid? _overlayRoot;
	/// <summary>
	/// Kept so the PropertyChanged handler can be unhooked from this exact model when DataContext
	/// changes.
	/// </summary>
	private RecentsDetailViewModel? _subscribedVm;

	public RecentsDetail()
	{
		InitializeComponent();
		DataContextChanged += OnDataContextChanged;
		// The overlay lives in the window's overlay layer rather than under this control, so it
		// would stay on screen after detaching without this.
		DetachedFromVisualTree += (_, _) => RemoveOverlay();
	}

	private void OnDataContextChanged(object? sender, EventArgs e)
	{
		// Unhooking first stops a replaced view model from still toggling this control's overlay.
		if (_subscribedVm != null)
			_subscribedVm.PropertyChanged -= OnVmPropertyChanged;

		// A DataContext of any other type gives null, leaving no subscription.
		_subscribedVm = DataContext as RecentsDetailViewModel;

		if (_subscribedVm != null)
			_subscribedVm.PropertyChanged += OnVmPropertyChanged;
	}

	private void OnVmPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName != nameof(RecentsDetailViewModel.DeleteRecordingConfirmVisible))
			return;

		if (_subscribedVm == null)
			return;

		if (_subscribedVm.DeleteRecordingConfirmVisible)
			ShowOverlay();
		else
			RemoveOverlay();
	}

	private void ShowOverlay()
	{
		// Null when the control is not attached to a window, in which case no dialog appears even
		// though the flag is true.
		var overlay = OverlayLayer.GetOverlayLayer(this);
		if (overlay == null)
			return;

		// Remove any existing overlay before adding a new one
		RemoveOverlay();

		// Full-screen dimmed backdrop
		var backdrop = new Border
		{
			HorizontalAlignment = HorizontalAlignment.Stretch,
			VerticalAlignment = VerticalAlignment.Stretch,
			Background = new SolidColorBrush(Color.FromArgb(178, 0, 0, 0))
		};

		// Confirmation message
		var headerText = new TextBlock
		{
			Text = "Delete recording?",
			HorizontalAlignment = HorizontalAlignment.Center,
			FontSize = 18,
			FontWeight = FontWeight.SemiBold
		};

		var detailText = new TextBlock
		{
			Text = "This recording will be permanently removed.",
			HorizontalAlignment = HorizontalAlignment.Center,
			TextAlignment = TextAlignment.Center,
			TextWrapping = TextWrapping.Wrap,
			Margin = new Thickness(0, 10, 0, 0)
		};

		var message = new StackPanel
		{
			HorizontalAlignment = HorizontalAlignment.Center,
			Children = { headerText, detailText }
		};
		// Message docks to the top and buttons to the bottom of the fixed 320 by 200 panel.
		DockPanel.SetDock(message, Dock.Top);

		// Cancel Button
		var cancelBtn = new Button
		{
			Content = "Cancel",
			Width = 110,
			Height = 40,
			HorizontalContentAlignment = HorizontalAlignment.Center,
			VerticalContentAlignment = VerticalAlignment.Center
		};
		cancelBtn.Click += (_, _) =>
		{
			_subscribedVm?.CancelDeleteRecordingCommand.Execute();
		};

		// Delete Button
		var okBtn = new Button
		{
			Content = "Delete",
			Width = 110,
			Height = 40,
			HorizontalContentAlignment = HorizontalAlignment.Center,
			VerticalContentAlignment = VerticalAlignment.Center,
			Background = new SolidColorBrush(Color.FromRgb(193, 57, 57)),
			Foreground = Brushes.White
		};
		okBtn.Click += (_, _) =>
		{
			_subscribedVm?.ConfirmDeleteRecordingCommand.Execute();
		};

		var buttonPanel = new StackPanel
		{
			Orientation = Orientation.Horizontal,
			HorizontalAlignment = HorizontalAlignment.Center,
			VerticalAlignment = VerticalAlignment.Bottom,
			Spacing = 20,
			Margin = new Thickness(0, 20, 0, 0)
		};
		buttonPanel.Children.Add(cancelBtn);
		buttonPanel.Children.Add(okBtn);
		DockPanel.SetDock(buttonPanel, Dock.Bottom);

		var alertLayout = new DockPanel
		{
			Margin = new Thickness(20)
		};
		alertLayout.Children.Add(message);
		alertLayout.Children.Add(buttonPanel);

		// White popup panel centred on page
		var popup = new Border
		{
			Width = 320,
			Height = 200,
			CornerRadius = new CornerRadius(15),
			Background = Brushes.White,
			HorizontalAlignment = HorizontalAlignment.Center,
			VerticalAlignment = VerticalAlignment.Center,
			Child = alertLayout
		};

		// Overlay root fills the overlay layer with its width and height
		_overlayRoot = new Grid
		{
			HorizontalAlignment = HorizontalAlignment.Stretch,
			VerticalAlignment = VerticalAlignment.Stretch
		};
		// Binding to the layer's Bounds keeps the backdrop covering the whole layer when the
		// window is resized.
		_overlayRoot.Bind(WidthProperty,  new Avalonia.Data.Binding("Bounds.Width")  { Source = overlay });
		_overlayRoot.Bind(HeightProperty, new Avalonia.Data.Binding("Bounds.Height") { Source = overlay });
		_overlayRoot.Children.Add(backdrop);
		_overlayRoot.Children.Add(popup);

		overlay.Children.Add(_overlayRoot);
	}

	private void RemoveOverlay()
	{
		if (_overlayRoot == null)
			return;

		// If the parent is not a Panel, the lookup falls back to the overlay layer of this
		// control.
		var overlay = _overlayRoot.Parent as Panel ?? OverlayLayer.GetOverlayLayer(this);
		overlay?.Children.Remove(_overlayRoot);
		// Clearing the field makes later calls no-ops until ShowOverlay builds a new tree.
		_overlayRoot = null;
	}

	private void Slider_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
	{
		// PropertyChanged fires for every slider property, so only Value changes are forwarded.
		if (e.Property.Name == "Value") // only handle slider position change
		{
			if (sender is Slider swiper)
			{
				if(swiper.DataContext != null)
				{
					// The cast requires the slider's DataContext to be a CallDetail; the command
					// receives an array of that item and the new position.
					CallDetail cd = (CallDetail)swiper.DataContext;
					double pos = swiper.Value;
					((RecentsDetailViewModel)DataContext!).SetSliderPositionCommand.Execute(new object[] { cd, pos });
				}
			}
		}
	}
}
