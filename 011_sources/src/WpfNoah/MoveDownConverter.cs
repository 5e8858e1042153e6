/*
 * Maps a boolean to the down-arrow image for a move button: true gives the orange arrow and false
 * the grey one, both loaded from pack URIs into the application's Assets folder. Any other value,
 * null included, yields null, and conversion back is unsupported.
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
    /// Move Down Arrow Image Convert
    /// </summary>
    [ValueConversion(typeof(bool), typeof(BitmapImage))]
    internal class MoveDownConverter : IValueConverter
    {
        public object Convert(object Value, Type TargetType, object Para, CultureInfo culture)
        {
            try
            {
                if (Value is bool)
                {
                    if ((bool)Value)
                    {
                        // The pack URI refers to a resource built into the application, so the
                        // image must be present there.
                        return new BitmapImage(new Uri("pack://application:,,,/Assets/112_DownArrowShort_Orange_24x24_72.png",
                            UriKind.Absolute));
                    }

                    else if (!(bool)Value)
                    {
                        return new BitmapImage(new Uri("pack://application:,,,/Assets/112_DownArrowShort_Grey_24x24_72.png",
                            UriKind.Absolute));
                    }
                }

                // Reached only for input that is not a bool, since true and false both return
                // above.
                return null;
            }
            catch (Exception)
            {
                // An image that cannot be loaded also gives null, so the bound control shows
                // nothing rather than failing.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
