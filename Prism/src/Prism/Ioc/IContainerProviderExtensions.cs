/*
 * Generic forms of IsRegistered that turn the type argument into a Type and pass any name through
 * unchanged.
 */
namespace Prism.Ioc
{
    public static class IContainerProviderExtensions
    {
        public static bool IsRegistered<T>(this IContainerProvider provider) =>
            provider.IsRegistered(typeof(T));

        public static bool IsRegistered<T>(this IContainerProvider provider, string name) =>
            provider.IsRegistered(typeof(T), name);
    }
}
