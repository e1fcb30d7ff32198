// Stands in for DryIoc's Rules, Reuse and IfAlreadyRegistered: only the members Prism's
// DryIocContainerExtension calls.
namespace DryIoc;

/// <summary>
/// Container rules; by default registering a disposable type as transient throws, because the
/// container would not dispose what it creates.
/// </summary>
public sealed class Rules
{
    public static readonly Rules Default = new Rules(true);

    internal bool ThrowOnRegisteringDisposableTransient { get; }

    private Rules(bool throwOnRegisteringDisposableTransient) =>
        ThrowOnRegisteringDisposableTransient = throwOnRegisteringDisposableTransient;

    public Rules WithoutThrowOnRegisteringDisposableTransient() => new Rules(false);
}

/// <summary>
/// Transient creates a new instance on every resolve; Singleton creates one on first resolve and
/// hands it back afterwards.
/// </summary>
public sealed class Reuse
{
    public static readonly Reuse Transient = new Reuse();
    public static readonly Reuse Singleton = new Reuse();

    private Reuse() { }
}

/// <summary>
/// Replace: a new registration for the same service type and key takes the place of the earlier one.
/// </summary>
public enum IfAlreadyRegistered
{
    Replace,
}
