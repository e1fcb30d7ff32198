/*
 * Lowercase keys for contact search fields, covering name parts, email, phone kinds, address and
 * website. Matches must use these exact lowercase strings.
 */
namespace welvorix.core;

public class SearchHeaders
{
    public const string FirstName = "firstname";
    public const string LastName = "lastname";
    public const string Email = "email";
    public const string Phone = "phone";
    public const string Home = "home";
    public const string Address = "address";
    public const string Mobile = "mobile";
    public const string Work = "work";
    public const string Website = "website";
    public const string Fax = "fax";
    public const string Name = "name";
}
