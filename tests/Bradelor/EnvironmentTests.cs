/*
 * Tests the Environment and Resource helpers of lorvoRa.bradelor. The folder getters read the
 * values that GarsavikRegistry writes to the current user's registry and swaps back afterwards.
 * The other tests check the published data path, the time stamp formats, serial dates and
 * profiles.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;
using Xunit;
using Environment = lorvoRa.bradelor.Environment;

namespace Tests.Bradelor
{
	/// <summary>
	/// The collection's definition turns off parallel runs, so no other test swaps the same
	/// registry values while this one reads them.
	/// </summary>
	[Collection("GARSAVIK registry")]
	public class EnvironmentTests
	{
		[Fact]
		public void Data_program_and_archive_folders_come_from_the_registry_and_are_empty_when_it_has_none()
		{
			using (var reg = new GarsavikRegistry())
			{
				Assert.Equal(reg.DataPath, Environment.GetGlobalDataDirectory());
				// The archive folder is the data folder with Archiv\ appended. The data path
				// already ends in a separator, so nothing is inserted between the two.
				Assert.Equal(reg.DataPath + @"Archiv\", Environment.GetArchiveDirectory());
				Assert.Equal("/opt/lorvoRa/", Environment.GetProgramDirectory());
				Assert.Equal("8.1.2", Environment.GetVersion());
			}
			// With set: false the three values are deleted and none are written, so each getter
			// must answer an empty string.
			using (new GarsavikRegistry(set: false))
			{
				Assert.Equal("", Environment.GetGlobalDataDirectory());
				Assert.Equal("", Environment.GetArchiveDirectory());
				Assert.Equal("", Environment.GetProgramDirectory());
			}
		}

		[Fact]
		public void The_data_path_is_published_to_other_processes_again_after_the_maps_were_cleared()
		{
			using (var reg = new GarsavikRegistry())
			{
				// Publishing, then clearing the maps, then publishing again must leave a map that
				// another process can open by name.
				lorvoRa.bradelor.Resource.MemoryMappedGlobalDataPath();
				lorvoRa.bradelor.Resource.ClearMemoryMappedImageCollection();
				lorvoRa.bradelor.Resource.MemoryMappedGlobalDataPath();

				using (var map = MemoryMappedFile.OpenExisting("lorvoRa.GlobalDataPath"))
				using (var view = map.CreateViewAccessor())
				{
					// The map is read as a 4-byte length at offset 0, followed by that many ASCII
					// bytes at offset 4.
					var bytes = new byte[view.ReadInt32(0)];
					view.ReadArray(4, bytes, 0, bytes.Length);
					Assert.Equal(reg.DataPath, Encoding.ASCII.GetString(bytes));
				}
			}
		}

		[Fact]
		public void Time_stamps_and_ticks_are_fixed_length_texts_that_sort_as_the_times_do()
		{
			string stamp = Environment.GetSortableTimeStamp();
			Assert.Matches("^[0-9]{20}$", stamp);
			var time = DateTime.ParseExact(stamp.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			// The first 14 digits give the time, and it is compared with local time
			// (DateTime.Now).
			Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
			Assert.Matches("^[0-9]{4}(-[0-9]{2}){5}-[0-9]{6}$", Environment.GetSortableTimeStampWithHyphen());

			string first = Environment.GetTextSortableTicks();
			// The 2 ms pause lets the ticks advance. Because both texts have the same 19-digit
			// length, ordinal order matches numeric order.
			Thread.Sleep(2);
			string second = Environment.GetTextSortableTicks();
			Assert.Matches("^[0-9]{19}$", first);
			Assert.True(string.CompareOrdinal(first, second) < 0);

			// The 7 is padded to three digits and the 42 to five.
			Assert.Equal("007/00042", Environment.GetOrderIdAsString(7, 42));
		}

		[Fact]
		public void A_serial_date_is_a_Julian_day_number_and_the_time_milliseconds_of_that_day()
		{
			Assert.Equal(new DateTime(1900, 1, 1), Environment.SerialdateToDateTime(2415021, 0));
			// (13 * 3600 + 5 * 60 + 30) * 1000 = 47,130,000 ms past midnight, which is 13:05:30.
			Assert.Equal(new DateTime(2024, 2, 29, 13, 5, 30), Environment.SerialdateToDateTime(2460370, (13 * 3600 + 5 * 60 + 30) * 1000));
			// Day 0 gives 1 Jan 1900, and the 45,000,000 ms are not added.
			Assert.Equal(new DateTime(1900, 1, 1), Environment.SerialdateToDateTime(0, 45000000)); // not set
		}

		[Fact]
		public void A_profile_that_is_switched_on_is_answered_as_a_profile_not_from_the_modules()
		{
			Assert.True(Environment.SetProfile(4711, true, false));
			Assert.True(Environment.IsProfileTrue(4711));
			// The same number asked as a module answers false, so profiles and modules are kept
			// apart.
			Assert.False(Environment.IsModuleTrue(4711));
			Environment.SetProfile(4711, false, false);
			Assert.False(Environment.IsProfileTrue(4711));
		}
	}
}
