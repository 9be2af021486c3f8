using System.Globalization;
using System.Windows.Controls;

namespace AbCommons.ValidationRules
{
    /// <summary>
    /// A validation rule that asks the derived class whether a value is valid.
    /// </summary>
    public abstract class AbValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return IsValid(value, cultureInfo) ? ValidationResult.ValidResult : new ValidationResult(false, "Invalid value");
        }

        protected abstract bool IsValid(object value, CultureInfo cultureInfo = null);
    }
}
