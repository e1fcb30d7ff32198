/*
 * Exception for failures to resolve a service from the container; the Type-based constructor
 * builds its message from the type's full name.
 */
using System;

namespace Prism.Ioc
{
    public class ContainerResolutionException : Exception
    {
        public ContainerResolutionException() { }
        public ContainerResolutionException(string message) : base(message) { }
        public ContainerResolutionException(string message, Exception inner) : base(message, inner) { }
        public ContainerResolutionException(Type serviceType, Exception inner) : base($"Could not resolve type '{serviceType.FullName}'.", inner) { }
    }
}
