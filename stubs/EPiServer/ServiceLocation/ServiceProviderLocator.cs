// Plain stand-in for the CMS API (not the real product): the service locator over the app's service provider.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.ServiceLocation;

/// <summary>
/// Resolves from the current request's services while a request is running (so scoped services
/// work), else from the app's root provider.
/// </summary>
public sealed class ServiceProviderLocator : IServiceLocator
{
    private readonly IServiceProvider _root;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public ServiceProviderLocator(IServiceProvider root)
    {
        _root = root ?? throw new ArgumentNullException(nameof(root));
        _httpContextAccessor = root.GetService<IHttpContextAccessor>();
    }

    private IServiceProvider Provider => _httpContextAccessor?.HttpContext?.RequestServices ?? _root;

    public object GetService(Type serviceType) => Provider.GetService(serviceType);

    public T GetInstance<T>() => Provider.GetRequiredService<T>();

    public bool TryGetExistingInstance<T>(out T instance)
    {
        instance = Provider.GetService<T>();
        return instance != null;
    }
}
