/*
 * Code-behind for a device preferences control. Each selection-changed handler casts the
 * DataContext to PreferencesScreenViewModel and runs that view model's command for the changed
 * device: speaker/playout, microphone/record, ring playout or camera. The two playout handlers act
 * only while the drop-down is open; the others act on every selection change.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Interactivity;
using welvorix.core;

namespace welvorix.avalonia
{
  public partial class Devices : UserControl
  {
    public Devices()
    {
      InitializeComponent();
    }

    private void Speaker_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        // The cast throws if the DataContext is some other type, and a null DataContext fails at
        // the Execute call, so this control needs a PreferencesScreenViewModel as its DataContext.
        var vm = (PreferencesScreenViewModel)DataContext!;
        // Selection changes made while the drop-down is closed do not run the playout command.
        if (comboBox.IsDropDownOpen)
        {
          vm.PlayoutDeviceChangedCommand.Execute();
        }
      }
    }
    private void Microphone_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        var vm = (PreferencesScreenViewModel)DataContext!;
        // There is no drop-down check here, so every selection change runs the record command.
        vm.RecordDeviceChangedCommand.Execute();
      }
    }

    private void PlayoutDeviceItem_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        var vm = (PreferencesScreenViewModel)DataContext!;
        // This is the same open-drop-down check as the speaker handler, so both raise the same
        // playout command under the same condition.
        if (comboBox.IsDropDownOpen)
        {
          vm.PlayoutDeviceChangedCommand.Execute();
        }
      }
    }
    private void RecordDeviceItem_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        var vm = (PreferencesScreenViewModel)DataContext!;
        vm.RecordDeviceChangedCommand.Execute();
      }
    }
    private void OnRingPlayoutItem_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        var vm = (PreferencesScreenViewModel)DataContext!;
        // Ringing has its own command, separate from the playout one, and it runs on every
        // selection change.
        vm.RingPlayoutDeviceChangedCommand.Execute();
      }
    }

    private void CameraItem_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        var vm = (PreferencesScreenViewModel)DataContext!;
        vm.CameraChangedCommand.Execute();
      }
    }
  }
}
