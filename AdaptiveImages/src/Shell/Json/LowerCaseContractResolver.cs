/*
 * Makes Newtonsoft.Json write every serialized property name in lowercase, using the current
 * culture's ToLower rules.
 */
using System;
using Newtonsoft.Json.Serialization;

namespace AdaptiveImages.Shell.Json
{
    public class LowerCaseContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            return propertyName.ToLower();
        }
    }
}
