// Plain stand-in for the CMS API (not the real product): the process-wide service locator.
namespace EPiServer.ServiceLocation;

public static class ServiceLocator
{
    private static IServiceLocator _current = new EmptyServiceProvider();

    /// <summary>An EmptyServiceProvider until the host calls SetServiceProvider.</summary>
    public static IServiceLocator Current => _current;

    /// <summary>Called by the host at start with the app's service provider (the last call wins).</summary>
    public static void SetServiceProvider(IServiceProvider serviceProvider) =>
        _current = serviceProvider is null ? new EmptyServiceProvider() : new ServiceProviderLocator(serviceProvider);
}
