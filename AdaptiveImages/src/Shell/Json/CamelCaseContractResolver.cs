/*
 * Makes Newtonsoft.Json write each serialized property name as the ToCamelCase extension returns
 * it.
 */
using AdaptiveImages.Helpers;
using Newtonsoft.Json.Serialization;

namespace AdaptiveImages.Shell.Json
{
    public class CamelCaseContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            return propertyName.ToCamelCase();
        }
    }
}
