// Plain stand-in for the CMS API (not the real product): the core module that runs before all others.
using EPiServer.DataAbstraction;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;

namespace EPiServer.Web;

/// <summary>Reads the content types of the loaded assemblies, so they are numbered before any module runs.</summary>
[InitializableModule]
public class InitializationModule : IInitializableModule
{
    public void Initialize(InitializationEngine context)
    {
        if (ServiceLocator.Current.TryGetExistingInstance(out ContentTypeRepository contentTypes))
            contentTypes.List();
    }

    public void Uninitialize(InitializationEngine context)
    {
    }
}
