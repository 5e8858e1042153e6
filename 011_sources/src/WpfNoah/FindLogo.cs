/*
 * Binding converter that turns a string path into an image by delegating to ModuleImageConverter
 * and returning its result as a BitmapSource. It is one-way only.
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
    using System.Windows.Media.Imaging;
    using System.Windows;
    using lorvoRa;
    using WpfNoah;
    using BusinessSystemExternalControlsLibrary.Converters;
    using WPFLocalizeExtension.Engine;
    using System.Windows.Threading;

    /// <summary>
    /// Logo Convert
    /// </summary>
    [ValueConversion(typeof(string), typeof(BitmapImage))]
    internal class FindLogo : IValueConverter
    {
        public object Convert(object Value, Type TargetType, object Parameter, CultureInfo Culture)
        {
            try
            {
                // A value that is not a string becomes null here and is still passed on, and the
                // inner converter gets no target type, parameter or culture.
                string path = Value as string;
                return (BitmapSource)new ModuleImageConverter().Convert(path, null, null, null);
            }
            catch (Exception)
            {
                // Any failure, including a result that is not a BitmapSource, gives the binding
                // null instead of an exception.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
