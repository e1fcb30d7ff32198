namespace welvorix.implementation;

/// <summary>
/// One coloured piece of a message, shown as a rounded tag (MessageDetail.axaml).
/// </summary>
public class MessageDetailPart
{
    public Avalonia.Media.Color MessageColor { get; set; }
    public string MessageString { get; set; }
}
