/*
 * Holds the process-wide container. SetContainerExtension keeps the factory and creates the first
 * container at once; ResetContainer replaces it with a fresh container from that factory, or
 * clears it if no factory was set, after which Container and Current throw.
 */
using System;

namespace Prism.Ioc
{
    public static class ContainerLocator
    {
        private static IContainerExtension? _container;
        private static Func<IContainerExtension>? _factory;

        public static IContainerProvider Container => Current;

        public static IContainerExtension Current =>
            _container ?? throw new InvalidOperationException(
                "ContainerLocator has not been initialized. Call SetContainerExtension first.");

        public static bool IsInitialized => _container != null;

        public static void SetContainerExtension(Func<IContainerExtension> extension)
        {
            _factory = extension;
            _container = extension();
        }

        public static void ResetContainer() => _container = _factory?.Invoke();
    }
}
