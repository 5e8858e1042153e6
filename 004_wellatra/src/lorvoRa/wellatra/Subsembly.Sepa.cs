/*
 * Holds three UI-side helpers: a two-property change-notifying model, a data-grid checkbox column
 * whose unchecked rows also clear a header "check all" box, and an integer day-number date type.
 * Serialdate stores one integer; its day/month/year constructors and ToGregorian convert each way
 * with integer arithmetic. ConvertToDateTime turns that integer into a DateTime counted from 1 Jan
 * 1900.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Globalization;
using System.Xml.Schema;
using System.ComponentModel;

namespace lorvoRa.wellatra
{
	/// <summary>
	/// Each setter raises PropertyChanged only when the new value differs from the stored one, so
	/// assigning the same string again notifies no binding.
	/// </summary>
	internal class Archive : INotifyPropertyChanged
	{
		
		public event PropertyChangedEventHandler PropertyChanged; 
		
		private  void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
		
		private string m_SepaFile;
		public string SepaFile
		{
			get
			{
				return m_SepaFile;
			}
			set
			{
				if (value != m_SepaFile)
				{
					m_SepaFile = value;
					NotifyPropertyChanged("SepaFile");
				}
			}
		}
		
		private string m_SepaView;
		public string SepaView
		{
			get
			{
				return m_SepaView;
			}
			set
			{
				if (value != m_SepaView)
				{
					m_SepaView  = value;
					NotifyPropertyChanged("SepaView");
				}
			}
		}
	}
	
	public class SEPADataGridCheckBoxColumn : System.Windows.Controls.DataGridCheckBoxColumn
	{
		protected override System.Windows.FrameworkElement GenerateEditingElement(System.Windows.Controls.DataGridCell cell, Object dataItem)
		{
			// The handlers are attached to each editing checkbox the grid generates. Marking the
			// routed event handled stops it from bubbling further up the visual tree.
			System.Windows.Controls.CheckBox checkBox = base.GenerateEditingElement(cell, dataItem) as System.Windows.Controls.CheckBox;

			checkBox.Checked += CheckedClick;
			checkBox.Unchecked += UncheckedClick;
			
			return checkBox;
		}
		
		public void CheckedClick(Object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;
		}
		public void UncheckedClick(Object sender, System.Windows.RoutedEventArgs e)
		{
			// Expects the column Header to be a CheckBox. Unchecking any row clears that header
			// box, so a "check all" state never stays set while a row is unchecked.
			System.Windows.Controls.CheckBox checkAllCheckBox = this.Header as System.Windows.Controls.CheckBox;

			if (checkAllCheckBox.IsChecked == true)
			{
				checkAllCheckBox.IsChecked = false;
			}
			e.Handled = true;
		}
	}
	
	// struct that encapsulates the meaning of an serial date.
	internal struct Serialdate
	{
		/// <summary>
		/// Day counts for a non-leap year, indexed by month minus one; IsDayWithinMonth adds one
		/// for February in leap years.
		/// </summary>
		private static readonly int[] DaysInMonth =
            new int[] { 31,28,31,30,31,30,31,31,30,31,30,31 };
		private static readonly DateTime Offset1900 =
            new DateTime(1900, 1, 1, 0, 0, 0, 0,
            new GregorianCalendar(), DateTimeKind.Local);

		/// <summary>
		/// A value of 0 marks an invalid date; IsValid and ToGregorian both test for it.
		/// </summary>
		private readonly int JulianDay;

		// Constructs by serial.
		public Serialdate(int j)
		{
			this.JulianDay = j;
		}

		// Constructs by Day,Month,Year (without timeOfDay).
		public Serialdate(int Day, int Month, int Year)
		{
			// Invalid input yields 0 rather than an exception. A year from 1 to 99 passes this
			// check and is then read as 1901 to 1999 by GetJulianDay.
			if (AreValidDateValues(Day, Month, Year))
			{
				this.JulianDay = GetJulianDay(Day, Month, Year);
			}
			else
			{
				this.JulianDay = 0;
			}
		}

		public Serialdate(DateTime MyDate)
		{
			// Only the date part is used; the time of day is dropped.
			this.JulianDay = GetJulianDay(MyDate.Day, MyDate.Month, MyDate.Year);
		}

		public DateTime ConvertToDateTime()
		{
			if (this.JulianDay > 0)
			{
				// Subtracting the day number of 1 Jan 1900 gives whole days since that date. For
				// example, 2 Jan 1900 gives 1, so the result is Offset1900 plus one day.
				return Offset1900.AddDays(this.GetSerialDate() - this.GetSerialdateOffset());
			}
			else {
				return Offset1900.AddDays(0);
			}
		}

		public int GetSerialDate()
		{
			return this.JulianDay;
		}
		
		public int GetDay()
		{
			
			int m, D, y;
			// Each of the three getters runs the full conversion again and keeps only one of its
			// outputs.
			ToGregorian(out m, out D, out y);
			return D;
		}
		
		public int GetMonth()
		{
			int m, D, y;
			ToGregorian(out m, out D, out y);
			return m;
		}
		
		public int GetYear()
		{
			int m, D, y;
			ToGregorian(out m, out D, out y);
			return y;
		}

		public static int MillisecondsOfDay(int h, int m, int s, int ms)
		{
			// For example, 1 h 2 min 3 s 4 ms gives 3600000 + 120000 + 3000 + 4 = 3723004.
			return h * 60 * 60 * 1000 + m * 60 * 1000 + s * 1000 + ms;
		}
		
		public static bool AreValidDateValues(int Day, int Month, int Year)
		{
			if (Month >= 1 && Month <= 12)
			{
				int DaysInMonth;
				// Years outside DateTime's range are rejected before DateTime.DaysInMonth is
				// called. For example, 29/2/2023 fails because February 2023 has 28 days.
				if (Year >= DateTime.MinValue.Year && Year <= DateTime.MaxValue.Year)
				{
					DaysInMonth = DateTime.DaysInMonth(Year, Month);
				}
				else
				{
					return false;
				}
				if (Day >= 1 && Day <= DaysInMonth)
				{
					return true;
				}
			}
			return false;
		}

		public int GetSerialdateOffset()
		{
			return GetJulianDay(1, 1, 1900);
		}

		// true if the Serialdate valid.
		public bool IsValid()
		{
			if (this.JulianDay > 0)
			{
				return true;
			}
			else {
				return false;
			}
		}
        // Returns the Absolute Date from the given date.
        private static int GetJulianDay(int d, int m, int y)
        {
            // Two-digit years are shifted into the 1900s, so 5 becomes 1905.
            if (y <= 99) y += 1900;
            if (!IsDayWithinMonth(m, d, y)) return 0;

            // Months are renumbered so the year starts in March, putting the leap day last.
            // January and February count as months 10 and 11 of the previous year.
            if (m > 2) m -= 3;
            else { m += 9; y--; }

            int A = y / 100;
            int B = y - 100 * A;

            // Worked trace for 1 Mar 2000: m=0, y=2000, A=20, B=0. The sum is 730485 + 0 + 0 + 1 +
            // 1721119 = 2451605.
            return ((146097 * A) >> 2) + ((1461 * B) >> 2) + (153 * m + 2) / 5
                    + d + 1721119;
        }
        private static bool IsDayWithinMonth(int month, int day, int year)
        {
            if (day <= 0 || !IsIndexOfMonth(month))
                return false;

            int month_daycount = DaysInMonth[month - 1];
            if (IsLeapYear(year) && month == 2)
                month_daycount++;

            if (day <= month_daycount)
                return true;
            else
                return false;
        }
        private static bool IsLeapYear(int year)
        {
            // (year & 3) == 0 tests divisibility by 4; century years are leap years only when
            // divisible by 400.
            if (((year & 3) == 0 && (year % 100 != 0)) || (year % 400) == 0)
                return true;
            return false;
        }
        private static bool IsIndexOfMonth(int m)
        {
            if (m < 1 || m > 12)
                return false;

            return true;
        }

		// Converts an serialdate to an day month year format
        private void ToGregorian(out int m, out int D, out int y)
        {
            m = D = y = 0;
            // A zero day number leaves all three outputs at 0.
            if (JulianDay == 0) return;

            int L, N, J;

            // This inverts GetJulianDay. Trace for 2451605: J=730486, L=20, J=3, N=0, J=0, N=3,
            // N=1, m=0, N=2, D=1, y=2000. Since m<10, m becomes 3, giving 1/3/2000.
            J = JulianDay - 1721119;
            L = (4 * J - 1) / 146097;
            J = 4 * J - 1 - 146097 * L;
            N = (J >> 2);
            J = ((N << 2) + 3) / 1461;
            N = (N << 2) + 3 - 1461 * J;
            N = (N + 4) >> 2;

            m = (5 * N - 3) / 153;   // month
            N = 5 * N - 3 - 153 * m;   // day
            D = (N + 5) / 5;//day

            y = 100 * L + J;
            // This undoes the March-based month numbering: months 0 to 9 map to March to December,
            // and 10 and 11 map to January and February of the next year.
            if (m < 10)
            {
                m += 3;
            }
            else
            {
                m -= 9;
                y++;
            }
        }
	}
}
