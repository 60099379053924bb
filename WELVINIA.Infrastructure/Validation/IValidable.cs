/*
 * Lets an object check itself, as a bool or as a ValidationResult.
 */
namespace WELVINIA.Infrastructure.Validation
{
    public interface IValidable
    {
        bool Validate();

        ValidationResult Validate(string message);
    }
}
