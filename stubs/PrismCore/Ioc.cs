// Stands in for Prism's container access (Prism.Ioc): the application's container, reachable
// from anywhere through ContainerLocator once the application has set it.
namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class ContainerLocator
    {
        private static Lazy<IContainerProvider> _lazyContainer;

        public static IContainerProvider Container => _lazyContainer?.Value;

        public static void SetContainerExtension(Func<IContainerProvider> factory)
            => _lazyContainer = new Lazy<IContainerProvider>(factory);
    }
}
