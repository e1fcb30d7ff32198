/*
 * Subclass of CustomTabScreen that adds no members, so it behaves identically.
 */
namespace welvorix.avalonia;

public class CustomTabScreenTablet : CustomTabScreen
{
}
