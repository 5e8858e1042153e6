/*
 * Turns a WPF binding's converter parameter into a button image, while the bound value itself is
 * ignored. A non-empty string parameter is looked up as an image name through
 * Resources.GetImageFromMemoryMappedFile and decoded. A name with no image gives an empty
 * BitmapImage. Any other parameter, and any exception, gives the built-in default button image.
 * Converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using lorvoRa.welritra;

namespace wellatra
{
    [ValueConversion(typeof(int), typeof(BitmapImage))]
    internal class lorvoRaButtonStatusConverter : IValueConverter
    {
        public object Convert(object Value,
                              Type TargetType,
                              object Status,
                              CultureInfo Culture)
        {
            try
            {
                if (Status != null)
                {
                    if (Status.GetType() == typeof(string))
                    {
                        string sFileName = Status as string;
                        if (!string.IsNullOrEmpty(sFileName))
                        {
                            byte[] pImage = Resources.GetImageFromMemoryMappedFile(sFileName);
                            if (pImage == null)
                                return new BitmapImage();
                            MemoryStream stream = new MemoryStream(pImage);
                            // OnLoad decodes the whole stream at once, so the returned first frame
                            // stays usable after the stream is no longer referenced.
                            return BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames.FirstOrDefault();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, so the binding still receives the default image below.
                lorvoRa.wellatra.Environment.EventLog.Information(string.Format("Status: {0} {1}",Status,ex.Message));
            }
            return BitmapDecoder.Create(new MemoryStream(welritra.Properties.Resources.DefaultButton), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames.FirstOrDefault();
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
