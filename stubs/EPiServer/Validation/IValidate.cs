// Plain stand-in for the CMS API (not the real product): a validator run when content is saved.
namespace EPiServer.Validation;

public interface IValidate<in T>
{
    IEnumerable<ValidationError> Validate(T instance);
}
