/*
 * Avalonia binding converters for a single-call tablet turn call state, contact, selection and
 * theme values into booleans, colours, brushes, initials text and bitmaps for XAML bindings. Most
 * read their input with an `as` cast, so null or a value of the wrong type lands in a default
 * branch instead of throwing. The colour and image converters read Application.Current's theme
 * variant each time they run, so their output matches the theme at the moment the binding is
 * evaluated. No ConvertBack does a reverse mapping: each returns an empty string, false or the
 * input, except the inverter.
 */
using Avalonia;
using Avalonia.Controls.Shapes;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Metadata;
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using welvorix.core;


namespace welvorix.avalonia;

public partial class SingleCallTablet : UserControl
{
    /// <summary>
    /// InitializeComponent loads the control's XAML, which is where these converters are expected
    /// to be referenced.
    /// </summary>
    public SingleCallTablet()
    {
        InitializeComponent();
    }
}

// And... converters... for exactly one tablet.
public class CallStateConverter : IValueConverter
{
    /// <summary>
    /// Returns false only for TalkCSD, and true for every other state, for null and for any value
    /// that is not a CallState.
    /// </summary>
    object IValueConverter.Convert(object value, Type targettype, object parameter, CultureInfo culture)
    {
        CallState? state = value as CallState?;

        if (state == null)
        {
            return true;
        }

        return state != CallState.TalkCSD;
    }

    object IValueConverter.ConvertBack(object? value, Type targettype, object? parameter, CultureInfo culture)
    {
        return "";
    }
}

public class ContactIdIconVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Only a boxed long above zero gives false; null, zero, negatives and a boxed int (which `as
    /// long?` turns into null) all give true, e.g. 42L gives false and 0L gives true.
    /// </summary>
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        long? contactId = value as long?;

        if (contactId != null && contactId > 0) return false;
        return true;
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return "";
    }
}

public class BooleanInvertConverter : IValueConverter
{
    /// <summary>
    /// The lifted ! maps true to false and false to true, and leaves null as null; ConvertBack
    /// applies the same negation, so a two-way binding round-trips.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(bool?)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(bool?)value;
    }
}

public class SingleCallConverter : IValueConverter
{
    /// <summary>
    /// Reports only whether a CallViewModel is bound: any instance gives true, null or another type
    /// gives false.
    /// </summary>
    object IValueConverter.Convert(object value, Type targettype, object parameter, CultureInfo culture)
    {
        var cv = value as CallViewModel;

        return cv != null;
    }

    object IValueConverter.ConvertBack(object? value, Type targettype, object? parameter, CultureInfo culture)
    {
        return "";
    }
}

public class ButtonSelectedColourConverter : IValueConverter
{
    /// <summary>
    /// Returns a Color rather than a brush: blue when the bound value is boxed true, otherwise a
    /// background shade for the current theme.
    /// </summary>
    public object Convert(object value, Type targettype, object parameter, CultureInfo culture)
    {
        bool? isselected = value as bool?;
        
        // Equals(true) matches only a boxed bool true, so null, false or a non-bool value fall
        // through to the theme colours.
        if (value?.Equals(true) == true)
        {
            return Color.FromRgb(100, 150, 218);
        }
                
        if (Application.Current!.ActualThemeVariant==Avalonia.Styling.ThemeVariant.Dark)
        {
            return Color.Parse("#292929");
        }

        if (Application.Current!.ActualThemeVariant==Avalonia.Styling.ThemeVariant.Light)
        {
            return Color.Parse("#ffffff");
        }
        
        // Reached only for a theme variant that is neither Dark nor Light.
        return Color.FromRgb(240,240,240);
    }

    public object ConvertBack(object value, Type targettype, object parameter, CultureInfo culture)
    {
        return "";
    }
}

public class AvatarInitialsTextConverter : IValueConverter
{
    /// <summary>
    /// Takes the first two characters of the trimmed string, not one letter per word: "  Ann Lee "
    /// gives "An", "J" gives "J", and null or all-whitespace gives "".
    /// </summary>
    public object Convert(object value, Type targettype, object parameter, CultureInfo culture)
    {
        string? name = value as string;

        if (name == null)
        {
            return "";
        }

        var trimmed = name.Trim();
        if (trimmed.Length==0)
        {
            return "";
        }

        if (trimmed.Length>2)
        {
            return trimmed.Substring(0, 2);
        }
        
        return trimmed;
    }

    public object ConvertBack(object? value, Type targettype, object? parameter, CultureInfo culture)
    {
        return "";
    }
}

