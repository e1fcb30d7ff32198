/*
 * RegisterMany registers T as a singleton of itself and returns the registry for chaining.
 */
namespace Prism.Ioc
{
    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterMany<T>(this IContainerRegistry registry)
        {
            registry.RegisterSingleton<T>();
            return registry;
        }
    }
}
