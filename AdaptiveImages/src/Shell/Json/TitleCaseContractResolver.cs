using System.Globalization;
using Newtonsoft.Json.Serialization;

namespace AdaptiveImages.Shell.Json
{
    /// <summary>
    /// Uses the invariant culture so the result does not depend on the server language.
    /// </summary>
    public class TitleCaseContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            var textInfo = CultureInfo.InvariantCulture.TextInfo;
            // Capitalizes only the first letter and leaves the rest as they are, so imageUrl
            // becomes ImageUrl.
            return textInfo.ToUpper(propertyName[0]) + propertyName[1..];
        }
    }
}
