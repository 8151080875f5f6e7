// Plain stand-in for the CMS API (not the real product): content that has language branches.
using System.Globalization;

namespace EPiServer.Core;

public interface ILocalizable
{
    CultureInfo Language { get; set; }

    CultureInfo MasterLanguage { get; set; }
}
