// Plain stand-in for the CMS API (not the real product): builds the editing metadata of a content property.
using System.ComponentModel.DataAnnotations;
using EPiServer.Core;
using EPiServer.Internal;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Cms.Shell.UI.ObjectEditing;

/// <summary>
/// The host's entry point for editing metadata: GetPropertyMetadata builds the metadata of one
/// property of a content item and runs on it the editor descriptors registered for the property's
/// type ([EditorDescriptorRegistration] classes of the loaded assemblies, created with their
/// constructor services; see EditorDescriptorBehavior for which apply and in what order).
/// </summary>
public class ContentMetadataProvider
{
    public ContentDataMetadata GetPropertyMetadata(IContentData content, string propertyName)
    {
        ArgumentNullException.ThrowIfNull(content);
        var property = content.Property[propertyName]
                       ?? throw new ArgumentException($"No property named '{propertyName}'", nameof(propertyName));
        var attributes = Attribute.GetCustomAttributes(property.PropertyInfo, true);
        var value = property.Value;

        var metadata = new ContentDataMetadata
        {
            Model = value,
            InitialValue = value,
            ContainerType = ContentModel.GetModelType(content.GetType()),
            PropertyName = property.Name,
            OwnerContent = content,
            IsRequired = attributes.OfType<RequiredAttribute>().Any(),
            IsReadOnly = attributes.OfType<EditableAttribute>().Any(a => !a.AllowEdit),
            Parent = new ContentDataMetadata
            {
                Model = content,
                ContainerType = ContentModel.GetModelType(content.GetType()),
                OwnerContent = content,
            },
        };

        foreach (var descriptor in DescriptorsFor(property.PropertyValueType))
            descriptor.ModifyMetadata(metadata, attributes);
        return metadata;
    }

    private static IEnumerable<EditorDescriptor> DescriptorsFor(Type propertyType)
    {
        var registrations = LoadedTypes.Get()
            .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(EditorDescriptor).IsAssignableFrom(t))
            .SelectMany(t => t.GetCustomAttributes(typeof(EditorDescriptorRegistrationAttribute), false)
                .Cast<EditorDescriptorRegistrationAttribute>()
                .Select(r => (Type: t, Registration: r)))
            .Where(x => x.Registration.TargetType != null && (x.Registration.EditorDescriptorBehavior == EditorDescriptorBehavior.PlacedOnly
                ? x.Registration.TargetType == propertyType
                : x.Registration.TargetType.IsAssignableFrom(propertyType)))
            .OrderBy(x => x.Registration.EditorDescriptorBehavior == EditorDescriptorBehavior.PlaceLast ? 1 : 0)
            .ToList();

        return registrations.Select(x => (EditorDescriptor)ActivatorUtilities.CreateInstance(ServiceLocator.Current, x.Type));
    }
}
