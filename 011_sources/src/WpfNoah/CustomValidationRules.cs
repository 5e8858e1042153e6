/*
 * Provides four WPF ValidationRule classes for password, login, email and alias input fields, all
 * built the same way. Each one casts the value to a string and rejects null with the translated
 * "UnknownError" text. It then hands the text to a Helper check and, if the check fails, returns a
 * translated message. If the check throws, the exception's own message becomes the validation
 * error, so a failing helper shows up in the UI rather than escaping the binding.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace WpfNoah
{
    public class PasswordValidateRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string Password = value as string;
            if (Password == null)
            {
                // A value that is not a string is also turned into null by the as cast, so it
                // reports UnknownError here.
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            }
            try
            {
                // The password is rejected when ValidateWeakPassword returns false.
                if (!lorvoRa.welritra.Helper.ValidateWeakPassword(Password))
                {
                    return new ValidationResult(false, Translator.GetString("WeakPasswordTip"));
                }
            }
            catch (Exception OException)
            {
                return new ValidationResult(false, OException.Message);
            }
            // Returns the shared ValidResult instance, which binding treats as no error.
            return ValidationResult.ValidResult;
        }
    }


    public class LogInValidateRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string Text = value as string;
            if (Text == null)
            {
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            }
            try
            {
                // The login text is rejected when ValidateLogin returns false.
                if (!lorvoRa.welritra.Helper.ValidateLogin(Text))
                {
                    return new ValidationResult(false, Translator.GetString("InvalidLogin"));
                }
            }
            catch (Exception OException)
            {
                return new ValidationResult(false, OException.Message);
            }
            return ValidationResult.ValidResult;
        }
    }


    public class EmailValidateRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string Text = value as string;
            if (Text == null)
            {
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            }
            try
            {
                // Empty text is not special-cased here; whether it passes is up to IsMailAddress.
                if (!lorvoRa.welritra.Helper.IsMailAddress(Text))
                {
                    return new ValidationResult(false, Translator.GetString("InvalidMailAddress"));
                }
            }
            catch (Exception OException)
            {
                return new ValidationResult(false, OException.Message);
            }
            return ValidationResult.ValidResult;
        }
    }


    public class AliasValidateRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string Text = value as string;
            if (Text == null)
            {
                return new ValidationResult(false, Translator.GetString("UnknownError"));
            }
            try
            {
                // Here the test is inverted compared with the other rules: the alias fails when
                // the helper reports true. The numbers 4 and 15 are passed to the helper as they
                // stand.
                if (lorvoRa.welritra.Helper.TextContainsSpecialCharacter(Text, 4, 15))
                {
                    return new ValidationResult(false, Translator.GetString("InvalidAlias"));
                }
            }
            catch (Exception OException)
            {
                return new ValidationResult(false, OException.Message);
            }
            return ValidationResult.ValidResult;
        }
    }
}
