// Added for the WPF program's core (WelvoRix.Core): the enums of this core name their display
// text by a strings.csv key; the text is looked up through the app's IStringResource.
using System.ComponentModel;
using Prism.Ioc;

namespace WelvoRix.Core;

public class LocalizedDescriptionAttribute : DescriptionAttribute
{
    private readonly string _resourceKey;

    public LocalizedDescriptionAttribute(string resourceKey)
    {
        _resourceKey = resourceKey;
    }

    public override string Description => ContainerLocator.Container.Resolve<IStringResource>().GetString(_resourceKey);
}
