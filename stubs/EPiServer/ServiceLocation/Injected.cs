// Plain stand-in for the CMS API (not the real product): a field that resolves a service when read.
namespace EPiServer.ServiceLocation;

/// <summary>Resolves from ServiceLocator.Current at each read, so a default (or static) field works.</summary>
public struct Injected<T> where T : class
{
    public T Service => ServiceLocator.Current.GetInstance<T>();

    /// <summary>A delegate bound to the current service locator (its Target is that locator).</summary>
    public Func<T> Accessor => ServiceLocator.Current.GetInstance<T>;
}
