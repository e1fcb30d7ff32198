/*
 * Code-behind for a video settings view that passes camera and video-quality combo box changes to
 * commands on its VideoSettingsViewModel data context, and logs each DataContext change to a text
 * file.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Prism.Mvvm;
using welvorix.core;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace welvorix.avalonia
{
    public partial class VideoSettings : UserControl
    {
        public VideoSettings()
        {
            InitializeComponent();
            // Each DataContext change overwrites the file with the new context's full type name,
            // or NULL; any exception from the write is discarded.
            DataContextChanged += (s, e) =>
            {
                try
                {
                    File.WriteAllText(@"C:\avalonia\vs_dc_debug.txt",
                        $"DataContext type: {DataContext?.GetType().FullName ?? "NULL"}\n");
                }
                catch { }
            };
        }
        private void CameraItem_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                // DataContext must already be a VideoSettingsViewModel, or this cast throws.
                VideoSettingsViewModel viewModel = (VideoSettingsViewModel)DataContext!;
                
                viewModel.CameraChangedCommand.Execute();
            }
        }

        private void VideoQuality_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                // SelectedValue must hold a VideoQuality; a null selection makes this unboxing
                // cast throw.
                VideoQuality selection = (VideoQuality)comboBox.SelectedValue!;
                VideoSettingsViewModel viewModel = (VideoSettingsViewModel)DataContext!;

                viewModel.VideoQualityCommand.Execute(selection);
            }
        }
    }
}
