/*
 * Forwards audio-settings UI events to the SetSoundsViewModel held in DataContext by running its
 * commands. Speaker selections run the playout command only while the drop-down is open, so
 * changes made while it is closed are ignored; microphone selections always run the record
 * command.
 */
using Avalonia.Controls;
namespace welvorix.avalonia;

public partial class SetSounds : UserControl
{
    public SetSounds()
    {
        InitializeComponent();
    }
    
    private void Speaker_OnSelectionChanged(object?sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox cb)
        {
            // Throws if DataContext is null or not a SetSoundsViewModel.
            var vm = (SetSoundsViewModel)DataContext!;
            if (cb.IsDropDownOpen)
            {
                vm.PlayoutDeviceChangedCommand.Execute();
            }
        }
    }
    private void Microphone_OnSelectionChanged(object?sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox cb)
        {
            var vm = (SetSoundsViewModel)DataContext!;
            // Unlike the speaker handlers, there is no IsDropDownOpen check here.
            vm.RecordDeviceChangedCommand.Execute();
        }
    }
    private void PlayoutDeviceItem_OnSelectionChanged(object?sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox cb)
        {
            var vm = (SetSoundsViewModel)DataContext!;
            if (cb.IsDropDownOpen)
            {
                vm.PlayoutDeviceChangedCommand.Execute();
            }
        }
    }
    private void RecordDeviceItem_OnSelectionChanged(object?sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox cb)
        {
            var vm = (SetSoundsViewModel)DataContext!;
            vm.RecordDeviceChangedCommand.Execute();
        }
    }

    private void Slider_PropertyChanged(object?sender, Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        // PropertyChanged fires for every Slider property, so this name filter restricts handling
        // to value changes.
        if (e.Property.Name == "Value")
        {
            var s = sender as Slider;
            var vm = (SetSoundsViewModel)DataContext!;
            if (s != null)
               vm.Volume = (int)s.Value;
            // Runs even when the sender is not a Slider, with Volume left unchanged.
            vm.VolumeCommand.Execute();
        }
    }

}
