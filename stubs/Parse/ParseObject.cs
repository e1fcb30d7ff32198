// Stands in for the Parse SDK's ParseObject (a backend object of key/value fields).
namespace Parse;

public partial class ParseObject
{
}
