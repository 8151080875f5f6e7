// Plain stand-in for the CMS API (not the real product): how serious a validation finding is.
namespace EPiServer.Validation;

public enum ValidationErrorSeverity
{
    Info = 0,
    /// <summary>Shown, but the content is saved.</summary>
    Warning = 1,
    /// <summary>The content is not saved.</summary>
    Error = 2,
}
