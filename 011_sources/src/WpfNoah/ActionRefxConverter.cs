/*
 * Turns a DateTime bound value into display text by using the localized "ActionRef" string as a
 * composite format, with the date passed as argument {0}. ConvertBack is not supported, so the
 * binding must be one-way.
 */
namespace WpfNoah
{
    using System;
    using System.Globalization;
    using System.Resources;
    using System.Windows.Data;
    using Himsa.Noah;
    using Himsa.Noah.BusinessAPI;
    using System.Windows.Controls;
    using System.Windows;
    using lorvoRa;
    using WpfNoah;
    using BusinessSystemExternalControlsLibrary.Converters;
    using WPFLocalizeExtension.Engine;
    using System.Windows.Threading;

    /// <summary>
    /// ActionRefx String Converter
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    internal class ActionRefxConverter : IValueConverter
    {
        public object Convert(object Value, Type TargetType, object Parameter, CultureInfo Culture)
        {
            string resultString = "";
            try
            {
                // Values that are not DateTime skip formatting and yield the empty string set
                // above.
                if (Value.GetType() == typeof(DateTime))
                {
                    resultString = string.Format(Translator.GetString("ActionRef"), (DateTime)Value);
                }
            }
            catch (Exception)
            {
                // A null Value makes GetType throw, so null input ends here with null, as does a
                // failed lookup or format.
                return null;
            }
            return resultString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
