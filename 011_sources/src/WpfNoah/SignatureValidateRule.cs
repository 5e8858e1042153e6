using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace WpfNoah
{
    /// <summary>
    /// Rejects any value that is not a string, or that is empty or whitespace only. Messages are
    /// looked up through Translator.
    /// </summary>
    public class SignatureValidateRule : ValidationRule
    {
        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.Controls.ValidationResult" /> object.
        /// </returns>
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Non-string input, such as a number, fails with the same message as null.
            string doc = value as string;
            if (doc == null)
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            try
            {
                // IsNullOrWhiteSpace alone already rejects both empty text and text made only of
                // spaces.
                if ((string.IsNullOrEmpty(doc)) || (string.IsNullOrWhiteSpace(doc)))
                    return new ValidationResult(false, Translator.GetString("InvalidEmptyText"));
            }
            catch (Exception e)
            {
                // Any exception's message becomes the validation error shown to the user.
                return new ValidationResult(false, e.Message);
            }
            return ValidationResult.ValidResult;
        }
    }
    /// <summary>
    /// Same checks as SignatureValidateRule, kept separately, so a change to one rule does not
    /// affect the others.
    /// </summary>
    public class TitleValidateRule : ValidationRule
    {
        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.Controls.ValidationResult" /> object.
        /// </returns>
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string doc = value as string;
            if (doc == null)
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            try
            {
                if ((string.IsNullOrEmpty(doc)) || (string.IsNullOrWhiteSpace(doc)))
                    return new ValidationResult(false, Translator.GetString("InvalidEmptyText"));
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }
            return ValidationResult.ValidResult;
        }
    }
    /// <summary>
    /// Same checks as SignatureValidateRule, kept separately, so a change to one rule does not
    /// affect the others.
    /// </summary>
    public class CompanyValidateRule : ValidationRule
    {
        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.Controls.ValidationResult" /> object.
        /// </returns>
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string doc = value as string;
            if (doc == null)
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            try
            {
                if ((string.IsNullOrEmpty(doc)) || (string.IsNullOrWhiteSpace(doc)))
                    return new ValidationResult(false, Translator.GetString("InvalidEmptyText"));
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }
            return ValidationResult.ValidResult;
        }
    }
    
}
