namespace welvorix.avalonia;

/// <summary>
/// The contact display of the wide layout: the same view as DisplayContact, registered under its
/// own name for the contacts and favourites detail regions.
/// </summary>
public class DisplayContactTablet : DisplayContact
{
}
