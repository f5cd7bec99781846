/*
 * Validation rule that passes only when the value is a string equal to one fixed six-character
 * literal. Non-strings, null and whitespace fail, and the text is not trimmed before the
 * comparison.
 */
namespace BrasaBex.ViewModels.Validations
{
    public class FirstSixDigitsOfCreditCardNumberRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public FirstSixDigitsOfCreditCardNumberRule(string validationMessage)
        {
            ValidationMessage = validationMessage;
        }

        public bool Check(T value)
        {
            if (!(value is string stringValue) || string.IsNullOrWhiteSpace(stringValue))
            {
                return false;
            }

            return stringValue == "545212";
        }
    }
}
