/*
 * Binding converter that returns false when the bound item is exactly a Session or an Action from
 * the business API. It does not map other values, and conversion back is unsupported.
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
    /// TreeViewItem Converter
    /// </summary>
    [ValueConversion(typeof(TreeViewItem), typeof(bool))]
    internal class TreeViewItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Himsa.Noah.BusinessAPI.Action action = null;
                Himsa.Noah.BusinessAPI.Session session = null;
                // The exact type comparison means a subclass of Action or Session does not match
                // these checks.
                if (value.GetType() == typeof(Himsa.Noah.BusinessAPI.Action))
                {
                    action = value as Himsa.Noah.BusinessAPI.Action;
                }

                if (value.GetType() == typeof(Himsa.Noah.BusinessAPI.Session))
                {
                    session = value as Himsa.Noah.BusinessAPI.Session;
                }


                // Session and Action both return false, so the order of these two checks does not
                // change the result.
                if (session != null)
                {
                    return false;
                }

                if (action != null)
                {
                    return false;
                }

            }
            catch (Exception)
            {
                // A null value makes GetType throw, and this catch passes that exception on
                // unchanged.
                throw;
            }

            // Any value that is neither of the two types reaches this throw.
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
