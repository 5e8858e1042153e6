/*
 * Yields true when the value is null, not an AuditAccount, or an AuditAccount whose LocalIndex is
 * below 1, such as the -1 a new one starts with. It yields false for a LocalIndex of 1 or more,
 * the range AuditAccountConverter turns into a position. Converting back throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace lorvoRa.wellatra
{
  [ValueConversion(typeof(AuditAccount), typeof(bool))]
  public class IsSelectedConverter : IValueConverter
  {
    public object Convert(object Value, Type targetType, object parameter, CultureInfo culture)
    {
      if (Value == null)
      {
        return true;
      }
      try
      {
        if (Value.GetType() == typeof(AuditAccount))
        {
          if ((Value as AuditAccount).LocalIndex < 1)
          {
            return true;
          }
          return false;
        }
      }
      catch (Exception)
      {
        return true;
      }
      return true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new InvalidOperationException("Feature not implemented.");
    }
  }
}
