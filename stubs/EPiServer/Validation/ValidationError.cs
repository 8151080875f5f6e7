// Plain stand-in for the CMS API (not the real product): one validation finding.
namespace EPiServer.Validation;

public class ValidationError
{
    public string PropertyName { get; set; }

    public IEnumerable<string> RelatedProperties { get; set; } = Array.Empty<string>();

    public string ErrorMessage { get; set; }

    public ValidationErrorSeverity Severity { get; set; } = ValidationErrorSeverity.Error;
}
