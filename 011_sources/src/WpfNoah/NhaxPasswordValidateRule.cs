/*
 * Validation rule that accepts a password only when Helper.ValidateWeakPassword approves it, and
 * otherwise returns a localized message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using lorvoRa.welritra;
using WPFLocalizeExtension.Engine;

namespace WpfNoah
{
    public class NhaxPasswordValidateRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var password = value as string;
            // Null input, or input that is not a string, fails with the generic error text.
            if (password == null)
            {
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            }

            try
            {
                if (!Helper.ValidateWeakPassword(password))
                {
                    return new ValidationResult(false, Translator.GetString("WeakPasswordTip"));
                }
            }
            catch (Exception ex)
            {
                // An exception from the check becomes the validation error message instead of
                // escaping into the binding.
                return new ValidationResult(false, ex.Message);
            }
            return ValidationResult.ValidResult;
        }
    }
}
