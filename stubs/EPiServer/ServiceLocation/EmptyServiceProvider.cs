// Plain stand-in for the CMS API (not the real product): the service locator before the host has set one.
namespace EPiServer.ServiceLocation;

/// <summary>Knows no services (callers test for this class by name).</summary>
public sealed class EmptyServiceProvider : IServiceLocator
{
    public object GetService(Type serviceType) => null;

    public T GetInstance<T>() =>
        throw new InvalidOperationException($"No service for {typeof(T)}: the service locator has not been set (call ServiceLocator.SetServiceProvider at start)");

    public bool TryGetExistingInstance<T>(out T instance)
    {
        instance = default;
        return false;
    }
}
