// Plain stand-in for the CMS API (not the real product): the core module that runs before all others.
using EPiServer.Framework;
using EPiServer.Framework.Initialization;

namespace EPiServer.Web;

/// <summary>The module that add-on modules depend on; the stand-in has nothing to start in it.</summary>
[InitializableModule]
public class InitializationModule : IInitializableModule
{
    public void Initialize(InitializationEngine context)
    {
    }

    public void Uninitialize(InitializationEngine context)
    {
    }
}
