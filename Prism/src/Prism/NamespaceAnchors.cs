// Namespaces that callers name in using directives and take no type from: App.axaml.cs imports
// Prism.DryIoc (DryIocContainerExtension lives in Prism.Ioc), PermissionsScreenViewModel imports
// Prism.Services and RegistrationControl.UserAgentAndPush.cs Prism.Services.Dialogs (dialogs live in Prism.Dialogs).
// Each only has to exist.
namespace Prism.DryIoc
{
    internal static class NamespaceAnchor { }
}

namespace Prism.Services.Dialogs
{
    internal static class NamespaceAnchor { }
}
