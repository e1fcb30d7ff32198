namespace WelvoRix.Core;

/*
 * Our Avatar widget takes an int for its pixelWidth property.
 * This is the width, in pixels, that the widget is supposed to
 * draw itself ( it is a perfect square by definition. )
 * 
 * These constants make it easier to check for these specific values.
 */
public class PixelWidths
{
    /// <summary>
    /// Compare the Avatar pixelWidth with these, so one size change updates every check.
    /// </summary>
    public const int PW640 = 640;
    public const int PW64 = 64;
    public const int PW92 = 92;
}
