/*
 * Validation rule that accepts an ownership key only when it is a non-empty string without spaces
 * that Helper.IsGuid recognizes.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using lorvoRa.welritra;
using WPFLocalizeExtension.Engine;
using System.Windows.Markup;
using System.Windows;

namespace WpfNoah
{
    public class OwnerShipKeyValidateRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var ownerShipKey = value as string;
            if (ownerShipKey == null)
            {
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            }

            try
            {

                // Empty keys and keys with spaces are turned down before IsGuid is tried, and both
                // paths give the same InvalidOwnerShipKey message; "a b" fails here, while "abc"
                // passes this step and reaches IsGuid.
                if (string.IsNullOrEmpty(ownerShipKey) || ownerShipKey.Contains(" "))
                {
                    return new ValidationResult(false, Translator.GetString("InvalidOwnerShipKey"));
                }
                else if (false == Helper.IsGuid(ownerShipKey))
                {
                    return new ValidationResult(false, Translator.GetString("InvalidOwnerShipKey"));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the checks surface as the validation message.
                return new ValidationResult(false, ex.Message);
            }
            return ValidationResult.ValidResult;
        }
    }
}