public class ContactIdToImageConverter : IValueConverter
{
    /// <summary>
    /// Produces a 60-pixel-wide bitmap of the contact's icon, or null when the value is not a
    /// Contact, when App.GetContactIcon returns null, or when anything throws.
    /// </summary>
    public object? Convert(object? value, Type targettype, object parameter, CultureInfo culture)
    {
        try
        {
            var contact = value as Contact;


            if (contact == null)
            {
                return null;
            }

            var icondata = App.GetContactIcon(contact);

            if (icondata != null)
            {
                // DecodeToWidth scales the height to keep the aspect ratio while decoding to 60
                // pixels wide.
                return Bitmap.DecodeToWidth(icondata, 60);
            }


        }
        catch (Exception ex)
        {
            // The exception is written to standard error and swallowed, so the binding receives
            // null and the view shows no image.
            Console.Error.WriteLine("ContactIdToImageConverter failed: " + ex);
        }

        return null;
    }

    public object ConvertBack(object value, Type targettype, object parameter, CultureInfo culture)
    {
        return "";
    }
}

public class ContactIdVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Unlike the positive-id test above, this uses != 0, so a Contact with a negative ContactId
    /// still counts as visible.
    /// </summary>
    object IValueConverter.Convert(object value, Type targettype, object parameter, CultureInfo culture)
    {
        Contact? contact = value as Contact;
        if (contact==null || contact.ContactId == 0)
        {
            return false;
        }

        return true;
    }

    object IValueConverter.ConvertBack(object value, Type targettype, object parameter, CultureInfo culture)
    {
        return false;
    }
}

public class KeyEnabledConverter : IMultiValueConverter
{
    /// <summary>
    /// Expects the call state first and the keys-hidden flag second; any other count disables the
    /// keys. Keys are off while hidden or while the call is Ringing or RingingOut, and a null or
    /// wrong-typed entry matches none of these, which leaves them enabled.
    /// </summary>
    object? IMultiValueConverter.Convert(IList<object?> values, Type targettype, object? parameter, CultureInfo culture)
    {
        if (values.Count != 2) return false;

        CallState? state = values[0] as CallState?;
        bool? keyshidden = values[1] as bool?;

        if (keyshidden == true || state == CallState.Ringing || state == CallState.RingingOut)
        {
            return false;
        }

        return true;
    }
}

public class IncallBtnColorConverter : IValueConverter
{
    /// <summary>
    /// Picks a warmer tint when on hold, with dark and light shades; every non-Dark variant uses
    /// the light pair, and each call returns a new brush.
    /// </summary>
    object IValueConverter.Convert(object value, Type targettype, object parameter, CultureInfo culture)
    {
        bool? onhold = value as bool?;

        if (Application.Current!.ActualThemeVariant==Avalonia.Styling.ThemeVariant.Dark)
        {
            return onhold?.Equals(true)==true
                ? new SolidColorBrush(Color.FromRgb(41, 31, 31))
                : new SolidColorBrush(Color.FromRgb(41, 41, 41));
        }
        else
        {
            return onhold?.Equals(true)==true
                ? new SolidColorBrush(Color.FromRgb(255, 245, 235)) 
                : new SolidColorBrush(Color.FromRgb(255, 255, 255));
        }
    }

    object IValueConverter.ConvertBack(object value, Type targettype, object parameter, CultureInfo culture)
    {
        return value;
    }
}



public class SingleCallStateEnabledConverter: IMultiValueConverter
{
    /// <summary>
    /// Takes four values in order: state, suppression flag, allow-calls flag and an int id. Ringing
    /// always enables, even with id 0. Otherwise the id must not be 0 and allow-calls must not be
    /// false (null passes both checks, since lifted comparisons with null are unequal). The state
    /// must also avoid Error, Disconnecting, RingingOut and Offline. For example Ready with id 3
    /// gives true, the same with id 0 gives false, and a missing state counts as Ready.
    /// </summary>
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values.Count != 4) return false;

        bool suppressnotifications = false;
        CallState state = CallState.Ready;
        
        CallState? state1 = values[0] as CallState?;
        if (state1!=null) state=(CallState)state1;
        
        bool? suppression = values[1] as bool?;
        if (suppression!=null) suppressnotifications = (bool)suppression;

        bool? allowcalls = values[2] as bool?;
        int? gsid = values[3] as int?;
        
        if (state == CallState.Ringing) return true;

        if (gsid != 0 && allowcalls != false
                      && state != CallState.Error && state != CallState.Disconnecting && state != CallState.RingingOut
                      && state != CallState.Offline)
        {
            return true;
        }

        return false;
    }
}


