// Plain stand-in for the CMS API (not the real product): the base of property interceptor classes.
using EPiServer.Core;

namespace EPiServer.DataAbstraction.RuntimeModel;

/// <summary>Marks a class whose methods are registered with ContentDataInterceptorHandler for T.</summary>
public abstract class PropertyDataInterceptor<T> where T : PropertyData
{
}
