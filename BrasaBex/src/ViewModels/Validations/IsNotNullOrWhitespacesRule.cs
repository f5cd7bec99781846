/*
 * Validation rule that passes when the text form of a value contains at least one character that
 * is not whitespace.
 */
namespace BrasaBex.ViewModels.Validations
{
    public class IsNotNullOrWhitespacesRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public IsNotNullOrWhitespacesRule(string validationMessage)
        {
            ValidationMessage = validationMessage;
        }

        public bool Check(T value)
        {
            // A null value gives null text and fails; 0 passes as "0", and "  " fails.
            return !string.IsNullOrWhiteSpace(value?.ToString());
        }
    }
}
