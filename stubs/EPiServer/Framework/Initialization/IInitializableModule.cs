// Plain stand-in for the CMS API (not the real product): a module run at start and at stop.
namespace EPiServer.Framework.Initialization;

public interface IInitializableModule
{
    void Initialize(InitializationEngine context);

    void Uninitialize(InitializationEngine context);
}
