/*
 * Declares a rule that checks a value of type T and carries a settable validation message.
 */
namespace BrasaBex.ViewModels.Validations
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
