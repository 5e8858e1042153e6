/*
 * Custom row comparer for a DataGrid of ESR3Entry items. It identifies the sort column by matching
 * its DisplayIndex against the amount and date columns given to the constructor. Amounts are
 * compared as numbers parsed from their currency text, and dates through OrderDate. Direction
 * reverses the result, and every other column compares as equal.
 */
using wellatra;
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

namespace lorvoRa.wellatra
{
    class ESR3Sort : IComparer
    {
        public ESR3Sort(ListSortDirection Dir, DataGridColumn cColumn, DataGridColumn cAmount, DataGridColumn cDate)
        {
            Direction = Dir;
            Column = cColumn;
            Amount = cAmount;
            MyDate = cDate;
        }
        public ListSortDirection Direction { get; private set; }
        public DataGridColumn Column { get; private set; }
        public DataGridColumn Amount { get; private set; }
        public DataGridColumn MyDate { get; private set; }
        /// <summary>
        /// Culture-sensitive string comparison whose operands are swapped for descending order.
        /// </summary>
        private int StringCompare(string Str1, string Str2)
        {
            if (Direction == ListSortDirection.Ascending) return Str1.CompareTo(Str2);
            return Str2.CompareTo(Str1);
        }
        int IComparer.Compare(Object X, Object Y)
        {
            if (Amount.DisplayIndex == Column.DisplayIndex)
            {
                double dX = Double.Parse(((ESR3Entry)X).Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
                double dY = Double.Parse(((ESR3Entry)Y).Amount, NumberStyles.Currency, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
                if (Direction == ListSortDirection.Ascending) return dX.CompareTo(dY);
                return dY.CompareTo(dX);
            }
            else if (MyDate.DisplayIndex == Column.DisplayIndex)
            {
                // A null OrderDate converts to DateTime.MinValue and so sorts first in ascending
                // order.
                DateTime dX = Convert.ToDateTime(((ESR3Entry)X).OrderDate, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
                DateTime dY = Convert.ToDateTime(((ESR3Entry)Y).OrderDate, CultureInfo.GetCultureInfo(Environment.GetCultureInfo()));
                if (Direction == ListSortDirection.Ascending) return dX.CompareTo(dY);
                return dY.CompareTo(dX);
            }
            return 0;
        }
    }
}
