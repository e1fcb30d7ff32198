// Stands in for the Parse SDK's namespace Parse.Infrastructure.Utilities: the code names it in
// using directives and calls nothing of it, so it only has to exist.
namespace Parse.Infrastructure.Utilities;

internal static class NamespaceAnchor
{
}
