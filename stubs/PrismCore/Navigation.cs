// Stands in for Prism's navigation parameters (Prism.Navigation) and the region manager type
// (Prism.Navigation.Regions) as the PascalCase libraries name them.
namespace Prism.Navigation
{
    public class NavigationParameters : Dictionary<string, object>
    {
    }
}

namespace Prism.Navigation.Regions
{
    public interface IRegionManager
    {
    }
}