public class SingleCallStateVisibilityConverter: IMultiValueConverter
{
    /// <summary>
    /// A missing or wrong-typed state defaults to Ready, so only an explicit RingingOut makes this
    /// true.
    /// </summary>
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values.Count != 1) return false;

        bool suppressnotifications = false;
        CallState state = CallState.Ready;
        
        CallState? state1 = values[0] as CallState?;
        if (state1!=null) state=(CallState)state1;
        
        if (state == CallState.RingingOut) return true;

        return false;
    }
}


public class SingleCallStateNotRingingConverter: IValueConverter
{
    /// <summary>
    /// False for null, Ready, RingingOut and Disconnecting; every other state, Ringing and TalkCSD
    /// included, gives true.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        CallState? state = value as CallState?;
        if (state==null)
        {
            return false;
        }

        if (state==CallState.Ready || state==CallState.RingingOut || state==CallState.Disconnecting)
        {
            return false;
        }
        return true;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value;
    }
}

public class IncomingCallState: IValueConverter
{
    /// <summary>
    /// True only for Ringing; null and all other states give false.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        CallState? state = value as CallState?;
        if (state==null)
        {
            return false;
        }

        if (state==CallState.Ringing)
        {
            return true;
        }
        return false;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value;
    }
}

public class AddVideoConverter : IValueConverter
{
    /// <summary>
    /// Builds a new video icon bitmap on each call, and only the Dark branch looks at the bound
    /// value. Under Dark the plain icon is returned unless the value is a KeyState with
    /// VideoEnabled true. Under Light two icons are composited. Any other variant gets the plain
    /// background icon.
    /// </summary>
    object IValueConverter.Convert(object value, Type targettype, object parameter, CultureInfo culture)
    {
        if (Application.Current!.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark)
        {
            var img = new Bitmap(App.GetResource("Assets.Tablet.BoldVideo.png")!);
            var key = value as KeyState;
            

            if (key?.VideoEnabled != true)
            {
                return img;
            }

            var srcBmp = img;

            // Matches the source's pixel size so the icon can be redrawn one-to-one.
            var bmpWithoutAlpha = new RenderTargetBitmap(
                new PixelSize(srcBmp.PixelSize.Width, srcBmp.PixelSize.Height)
            );

            using (var ctx = bmpWithoutAlpha.CreateDrawingContext(true))
            {
                // Filling white first and then drawing the icon over it replaces transparent
                // pixels with white.
                ctx.FillRectangle(Brushes.White, new Rect(0, 0, srcBmp.PixelSize.Width, srcBmp.PixelSize.Height));
                ctx.DrawImage(srcBmp, new Rect(0, 0, srcBmp.PixelSize.Width, srcBmp.PixelSize.Height));
            }

            return bmpWithoutAlpha;
        }
        
        var backimg = new Bitmap(App.GetResource("Assets.Tablet.BoldVideo.png")!);

        // Non-Dark variants other than Light return the background icon unscaled.
        if (Application.Current!.ActualThemeVariant != Avalonia.Styling.ThemeVariant.Light)
        {
            return backimg;
        }
        
        var frontimg = new Bitmap(App.GetResource("Assets.IncallButtons.BoldVideo.png")!);
        
        const int frontWidth = 30;
        const int frontHeight = 30;

        // Fixed size for the output combined bitmap
        int canvasWidth = 60;
        int canvasHeight = 60;

        // Create a RenderTargetBitmap to draw onto
        var renderTarget = new RenderTargetBitmap(new PixelSize(canvasWidth, canvasHeight), new Vector(96, 96));

        // Draw background at (0, 0) with size (60, 60)
        using (var ctx = renderTarget.CreateDrawingContext(true))
        {
            // The background image is stretched to fill the whole 60x60 canvas.
            ctx.DrawImage(backimg, new Rect(0, 0, canvasWidth, canvasHeight));

            // Calculate position for the front image to be centered
            double x = (canvasWidth - frontWidth) / 2.0;
            // (60 - 30) / 2 = 15, so the 30x30 front icon is drawn from (15,15) to (45,45),
            // centred on the canvas.
            double y = (canvasHeight - frontHeight) / 2.0;

            ctx.DrawImage(frontimg, new Rect(x, y, frontWidth, frontHeight));
        }

        return renderTarget;
    }

    /// <summary>
    /// Returns the bound value unchanged, so writing an image back does no conversion.
    /// </summary>
    object IValueConverter.ConvertBack(object value, Type targettype, object parameter, CultureInfo culture)
    {
        return value;
    }
}
