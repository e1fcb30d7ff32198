namespace welvorix.avalonia;

/// <summary>
/// The SIP account lists name EnabledBrandColourConverter by this key: brand colour for an active
/// account, grey otherwise.
/// </summary>
public class EnabledColourConverter : EnabledBrandColourConverter
{
}
