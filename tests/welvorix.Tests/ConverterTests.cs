/*
 * Each test calls one converter's Convert directly with hand-built values and checks the result.
 * Tests marked AvaloniaFact run on the headless Avalonia platform, which the brush-building
 * converters and the recording converter run under. The recording test writes a real WAV file into
 * the recordings folder and deletes it in a finally block.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using NAudio.Wave;
using Xunit;
using welvorix.avalonia;
using welvorix.core;

namespace welvorix.Tests;

/// <summary>
/// Shared converters whose rules the screens rest on: the back button of a detail page, the
/// duration column of a recent call, the call buttons' background, a favourite's lamp and a
/// recording's slider.
/// </summary>
public class ConverterTests
{
    [Fact]
    public void BackButtonShowsOnlyOnANarrowDetailPage()
    {
        var converter = new ViewModeVisibilityConverter();
        // The values are the view mode string and then a wide-layout flag; only DetailMode on a
        // narrow layout shows the button.
        object Show(string mode, bool wide) => converter.Convert(new object[] { mode, wide }, typeof(bool), null, CultureInfo.InvariantCulture);

        Assert.Equal(true, Show("DetailMode", false));
        Assert.Equal(false, Show("DetailMode", true));
        Assert.Equal(false, Show("MasterMode", false));
    }

    [Fact]
    public void CallDurationShowsItsLargestUnitFirst()
    {
        var start = new DateTime(2024, 1, 1, 10, 0, 0);
        // The call lasts 3 minutes 2 seconds, and the text has no hour part.
        var detail = new CallDetail { startdate = start, endDate = start.AddMinutes(3).AddSeconds(2) };

        var text = new TimeDurationStringConverter().Convert(detail, typeof(string), null, CultureInfo.InvariantCulture);

        Assert.Equal("3m 2s", text);
    }

    [AvaloniaFact]
    public void ACallButtonShowsWhetherItIsSelected()
    {
        var converter = new ButtonSelectedColourConverter();
        // The brush is cast to ISolidColorBrush so its colour can be compared.
        Color Background(bool selected) => ((ISolidColorBrush)converter.Convert(selected, typeof(IBrush), null, CultureInfo.InvariantCulture)).Color;

        Assert.Equal(Color.Parse("#D7D7D7"), Background(true));
        Assert.Equal(Color.Parse("#EDEDED"), Background(false));
    }

    [AvaloniaFact]
    public void AFavouriteRingingShowsOrangeAndOnACallGreen()
    {
        var converter = new MergedStatusColorConverter();
        Color Lamp(BLFState state) => ((ISolidColorBrush)converter.Convert(
            new object[] { new ObservableCollection<BLFInfo> { new BLFInfo { State = state } }, null, true, false }, typeof(IBrush), null, CultureInfo.InvariantCulture)).Color;

        Assert.Equal(Color.Parse("#FF9800"), Lamp(BLFState.Ringing));
        Assert.Equal(Color.Parse("#4CAF50"), Lamp(BLFState.Talking));
    }

    [AvaloniaFact]
    public void ARecordingFoundAgainInTheRecordingsFolderGivesTheSliderItsLength()
    {
        // The stored path names a folder the recording is no longer in; the file is in the recordings folder.
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
        var file = Path.Combine(EnvironmentUtils.GetFolderPath(true), "rec-1001-moved.wav");
        // At 8000 samples per second, 16-bit mono is 16000 bytes a second, so 32000 zero bytes
        // make a 2-second file.
        using (var writer = new WaveFileWriter(file, new WaveFormat(8000, 16, 1)))
            writer.Write(new byte[32000], 0, 32000);
        try
        {
            // Only the file name matches the file written above, yet the result is 2 seconds, so
            // the file was found in the recordings folder.
            Assert.Equal(2, new RecordingMaxValueConverter().Convert("/home/old/Documents/rec-1001-moved.wav", typeof(double), null, CultureInfo.InvariantCulture));
        }
        finally { File.Delete(file); }
    }
}
