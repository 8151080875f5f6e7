// Plain stand-in for the CMS API (not the real product): marker for property interceptor classes.
namespace EPiServer.DataAbstraction.RuntimeModel;

public interface IPropertyDataInterceptor
{
}
