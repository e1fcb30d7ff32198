// Namespaces the code names in using directives and that hold nothing of their own.
namespace welvorix.events { }

namespace welvorix.core.Navigation
{
    internal static class NamespaceAnchor { }
}
