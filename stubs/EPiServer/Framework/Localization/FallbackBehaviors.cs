// Plain stand-in for the CMS API (not the real product): what GetString returns for a missing text.
namespace EPiServer.Framework.Localization;

[Flags]
public enum FallbackBehaviors
{
    /// <summary>A text that shows the missing key.</summary>
    None = 0,
    /// <summary>The key itself.</summary>
    Echo = 1,
}
