using System.Text.RegularExpressions;

namespace BrasaBex.ViewModels.Validations
{
    public class IsEmailValidRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public IsEmailValidRule(string validationMessage)
        {
            ValidationMessage = validationMessage;
        }

        private Regex emailRegex => new Regex(@"^([^@\s]+)@([^@\s]+)\.([^@\s]+)$");

        public bool Check(string value)
        {
            if (value is null || string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return emailRegex.IsMatch(value);
        }
    }
}
