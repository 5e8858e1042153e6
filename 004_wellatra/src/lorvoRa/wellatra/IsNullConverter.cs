/*
 * Passes a non-empty string through unchanged and maps null, an empty string or a value of any
 * other type to null. Converting back is not supported and throws InvalidOperationException.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace lorvoRa.wellatra
{
  [ValueConversion(typeof(string), typeof(string))]
  public class IsNullConverter : IValueConverter
  {
    public object Convert(object Value, Type targetType, object parameter, CultureInfo culture)
    {
      if (Value == null)
      {
        return null;
      }
      try
      {
        // The type is compared exactly, so any non-string object skips this branch and ends at the
        // final null.
        if (Value.GetType() == typeof(string))
        {
          string str = (Value) as string;

          if(string.IsNullOrEmpty(str))
          {
            return null;
          }
          return str;
        }
      }
      catch (Exception)
      {
        return null;
      }
      return (null);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new InvalidOperationException("Feature not implemented.");
    }
  }
}
