using System.Reflection;
using AdaptiveImages.Core;
using EPiServer.Core;

namespace AdaptiveImages.Validation;

public static class ImageConstraintExtensions
{
    /// <summary>
    /// The attributes of type T on the named property of the instance, limited to those whose form
    /// factor includes the given one.
    /// </summary>
    public static IEnumerable<T> GetValidationAttributes<T>(this object instance, string property, FormFactor? formFactor = null) where T : ImageValidationAttribute
    {
        var attributes = instance?.GetType().GetProperty(property)?.GetCustomAttributes<T>(true) ?? Enumerable.Empty<T>();
        return formFactor.HasValue ? attributes.Where(x => x.FormFactor.HasFlag(formFactor.Value)) : attributes;
    }

    /// <summary>
    /// The default proportions of the named property for the form factor, or null.
    /// </summary>
    public static ProportionsAttribute GetProportionsConstraint(this IContentData instance, string property, FormFactor? formFactor = null)
    {
        return ProportionsAttribute.ResolveDefault(instance.GetValidationAttributes<ProportionsAttribute>(property, formFactor));
    }

    /// <summary>
    /// The first size rule of the named property for the form factor, or null.
    /// </summary>
    public static SizeAttribute GetSizeConstraint(this IContentData instance, string property, FormFactor? formFactor = null)
    {
        return instance.GetValidationAttributes<SizeAttribute>(property, formFactor).FirstOrDefault();
    }
}
