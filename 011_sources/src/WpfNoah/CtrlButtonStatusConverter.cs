/*
 * Turns a string converter parameter into a bitmap for a bound control. The parameter is used as a
 * key to fetch image bytes through Resources.GetImageFromMemoryMappedFile. Those bytes are decoded
 * into the first frame. A non-string or empty parameter, a null byte result, or any exception
 * yields an empty BitmapImage instead of null, so the binding still receives an image object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using lorvoRa.welritra;

namespace WpfNoah
{
    [ValueConversion(typeof(int), typeof(BitmapImage))]
    internal class CtrlButtonStatusConverter : IValueConverter
    {
        public object Convert(object Value, Type TargetType, object Status, CultureInfo Culture)
        {
            try
            {
                if (Status != null && Status.GetType() == typeof(string))
                {
                    string Guid = Status as string;
                    if (!string.IsNullOrEmpty(Guid))
                    {
                        byte[] Data = lorvoRa.welritra.Resources.GetImageFromMemoryMappedFile(Guid);
                        if (Data == null)
                        {
                            return new BitmapImage();
                        }
                        // BitmapCacheOption.OnLoad reads the whole stream while decoding, so the
                        // frame does not depend on the MemoryStream afterwards.
                        var decoder = BitmapDecoder.Create(new MemoryStream(Data), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                        return decoder.Frames.FirstOrDefault();
                    }
                }
            }
            catch (Exception)
            {
                return new BitmapImage();
            }
            return new BitmapImage();
        }


        /// <summary>
        /// Only one-way bindings work, since converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
