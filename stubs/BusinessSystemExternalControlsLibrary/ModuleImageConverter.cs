// Stand-in for HIMSA's BusinessSystemExternalControlsLibrary (Noah business-system sample controls): the module
// image converter, which turns the path of a module's logo into an image (null when there is none).
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    public class ModuleImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var path = value as string;
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new BitmapImage(new Uri(Path.GetFullPath(path)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
