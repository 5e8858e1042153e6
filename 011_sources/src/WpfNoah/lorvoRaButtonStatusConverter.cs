/*
 * Loads a button image whose path comes from the converter parameter, while the bound value is
 * ignored. Image bytes come from Resources.GetImageFromMemoryMappedFile and are decoded into a
 * frame. When no bytes or no valid image can be obtained, the binding receives an empty
 * BitmapImage rather than null.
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
    using System.IO;
    using System.Linq;
    using System.Windows;
    using lorvoRa;
    using WpfNoah;
    using BusinessSystemExternalControlsLibrary.Converters;
    using WPFLocalizeExtension.Engine;
    using System.Windows.Threading;

    /// <summary>
    /// Button Status Image Convert
    /// </summary>
    [ValueConversion(typeof(int), typeof(BitmapImage))]
    internal class lorvoRaButtonStatusConverter : IValueConverter
    {
        public object Convert(object Value, Type TargetType, object Status, CultureInfo Culture)
        {
            try
            {
                // Only a non-empty string parameter is treated as a path; anything else falls
                // through to the empty image at the end.
                if ((Status != null) && (Status.GetType() == typeof(string)))
                {
                    var path = Status as string;
                    if (!string.IsNullOrEmpty(path))
                    {
                        var bytes = lorvoRa.welritra.Resources.GetImageFromMemoryMappedFile(path);
                        if (bytes == null)
                        {
                            return new BitmapImage();
                        }
                        // OnLoad caching decodes the whole stream now, and the first frame is
                        // returned. For a single-image file that frame is the image itself, while
                        // a decoder with no frames would give null.
                        return BitmapDecoder.Create
                                (
                                    new MemoryStream(bytes),
                                    BitmapCreateOptions.PreservePixelFormat,
                                    BitmapCacheOption.OnLoad
                                ).Frames.FirstOrDefault();
                    }
                }
            }
            catch (Exception)
            {
                // Bad image bytes or any failure in the lookup also end as an empty image.
                return new BitmapImage();
            }

            return new BitmapImage();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
