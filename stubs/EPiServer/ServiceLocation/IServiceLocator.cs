// Plain stand-in for the CMS API (not the real product): resolves services outside constructor injection.
namespace EPiServer.ServiceLocation;

public interface IServiceLocator : IServiceProvider
{
    /// <summary>The service; throws when none is registered.</summary>
    T GetInstance<T>();

    /// <summary>The service when one is registered.</summary>
    bool TryGetExistingInstance<T>(out T instance);
}
