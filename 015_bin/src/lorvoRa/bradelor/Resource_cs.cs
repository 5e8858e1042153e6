/*
 * Publishes the path from Environment.GetGlobalDataDirectory in a named shared-memory map that
 * other processes can open by name. The map holds a 4-byte length at offset 0, followed by the
 * path's ASCII bytes at offset 4. Each map stays referenced in TrackingHandles until
 * ClearMemoryMappedImageCollection disposes it.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Windows.Markup;

namespace lorvoRa.bradelor
{
	public class Resource
	{
		/// <summary>
		/// Keeps each map's handle open; once the last handle to a named map is closed, the map
		/// ceases to exist.
		/// </summary>
		private static List<MemoryMappedFile> TrackingHandles;

		static Resource()
		{
            TrackingHandles = new List<MemoryMappedFile>();
        }
        
		public Resource()
		{
		}

        public static void ClearMemoryMappedImageCollection()
		{
			if (TrackingHandles != null)
			{
				TrackingHandles.ForEach(Handle => Handle.Dispose());
				TrackingHandles.Clear();
			}
        }
        
        private static MemoryMappedFile MemoryMappedGlobalDataPath(string A_0)
		{
			byte[] c;
			MemoryMappedViewAccessor n;
			MemoryMappedFile s;
			string globalDataDirectory = Environment.GetGlobalDataDirectory();
            c = new ASCIIEncoding().GetBytes(globalDataDirectory);
            // The size is the path length plus 4. For example, a 7-character path gives an 11-byte
            // map with the int 7 at offset 0 and the path bytes at offsets 4 to 10.
            s = MemoryMappedFile.CreateOrOpen(A_0, (long)(c.Length + 4), MemoryMappedFileAccess.ReadWrite);
			n = s.CreateViewAccessor();
			n.Write(0L, c.Length);
            n.WriteArray<byte>(4L, c, 0, c.Length);
            return s;
        }

		public static void MemoryMappedGlobalDataPath()
		{
			Mailslot.Information("Enter bradelor::Resource::MemoryMappedGlobalDataPath");
            TrackingHandles.Add(Resource.MemoryMappedGlobalDataPath("lorvoRa.GlobalDataPath"));
			Mailslot.Information("Leave bradelor::Resource::MemoryMappedGlobalDataPath");
        }

		private static byte[] StringToByteArray(string str)
		{
			return new ASCIIEncoding().GetBytes(str);
		}
	}
}
