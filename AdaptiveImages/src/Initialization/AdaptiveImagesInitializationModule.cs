/*
 * Startup module that runs after the platform's InitializationModule. It calls the call-home
 * client and logs whether the add-on is enabled, then hides the image bank widget when needed and
 * hooks getters and setters into the two image property types. The two setup steps run in separate
 * try blocks, so a widget failure is logged and does not stop interceptor registration or startup.
 */
using System;
using System.Linq;
using AdaptiveImages.Configuration;
using AdaptiveImages.Licensing;
using AdaptiveImages.Models;
using AdaptiveImages.Providers;
using AdaptiveImages.Shell;
using EPiServer.DataAbstraction.RuntimeModel;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ViewComposition;
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using Microsoft.Extensions.Logging;

namespace AdaptiveImages.Initialization;

[InitializableModule]
[ModuleDependency(typeof(InitializationModule))]
public class AdaptiveImagesInitializationModule : IInitializableModule
{
    private static readonly Injected<ILogger<AdaptiveImagesInitializationModule>> _logger = default!;

    public void Initialize(InitializationEngine context)
    {
        // This call comes before the enabled check, so it runs whether or not the add-on is
        // enabled.
        CallHomeClient.Call();
        if (AddonSettings.Enabled)
        {
            _logger.Service.LogInformation("Initializing Adaptive Images...");
        }
        else
        {
            _logger.Service.LogInformation("Adaptive Images is not enabled");
        }

        try
        {
            SetMediaWidgetVisibility();
        }
        catch (Exception ex)
        {
            _logger.Service.LogError(ex, "An error occured while trying to set \"Image bank\" widget visibility, and it may not appear as expected.");
        }

        try
        {
            RegisterPropertyInterceptors();
        }
        catch (Exception ex)
        {
            _logger.Service.LogError(ex, "Failed to register property interceptors for Adaptive Images. Images might not load as expected.");
        }
    }

    private void RegisterPropertyInterceptors()
    {
        // When the add-on is disabled nothing is registered, so the interceptor classes are not
        // reached through this path.
        if (!AddonSettings.Enabled)
        {
            _logger.Service.LogInformation("Adaptive Images not enabled");
            return;
        }

        ContentDataInterceptorHandler? handler = ServiceLocator.Current.GetInstance<ContentDataInterceptorHandler>();

        // Each property type is routed to the static adapters in PropertyInterceptor, which share
        // one interceptor instance per type.
        handler.For<PropertyBlock<AdaptiveImage>>().Use<AdaptiveImage>(PropertyInterceptor.AdaptiveImageGetter, PropertyInterceptor.AdaptiveImageSetter);
        handler.For<PropertyBlock<SingleImage>>().Use<SingleImage>(PropertyInterceptor.SingleImageGetter, PropertyInterceptor.SingleImageSetter);
    }

    public void Uninitialize(InitializationEngine context)
    {
        // NOOP
    }

    private void SetMediaWidgetVisibility()
    {
        IComponentManager? componentManager = ServiceLocator.Current.GetInstance<IComponentManager>();

        var imageProvidersAvailable = ImageProviderFactory.Instance.List().Any(x => x.ShouldBeIncludedInMediaWidget());

        // The widget is hidden when the add-on is off or no image provider asks to appear in the
        // media widget; otherwise its roles are left untouched.
        if (!AddonSettings.Enabled || !imageProvidersAvailable)
        {
            IPluggableComponentDefinition? componentToHide = (IPluggableComponentDefinition)componentManager.GetComponentDefinition(typeof(MediaWidgetComponent).FullName);
            // Replacing all allowed roles with a single role named "none" limits the widget to
            // that role.
            componentToHide.AllowedRoles.Clear();
            componentToHide.AllowedRoles.Add("none");
        }
    }
}
