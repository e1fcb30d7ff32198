// Stands in for the Parse SDK's namespaces Parse.Infrastructure.Control, .Execution and .Data:
// welvorix.business names them in using directives and calls nothing of them, so they only have to exist.
namespace Parse.Infrastructure.Control
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Parse.Infrastructure.Execution
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Parse.Infrastructure.Data
{
    internal static class NamespaceAnchor
    {
    }
}
