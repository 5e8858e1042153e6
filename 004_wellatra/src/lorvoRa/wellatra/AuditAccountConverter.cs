/*
 * Turns an AuditAccount into a zero-based position from its one-based LocalIndex, so LocalIndex 3
 * becomes 2. A LocalIndex below 1 yields null, any other value yields -1 (a null Value included,
 * through the catch), and converting back always gives null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace lorvoRa.wellatra
{
  [ValueConversion(typeof(AuditAccount), typeof(int))]
  public class AuditAccountConverter : IValueConverter
  {
    public object Convert(Object Value, Type TargetType, Object Parameter, System.Globalization.CultureInfo Culture)
    {
      try
      {
        if (Value.GetType() == typeof(AuditAccount))
        {
          if ((Value as AuditAccount).LocalIndex < 1)
          {
            return null;
          }
          return ((AuditAccount)Value).LocalIndex - 1;
        }
      }
      catch (Exception)
      {
        return -1;
      }
      return -1;
    }
    public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      return (null);
    }
  }
}
