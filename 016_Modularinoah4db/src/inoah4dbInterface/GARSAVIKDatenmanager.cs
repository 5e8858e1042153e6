/*
 * Exchanges client, user, session and action records with another process over a local named pipe,
 * using a synchronous request and reply protocol. Each public request method writes a 4-byte
 * command code and its arguments, then reads the reply field by field and either fills the passed
 * objects or returns a NOAHErrorType value. The Read and Write helpers define the wire format:
 * ints go as 4 bytes in BitConverter order, strings and blocks as a 4-byte length followed by raw
 * bytes, dates as yyyymmdd numbers and times as hhmmss numbers. All helpers share one handle,
 * which CheckPipe opens on demand and Close shuts after sending a final command. Fields carry no
 * tags, so each reply has to be read completely and in order before the next request, or every
 * later read is out of step.
 */
using System;
using System.IO;
using System.Text;

using Microsoft.Win32;

using NOAHErrorLib;
using NamedPipeAccess;
using NoahDataObjects;
using NoahDataInterfaces;

using Action = NoahDataObjects.Action;

namespace inoah4dbInterface
{
	public class GARSAVIKDatenmanager
	{
		/// <summary>
		/// Pipe handle shared by every read and write helper. The value -1 marks "not open":
		/// CheckPipe tests it before connecting and Close restores it after closing, so a closed
		/// manager reconnects on its next call.
		/// </summary>
		private IntPtr m_Pipehandle = new IntPtr(-1);
		/// <summary>
		/// Success value returned by every request method that gets through its reply without an
		/// error status.
		/// </summary>
		private NOAHErrorType		m_NOAHOK = NOAHErrorType.NOAH_ERROR_OK;


		/// <summary>
		/// Opens the pipe only while the handle still holds -1, so calling this before every read
		/// or write costs nothing once connected. The pipe must already exist (OPEN_EXISTING) and
		/// is opened for reading and writing with no sharing. If opening fails, the handle stays -1
		/// and a NoahDatabaseException is thrown, so callers never go on with a closed handle.
		/// </summary>
		public void CheckPipe()
		{
			// Check, ob Pipe offen
			if (m_Pipehandle.ToInt32() != (-1)){ return;}

			// Pipe muß neu geöffnet werden
			m_Pipehandle = NamedPipeNative.CreateFile(@"\\.\pipe\ipronoah", NamedPipeNative.GENERIC_READ | NamedPipeNative.GENERIC_WRITE, 0, null, NamedPipeNative.OPEN_EXISTING, 0, IntPtr.Zero);
			if (m_Pipehandle.ToInt32() == (-1) ) { throw new NoahDatabaseException(NOAHErrorType.NOAH_ERROR_RW_INTERFACE_INITIALIZATION_FAILED);}
		}

		/// <summary>
		/// Runs Close, so a manager that is never closed explicitly still releases its handle when
		/// it is collected.
		/// </summary>
		~GARSAVIKDatenmanager()
		{
			Close();
		}

		// Sends the end command (16) to lorvoRa and closes the pipe.
		public void Close()
		{
			int trenner2 = 16;
			byte[] pipeWriteBuffer	= BitConverter.GetBytes(trenner2);
			byte[] lpOverlapped	= new byte[4];

			// The closing command is written only while a handle is open. After CloseHandle the
			// handle goes back to -1, so a second Close does nothing, for example the finalizer
			// running after an explicit call.
			if (m_Pipehandle.ToInt32() != -1)
			{
				NamedPipeNative.WriteFile(m_Pipehandle, pipeWriteBuffer, 4, lpOverlapped, IntPtr.Zero);
				NamedPipeNative.CloseHandle(m_Pipehandle);
				m_Pipehandle = new IntPtr(-1);
			}
		}

		/// <summary>
		/// Writes len bytes in one WriteFile call after making sure the pipe is open. The four-byte
		/// array sits in the bytes-written slot and receives the count actually written. Any count
		/// other than len throws, so a short write surfaces as an exception instead of a truncated
		/// frame.
		/// </summary>
		public void WritePipe(byte[] pipeWriteBuffer,  uint len)
		{
			CheckPipe();
			//Write
			byte[] lpOverlapped = new byte[4];
			NamedPipeNative.WriteFile(m_Pipehandle, pipeWriteBuffer, len, lpOverlapped, IntPtr.Zero);

			int nread = BitConverter.ToInt32(lpOverlapped, 0);

			if (nread != (int)len) { throw new NoahDatabaseException(NOAHErrorType.NOAH_ERROR_RW_INTERFACE_INITIALIZATION_FAILED);}			

		}//end WritePipe

		/// <summary>
		/// Reads a string framed as a 4-byte length followed by that many bytes, the framing
		/// WriteString produces. Each byte is widened to one char, so byte 0xE4 yields U+00E4. A
		/// length of zero or less returns String.Empty and reads nothing more.
		/// </summary>
		public void ReadString(out string Lesepuffer)
		{
			long len = 0;
			byte[] MyLesepuffer	= new byte[4];
			byte[] lpOverlapped	= new byte[4];
            
			CheckPipe();
			NamedPipeNative.ReadFile(m_Pipehandle, MyLesepuffer, 4, lpOverlapped, IntPtr.Zero);
			len			= BitConverter.ToInt32(MyLesepuffer, 0);
            
			if ( len > 0 )
			{
				// The length from the prefix sizes the buffer, and the whole body is requested in
				// one ReadFile call.
				MyLesepuffer	= new byte[len]; //MyLesepuffer will contain the answer,so delete current/old contents
				NamedPipeNative.ReadFile(m_Pipehandle, MyLesepuffer, (uint)len, lpOverlapped, IntPtr.Zero);
				Lesepuffer = String.Empty;
				StringBuilder str = new StringBuilder();
				for(int i=0; i < len; i++)
				{
					str.Append( (char)MyLesepuffer[i]);
				}//end for
	
				Lesepuffer = str.ToString();
			}//end if(len>0)
			else
				Lesepuffer = String.Empty;

			return;
		}// end of ReadString(out string Lesepuffer)

		/// <summary>
		/// Reads one 4-byte signed value and widens it to long, so callers can compare it directly
		/// against -1 and against negative counts.
		/// </summary>
		public void ReadInt32(out long Lesepuffer)
		{
			byte[] MyLesepuffer	= new byte[4];
			byte[] lpOverlapped	= new byte[4];

			CheckPipe();
			NamedPipeNative.ReadFile(m_Pipehandle, MyLesepuffer, 4, lpOverlapped, IntPtr.Zero);
			Lesepuffer		= BitConverter.ToInt32(MyLesepuffer, 0);
			return;
		}

		/// <summary>
		/// Same 4-byte read as ReadInt32 but unsigned, so values above Int32.MaxValue stay positive
		/// in the long. ReadDatum, ReadZeit and GetUser use it for packed date and time numbers.
		/// </summary>
		public void ReadUInt32(out long Lesepuffer)
		{
			byte[] MyLesepuffer	= new byte[4];
			byte[] lpOverlapped	= new byte[4];

			CheckPipe();
			NamedPipeNative.ReadFile(m_Pipehandle, MyLesepuffer, 4, lpOverlapped, IntPtr.Zero);
			Lesepuffer = BitConverter.ToUInt32(MyLesepuffer, 0);
			return;
		}

		/// <summary>
		/// Reads a 2-byte value; GetClient uses it for the gender field.
		/// </summary>
		public void ReadInt16(out short Lesepuffer)
		{
            byte[] MyLesepuffer = new byte[2];
			byte[] lpOverlapped	= new byte[4];

			CheckPipe();
			NamedPipeNative.ReadFile(m_Pipehandle, MyLesepuffer, 2, lpOverlapped, IntPtr.Zero);
			Lesepuffer		= (short)BitConverter.ToInt16(MyLesepuffer, 0);
			return;
		}

		/// <summary>
		/// Reads a length-prefixed byte block as written by WriteBlob. A length of zero or less
		/// returns null, not an empty array, so callers see "no data" as null.
		/// </summary>
		public void ReadBLOB(out byte[] data)
		{
			long len = 0;

			byte[] lpOverlapped	= new byte[4];

			CheckPipe();
			ReadInt32(out len);

			if ( len > 0 )
			{
				data		= new byte[len];
				long gelesen = 0;
				// A single read may return fewer bytes than requested, so the loop keeps asking
				// for the remainder and copies each piece in at offset gelesen. For a 10-byte
				// block, a first read of 6 bytes moves gelesen to 6 and the next pass asks for 4.
				// A read that reports zero bytes throws instead of looping forever.
				while (gelesen < len)
				{
					byte[] teil = new byte[len - gelesen];
					NamedPipeNative.ReadFile(m_Pipehandle, teil, (uint)(len - gelesen), lpOverlapped, IntPtr.Zero);
					int nread = BitConverter.ToInt32(lpOverlapped, 0);
					if (nread <= 0) { throw new NoahDatabaseException(NOAHErrorType.NOAH_ERROR_RW_INTERFACE_INITIALIZATION_FAILED);}
					Array.Copy(teil, 0, data, gelesen, nread);
					gelesen += nread;
				}
			}
			else
				data		= null;
			return;
		} // end of ReadBLOB(out byte[] data)

		/// <summary>
		/// Decodes a date packed as the decimal number yyyymmdd. Only values above 18000000 are
		/// split. Anything else, 0 included, becomes 1 January 1900, which is always a valid
		/// DateTime triple.
		/// </summary>
		public void ReadDatum(out int derTag, out int derMonat, out int dasJahr)
		{
			long dieses_datum = 0;

			CheckPipe();
			ReadUInt32(out dieses_datum);

			if ( dieses_datum > 18000000 )
			{
				// Example: 20010203 % 100 = 3 gives the day, 20010203 % 10000 / 100 = 2 gives the
				// month, and 20010203 / 10000 = 2001 gives the year. Month and day are not
				// range-checked here, so 20011301 yields month 13, and the DateTime constructor in
				// the caller throws.
				derTag		= (int)(dieses_datum%100);
				derMonat	= (int)(dieses_datum%10000/100);
				dasJahr		= (int)(dieses_datum/10000);
			}
			else
			{
				derTag		= 01;
				derMonat	= 01;
				dasJahr		= 1900;
			}

			return;
		}

		/// <summary>
		/// Decodes a time packed as hhmmss, so 143005 gives 14 hours, 30 minutes and 5 seconds.
		/// Seconds and minutes are capped at 59 and hours at 23, so 250000 reads as 23:00:00. There
		/// is no lower bound.
		/// </summary>
		public void ReadZeit(out int dieSekunde, out int dieMinute, out int dieStunde)
		{
			long diese_zeit = 0;
			ReadUInt32(out diese_zeit);

			dieSekunde		= (int)(diese_zeit%100);
			dieMinute		= (int)((diese_zeit%10000)/100);
			dieStunde		= (int)(diese_zeit/10000);
			
			if (dieSekunde > 59) dieSekunde = 59;
			if (dieMinute > 59) dieMinute = 59;
			if (dieStunde > 23) dieStunde = 23;

			return;
		}

		/// <summary>
		/// Writes one int as 4 bytes in BitConverter order, the same order the Read helpers decode.
		/// </summary>
		public void WriteInt32(int value)
		{
            byte[] pipeWriteBuffer	= BitConverter.GetBytes(value);
			WritePipe(pipeWriteBuffer, (uint)pipeWriteBuffer.Length);
		}

		/// <summary>
		/// Packs a date as yyyymmdd in one int, the inverse of ReadDatum: day 3, month 2, year 2001
		/// gives 20010203. An unset DateTime (day 1, month 1, year 1) packs to 10101. Because that
		/// is not above 18000000, ReadDatum turns it back into 1 January 1900.
		/// </summary>
		public void WriteDatum(int derTag, int derMonat, int dasJahr)
		{
			int pipeWriteValue	= (dasJahr * 10000) + (derMonat * 100) + derTag;
			WriteInt32(pipeWriteValue);
		}

		/// <summary>
		/// Packs a time as hhmmss, the inverse of ReadZeit: 14:30:05 gives 143005.
		/// </summary>
		public void WriteZeit(int dieSekunde, int dieMinute, int dieStunde)
		{
			int pipeWriteValue	= ((dieStunde*10000) + (dieMinute*100) + dieSekunde);
			WriteInt32(pipeWriteValue);
		}

		/// <summary>
		/// Sends eight bytes, the packed date followed by the packed time, with no length prefix.
		/// The bytes on the pipe are the same as WriteDatum followed by WriteZeit, but they go out
		/// in a single write. A reader decodes them with ReadDatum and then ReadZeit.
		/// </summary>
		public void WriteDatumZeit(int derTag, int derMonat, int dasJahr, int dieSekunde, int dieMinute, int dieStunde)
		{
			int datum	= (dasJahr * 10000) + (derMonat * 100) + derTag;
			int zeit	= (dieStunde * 10000) + (dieMinute * 100) + dieSekunde;

			byte[] vDatumZeitLib	= new byte[8];
			byte[] derBuffer		= BitConverter.GetBytes(datum);

			vDatumZeitLib[0]		= derBuffer[0];
			vDatumZeitLib[1]		= derBuffer[1];
			vDatumZeitLib[2]		= derBuffer[2];
			vDatumZeitLib[3]		= derBuffer[3];

			derBuffer				= BitConverter.GetBytes(zeit);
			vDatumZeitLib[4]		= derBuffer[0];
			vDatumZeitLib[5]		= derBuffer[1];
			vDatumZeitLib[6]		= derBuffer[2];
			vDatumZeitLib[7]		= derBuffer[3];

			WriteBlobOhneLen(vDatumZeitLib);
		}

		/// <summary>
		/// Sends the character count as a 4-byte prefix, then one byte per character. Each char is
		/// cast to byte, so only its low 8 bits go out, which matches ReadString's byte-to-char
		/// widening. Null and empty strings both send only a zero length, so a reader cannot tell
		/// them apart.
		/// </summary>
		public void WriteString(string derString)
		{
			uint len	= ((derString == null) ? 0 : (uint)derString.Length);
			int pipeWriteValue	= (int)len;
			
			WriteInt32(pipeWriteValue);			
			if ( len > 0 )
			{
				byte[] pipeWriteBuffer	= new byte[len];

				for(int i=0; i < derString.Length; i++)
				{
					byte awert		= (byte)derString[i];
					pipeWriteBuffer.SetValue(awert, i);
				}//end for
				
				WritePipe(pipeWriteBuffer, len); 
			}//end if (len > 0)

		}// end of WriteString()

		/// <summary>
		/// Sends a 4-byte length followed by the raw bytes. Null and empty arrays both send only
		/// the zero length, which ReadBLOB reads back as null.
		/// </summary>
		public void WriteBlob(byte[] data)
		{
			uint len	= (((data == null) ? 0 : (uint)data.GetLength(0)));
			int pipeWriteValue = (int)len;

			WriteInt32(pipeWriteValue);
			
			if ( len > 0 )
			{
				WritePipe(data, len);
			}
			
		}//end WriteBlob(byte[] data)


		/// <summary>
		/// Sends the bytes with no length prefix, so the reader must already know the size, as with
		/// the fixed eight bytes from WriteDatumZeit. The array must not be null; an empty array
		/// writes nothing.
		/// </summary>
		public void WriteBlobOhneLen(byte[] data)
		{
			uint len	= (uint)data.GetLength(0);

			if ( len > 0 )
			{
				WritePipe(data, len);
			}
			
		}//end WriteBlobOhneLen(byte[] data)

		public void ProtMsg(string protbuf)
		{
		}

		public void SaveToFile(byte[] data, string file)
		{
			// Deleting first means a null or empty array leaves no file behind. When data is
			// written, the file is created fresh, so no bytes from an older, longer file remain
			// past the new end.
			if (File.Exists(file)) 
			{
				File.Delete(file);
			}

			if (data != null && data.GetLength(0) > 0)
			{
				FileStream fs = File.Open(file, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
				fs.Write(data, 0, data.GetLength(0));
				fs.Close();
			}//end if (data.GetLength(0) > 0)
		}//end SaveToFile

		/// <summary>
		/// Combines two 16-bit halves into an int, with highPart in the upper 16 bits. The low half
		/// is cast to ushort first so a negative value does not sign-extend over the high half. For
		/// example, MakeLong(-1, 2) gives 0xFFFF | 0x20000 = 196607, and MakeLong(5, 2) gives
		/// 131077.
		/// </summary>
		public int MakeLong(short lowPart,short highPart)
		{
			return (ushort)lowPart | highPart << 16;
		}

		/// <summary>
		/// Takes bits 16 to 31 as a signed short, so HiWord(131077) is 2.
		/// </summary>
		public static short HiWord(int dword)
		{
			return (short)(dword >> 16);
		}

		/// <summary>
		/// Keeps the low 16 bits as a signed short, so LoWord(131077) is 5 and LoWord(65535) is -1.
		/// </summary>
		public static short LoWord(int dword)
		{
			return (short)dword;
		}

		/// <summary>
		/// Maps a manufacturer number to the GARSAVIKModules member of its group, converted to
		/// short. Several inputs share one target; 52, 78 and 85 all map to the same member, for
		/// example. Numbers not listed in the switch are returned unchanged.
		/// </summary>
		private short NormalizeManufacturerID(short ManufacturerID)
		{
			short ninID = ManufacturerID;

			switch (ManufacturerID)
			{
				case 54: { ninID = Convert.ToInt16(GARSAVIKModules.GARSAVIK); break;}
				case 39: { ninID = Convert.ToInt16(GARSAVIKModules.NEURACO); break;}
				case 52:
				case 78: { ninID = Convert.ToInt16(GARSAVIKModules.CEFAR);break;}
				case 55:
				case 62:
				case 63:
				case 64:
				case 65: { ninID = Convert.ToInt16(GARSAVIKModules.MEDER); break;}
				case 58:
				case 66:
				case 67:
				case 68:
				case 69: { ninID = Convert.ToInt16(GARSAVIKModules.RIEHLE); break;}
				case 59:
				case 70:
				case 71:
				case 72:
				case 73: { ninID = Convert.ToInt16(GARSAVIKModules.TECHMED); break;}
				case 60:
				case 74:
				case 75:
				case 76:
				case 77: { ninID = Convert.ToInt16(GARSAVIKModules.MEDISANA); break;}

				case 90: { ninID = Convert.ToInt16(GARSAVIKModules.ZMETRIX); break;}
				case 91: { ninID = Convert.ToInt16(GARSAVIKModules.MICROLIFE); break;}
				case 80: { ninID = Convert.ToInt16(GARSAVIKModules.ZMETRIX); break;}
				case 81: { ninID = Convert.ToInt16(GARSAVIKModules.MICROLIFE); break;}
				case 82: { ninID = Convert.ToInt16(GARSAVIKModules.WIRUS); break;}
				case 83: { ninID = Convert.ToInt16(GARSAVIKModules.MICROLIFE); break;}
				case 84: { ninID = Convert.ToInt16(GARSAVIKModules.NEURACO); break;}
				case 85: { ninID = Convert.ToInt16(GARSAVIKModules.CEFAR); break;}
				case 86: { ninID = Convert.ToInt16(GARSAVIKModules.MEDER); break;}
				case 87: { ninID = Convert.ToInt16(GARSAVIKModules.RIEHLE); break;}
				case 88: { ninID = Convert.ToInt16(GARSAVIKModules.TECHMED); break;}
				case 89: { ninID = Convert.ToInt16(GARSAVIKModules.MEDISANA); break;}
			}

			return ninID;
		}

		/// <summary>
		/// Builds a 32-bit code with the original module code in the low half and the normalized
		/// manufacturer in the high half. Codes below 100 are used whole as the manufacturer
		/// number, and larger ones are divided by 100, so 5412 yields manufacturer 54 and 54 also
		/// yields 54.
		/// </summary>
		private long ConvertModuleCode(short NOAH2ManufModuleCode)
		{
			long NormalizedCode;
			short manufTID;

			//tauscht Hersteller-IDs bei Bedarf aus
			if ( NOAH2ManufModuleCode < 100 )
			{
				//erste Stelle als Hersteller fuer NormalizeManufacturerID()
				manufTID = NOAH2ManufModuleCode;
			}
			else
			{
				//Herstelle = 2. & 3. Stelle
				manufTID = Convert.ToInt16(NOAH2ManufModuleCode / 100);
			}

			NormalizedCode = MakeLong(NOAH2ManufModuleCode, NormalizeManufacturerID(manufTID));

			return NormalizedCode;
		}//end private long ConvertModuleCode(short NOAH2ManufModuleCode)

		//
		// GetClient
		//
		public NOAHErrorType GetClient(int clientID, Client buf)
		{
			// Sends command 1 and the client ID, then reads the client record field by field in
			// exactly the order the peer writes it. Fields carry no tags, so adding, dropping or
			// reordering one read shifts every field after it. On an answer of -1 the method
			// returns before reading anything else, so that answer must consist of the ID alone
			// for the stream to stay aligned.
			ProtMsg("strt GetClient (" + clientID + ")");

			
			CheckPipe();
			if (m_Pipehandle.ToInt32() == (-1)) return NOAHErrorType.NOAH_ERROR_RW_INTERFACE_NOT_CONNECTED;

			//send
			const int trenner = 1;
			WriteInt32(trenner);
			int wertid1 = clientID;
			WriteInt32(wertid1);

			long nid = 0;
			ReadInt32(out nid);//[0]
			if (nid == (-1)) return NOAHErrorType.NOAH_ERROR_CLIENT_NOT_FOUND;
			buf.ID = (int)nid;			

			string derString;

			ReadString(out derString); //[1]
			buf.ClientNo = derString;

			int derTag, derMonat, dasJahr;
			// ReadDatum turns an unset creation date into 1 January 1900. Only an out-of-range
			// month or day makes the DateTime constructor throw, and then CreateDate keeps
			// whatever value buf already held.
			ReadDatum(out derTag, out derMonat, out dasJahr);

			try
			{
				DateTime myDateTime = new DateTime(dasJahr, derMonat, derTag);

				buf.CreateDate = myDateTime;
			}
			catch(ArgumentOutOfRangeException)
			{
				//passiert oft (Standardvorgabe?), deshalb keine Statusmeldung
			}
			// CreatedBy is not part of the reply; every client read here gets the fixed value
			// "IPR".
			buf.CreatedBy = "IPR";

			ReadString(out derString); //[2]
			buf.FirstName = derString;

			ReadString(out derString); //[3]
			buf.LastName	= derString;

			ReadString(out derString); //[4]
			buf.MiddleName = derString;

			short geschlecht;
			ReadInt16(out geschlecht); //[5]
			buf.Gender = geschlecht;

			// The birth date is the sixth field, between gender and the first address line, and is
			// handled like the creation date.
			ReadDatum(out derTag, out derMonat, out dasJahr);
			try
			{
				DateTime myDateTime = new DateTime(dasJahr, derMonat, derTag);
				buf.BirthDate = myDateTime;
	
			}
			catch(ArgumentOutOfRangeException)
			{
				//passiert oft (Standardvorgabe?), deshalb keine Statusmeldung
			}

			ReadString(out derString); //[7]
			buf.Address1 = derString;

			ReadString(out derString); //[8]
			buf.Address2 = derString;

			ReadString(out derString); //[9]
			buf.Province = derString;

			ReadString(out derString); //[10]
			buf.PostalCode = derString;

			ReadString(out derString); //[11]
			buf.City = derString;

			ReadString(out derString); //[12]
			buf.HomeTelephone = derString;

			ReadString(out derString); //[13]
			buf.WorkTelephone = derString;

			ReadString(out derString); //[14]
			buf.Physician		= derString;

			ReadString(out derString); //[15]
			buf.Referral = derString;

			ReadString(out derString); //[16]
			buf.Insurance1 = derString;

			ReadString(out derString); //[17]
			buf.Insurance2 = derString;

			// Issues a second request, command 7 with no argument, only after the whole client
			// reply has been read, and stores the returned count as SessionCount.
			buf.SessionCount = (int)GetSessionListFromGARSAVIK();
			ProtMsg("ende GetClient (" + clientID + ")");

			return m_NOAHOK;
		}//end NOAHErrorType GetClient(int, Client)


		//
		// GetClientSetup
		//
		public NOAHErrorType GetClientSetup(int clientID, int moduleID, out byte[] setupData)
		{
			// Setting setupData to null first makes it null on every early return. The request is
			// command 4 with client ID and module ID. A status of -1 means an unknown client and
			// any other non-zero status a table error. Only status 0 is followed by the setup
			// block, which comes back as null when its length is zero.
			setupData	= null;
			ProtMsg("strt GetClientSetup (" + clientID + ")");

			//send
			int trenner2= 4;
			int wert2	= clientID;
			int mid		= moduleID;

			WriteInt32(trenner2);
			WriteInt32(wert2);
			WriteInt32(mid);

			//return
			long result = 0;
			ReadInt32(out result);
			
			if (result == (-1)) return NOAHErrorType.NOAH_ERROR_CLIENT_NOT_FOUND;
			if (result != 0)	return NOAHErrorType.NOAH_ERROR_SETUP_CLIENT_TABLE_BAD_ACCESS;
			ReadBLOB(out setupData);

			ProtMsg("ende GetClientSetup (" + clientID + ")");
			return m_NOAHOK;
		}//end NOAHErrorType GetClientSetup(int,int, byte)

		//
		// DeleteClientSetup
		//
		public NOAHErrorType DeleteClientSetup(int clientID, int moduleID)
		{
			// Sends command 5 with client ID and module ID and maps the status like
			// GetClientSetup: -1 is an unknown client, other non-zero values a table error, and 0
			// success. No data follows the status.
			ProtMsg("strt DeleteClientSetup ("+clientID+":"+moduleID+")");
			
			//send
			int trenner5= 5;
			int wert5	= clientID;
			int mid		= moduleID;

			WriteInt32(trenner5);
			WriteInt32(wert5);
			WriteInt32(mid);
			
			//return
			long result = 0;
			ReadInt32(out result);

			if (result == (-1)) return NOAHErrorType.NOAH_ERROR_CLIENT_NOT_FOUND;
			if (result != 0)	return NOAHErrorType.NOAH_ERROR_SETUP_CLIENT_TABLE_BAD_ACCESS;

			ProtMsg("ende DeleteClientSetup (" + clientID + ")");
			return m_NOAHOK;
		}//end NOAHErrorType DeleteClientSetup(int,int)

		//
		// PutClientSetup
		//
		public NOAHErrorType PutClientSetup(int clientID, int moduleID, byte[] setupData)
		{
			// A null setupData is rejected before anything is written, so no partial request
			// reaches the pipe.
			if ( setupData == null ) return NOAHErrorType.NOAH_ERROR_INNER_PARMETERS;

			ProtMsg("strt PutClientSetup ("+clientID+":"+moduleID+":"+setupData.Length+")");
			
			//send
			int trenner1= (4 + 10);
			int wert2	= clientID;
			int wert3	= moduleID;

			// Command 14 is followed by client ID, module ID and the length-prefixed setup block.
			// The reply is one status, and any non-zero value, not only -1, is reported as
			// NOAH_ERROR_CLIENT_NOT_FOUND.
			WriteInt32(trenner1);
			WriteInt32(wert2);
			WriteInt32(wert3);
			
			WriteBlob(setupData);

			long retval = 0;
			ReadInt32(out retval);

			ProtMsg("ende PutClientSetup (" + clientID + ")");
			if (retval != 0)	return NOAHErrorType.NOAH_ERROR_CLIENT_NOT_FOUND;
			return m_NOAHOK;
		}//end NOAHErrorType PutClientSetup(int,int,byte[])

		
		//
		// GetUser
		//
		public NOAHErrorType GetUser(int userID, User buf)
		{
			// Sends command 8 and the user ID. The reply is the user ID (-1 when unknown, which
			// ends the reply), then initials, name and a packed creation date.
			ProtMsg("strt GetUser (" + userID + ")");

			CheckPipe();
			if (m_Pipehandle.ToInt32() == (-1)) return NOAHErrorType.NOAH_ERROR_RW_INTERFACE_NOT_CONNECTED;

			//send
			const int trenner = 8;
			WriteInt32(trenner);
			int wertid1 = userID;
			WriteInt32(wertid1);

			long nid = 0;
			ReadInt32(out nid); //[0]
			
			if (nid == (-1)) return NOAHErrorType.NOAH_ERROR_USER_NOT_FOUND;
			buf.ID = (int)nid;			


			string derString;
			ReadString(out derString); //[1]
			buf.UserInitials = derString;

			ReadString(out derString); //[2]
			buf.UserName = derString;
					
			long value = 0;
			ReadUInt32(out value); //[3]
			
			// The date is split inline with the same yyyymmdd arithmetic as ReadDatum but without
			// its 1900 default. A value of 18000000 or less leaves CreateDate unchanged, and so
			// does an invalid month or day.
			if (value > 18000000)
			{
				int derTag, derMonat, dasJahr;
				derTag = (int)(value%100);
				derMonat = (int)((value%10000)/100);
				dasJahr =(int)(value/10000);
				try
				{
					DateTime tdatetime = new DateTime(dasJahr, derMonat, derTag);
					buf.CreateDate = tdatetime;
				}
				catch(ArgumentOutOfRangeException)
				{
					//passiert oft (Standardvorgabe?), deshalb keine Statusmeldung
				}
			}

			ProtMsg("ende GetUser (" + userID + ")");
			return m_NOAHOK;
		}//end NOAHErrorType GetUser(int userID, User buf)


		//
		// GetUserSetup
		//
		public NOAHErrorType GetUserSetup(int userID, int moduleID, out byte[] setupData)
		{
			// Same exchange as GetClientSetup, but under command 2 with a user ID, and -1 maps to
			// NOAH_ERROR_USER_NOT_FOUND. setupData is null on every error return and for an empty
			// block.
			setupData	= null;
			ProtMsg("strt GetUserSetup (" + userID + ")");

			//send
			int trenner4= 2;
			int wert4	= userID;
			int mid		= moduleID;
			
			WriteInt32(trenner4);
			WriteInt32(wert4);
			WriteInt32(mid);
			
			//return
			long retval = 0;
			ReadInt32(out retval);

			if (retval == (-1)) return NOAHErrorType.NOAH_ERROR_USER_NOT_FOUND;
			if (retval != 0) return NOAHErrorType.NOAH_ERROR_SETUP_CLIENT_TABLE_BAD_ACCESS;
			
			ReadBLOB(out setupData);

			ProtMsg("ende GetUserSetup (" + userID + ")");
			return m_NOAHOK;
		}//end NOAHErrorType GetUserSetup(int userID)

		//
		// DeleteUserSetup
		//
		public NOAHErrorType DeleteUserSetup(int userID, int moduleID)
		{
			// Command 6 with user ID and module ID. -1 means an unknown user and any other
			// non-zero status a table error.
			ProtMsg("strt DeleteUserSetup ("+userID+")");
			
			//send
			int trenner6= 6;
			int wert6	= userID;
			int mid		= moduleID;

			WriteInt32(trenner6);
			WriteInt32(wert6);
			WriteInt32(mid);
			
			//return
			long retval = 0;
			ReadInt32(out retval);

			if (retval == (-1)) return NOAHErrorType.NOAH_ERROR_USER_NOT_FOUND;
			if (retval != 0) return NOAHErrorType.NOAH_ERROR_SETUP_CLIENT_TABLE_BAD_ACCESS;

			ProtMsg("ende DeleteUserSetup (" + userID + ")");
			return m_NOAHOK;
		}//end NOAHErrorType DeleteUserSetup(int userID)

		//
		// PutUserSetup
		//
		public NOAHErrorType PutUserSetup(int userID, int moduleID, byte[] setupData)
		{
			// Command 3 with user ID, module ID and the setup block; a null setupData goes out as
			// a zero length. Only a reply of -1 is an error here, and any other value returns
			// success.
			ProtMsg("strt PutUserSetup (" + userID + ")");
			
			//send
			int trenner7= 3;
			int wert7	= userID;
			int mid		= moduleID;
			
			WriteInt32(trenner7);
			WriteInt32(wert7);
			WriteInt32(mid);
			
			WriteBlob(setupData);

			//return
			long retval = 0;
			ReadInt32(out retval);

			if (retval == (-1)) return NOAHErrorType.NOAH_ERROR_USER_NOT_FOUND;
			ProtMsg("ende PutUserSetup (" + userID + ")");
			return m_NOAHOK;
		}//end PutUserSetup

		
		//
		// GetActions
		//
		public NOAHErrorType GetActions(int sessionID, ref Action[] actions)
		{
			// Sends command 10 and the session ID, then reads a count. For each action it reads a
			// 36-byte block of nine 4-byte fields, the user ID, initials, three packed date-time
			// pairs and the description, in the order below. A negative count returns an error
			// before anything more is read.
			ProtMsg("strt GetActions (" + sessionID + ")");
			
			//send
			int trenner10 = 10;
			WriteInt32(trenner10);
			int awert = sessionID;
			WriteInt32(awert);

			//return
			long anzahl = 0;
			ReadInt32(out anzahl);

			if ( anzahl < 0 ) return NOAHErrorType.NOAH_ERROR_SESSION_TABLE_CANT_OPEN_WRITEABLE;

			if ( anzahl != 0 )
			{
				// A null array is allocated with the count from the reply. A supplied array is
				// filled in place, reusing existing Action objects and creating any that are
				// missing.
				if ( actions == null ) actions = new Action[anzahl];
				
				for(int i=0; i < anzahl; i++)
				{
					if ( actions[i] == null ) actions[i] = new Action();
					byte[] result;
					ReadBLOB(out result);
					
					long di_data_fmt_ext;
					long di_data_fmt_std;
					long di_data_type_code;
					long di_device_type;
					long di_hidden;
					long di_id;
					long di_modul_id;
					long di_removed;
					long di_session_id;

					// The block holds nine ints at offsets 0, 4, … 32, indexed by j. The format,
					// type and device fields are narrowed to short and keep only their low 16
					// bits. Hidden and Removed are true only for values above zero.
					for(int j=0; j<9; j++)
					{
						int returnwert = BitConverter.ToInt32(result, (j*4));

						switch (j)
						{
							case 0: //DI_DATA_FMT_EXT
							{
								di_data_fmt_ext		= returnwert;
								actions[i].DataFmtExt	= (short)di_data_fmt_ext; 
								break;
							}
							case 1: //DI_DATA_FMT_STD;
							{
								di_data_fmt_std		= returnwert;
								actions[i].DataFmtStd	= (short)di_data_fmt_std;
								break;
							}
							case 2: //DI_DATA_TYPE_CODE;
							{
								di_data_type_code		= returnwert;
								actions[i].DataTypeCode	= (short)di_data_type_code;
								break;
							}
							case 3: //DI_DEVICE_TYPE;
							{
								di_device_type		= returnwert;
								actions[i].DeviceType	= (short)di_device_type;
								break;
							}
							case 4: //DI_HIDDEN;
							{
								di_hidden				= returnwert;
								if (di_hidden>0)		actions[i].Hidden = true;
								else if (di_hidden<=0) actions[i].Hidden = false;
								break;
							}
							case 5: //DI_ID;
							{
								di_id				= returnwert;
					            actions[i].ID		= (int)di_id;
								break;
							}
							case 6: //DI_MODULE_ID;
							{
								di_modul_id			= returnwert;
								actions[i].ModuleID = (int)di_modul_id;
								break;
							}
							case 7: //DI_REMOVED;
							{
								di_removed			= returnwert;
								actions[i].Removed	= (di_removed>0);
								break;
							}
							case 8: //DI_SESSION_ID;
							{
								di_session_id		= returnwert;
								actions[i].SessionID	= (int)di_session_id;
								break;
							}
						}// end switch
					}// end for: j = 0..8

					long actionDIUSER_ID;
					ReadInt32(out actionDIUSER_ID); //[9]

					actions[i].UserID = (int)actionDIUSER_ID;

					string derString;
					ReadString(out derString); //[10]
					actions[i].UserInitials = derString;

					int derTag, derMonat, dasJahr;
							  
					// The first date-time pair is the action group and the second the creation
					// date. The description string comes next, then the last-modified pair. Each
					// date is followed by its time, and an invalid combination leaves that
					// property unchanged.
					ReadDatum(out derTag, out derMonat, out dasJahr);
					int dieSekunde, dieMinute, dieStunde;
					ReadZeit(out dieSekunde, out dieMinute, out dieStunde);

					try
					{					
						DateTime myDateTime = new DateTime(dasJahr, derMonat, derTag, dieStunde, dieMinute, dieSekunde);
						actions[i].ActionGroup = myDateTime;
					}
					catch(ArgumentOutOfRangeException)
					{
						//passiert immer (erstellt mit 0000000)
					}
					
					ReadDatum(out derTag, out derMonat, out dasJahr);
					ReadZeit(out dieSekunde, out dieMinute, out dieStunde);
								
					try
					{
						DateTime myDateTime = new DateTime(dasJahr, derMonat, derTag, dieStunde, dieMinute, dieSekunde);

						actions[i].CreateDate = myDateTime;
					}
					catch(ArgumentOutOfRangeException)
					{
						//passiert immer (erstellt mit 0000000)
					}
					
					ReadString(out derString); //[13]
					actions[i].Description = derString;

					ReadDatum(out derTag, out derMonat, out dasJahr);
					ReadZeit(out dieSekunde, out dieMinute, out dieStunde);

					try
					{
						DateTime myDateTime = new DateTime(dasJahr, derMonat, derTag, dieStunde, dieMinute, dieSekunde); 

						actions[i].LastModifiedDate = myDateTime;
					}
					catch(ArgumentOutOfRangeException)
					{
						//passiert immer (erstellt mit 0000000)
					}
				}// end for

			}// end if (anzahl != 0)

			ProtMsg("ende GetActions (" + sessionID + ")");
			return m_NOAHOK;
		}// GetActions

		//
		// GetActionReferences
		//
		public NOAHErrorType GetActionReferences(int actionID, out int[] actionReferences)
		{
			// Sends command 11 and the action ID, then reads a count. A negative count returns an
			// error with actionReferences still null, while a count of zero yields an empty array.
			actionReferences	= null;
			ProtMsg("strt GetActionReferences ("+actionID+")");

			//send
			int trenner11= 11; 
			WriteInt32(trenner11);
			int ref1= actionID;
			WriteInt32(ref1);
			
			//return
			long anzahl = 0;
			ReadInt32(out anzahl);

			if ( anzahl < 0 ) return NOAHErrorType.NOAH_ERROR_ACTION_CANT_OPEN_READONLY;
			actionReferences = new int[anzahl];

			if ( anzahl > 0 )
			{
				byte[] result = new byte[(4*anzahl)]; 

				ReadBLOB(out result);
				// The references arrive as one length-prefixed block of 4-byte ints, read at
				// offset x*4; with a count of 3 the values sit at offsets 0, 4 and 8.
				for(int x=0; x<anzahl; x++)
				{
					int wert	= BitConverter.ToInt32(result, (x*4));
					actionReferences[x] = (int)wert;
				}// end for
			}// end if(anzahl > 0)

			ProtMsg("ende GetActionReferences (" + actionID + ")");
			return m_NOAHOK;

		}// end NOAHErrorType GetActionReferences

		//
		// PutActionReferences
		//
		public NOAHErrorType PutActionReferences(int actionID, int[] actionReferences)
		{
			// Packs the references into one block of 4 bytes each, so three references make a
			// 12-byte block. It sends command 18, the action ID and that block; a null array sends
			// a zero-length block. A negative reply is an error, and any other value is success.
			ProtMsg("strt PutActionReferences ("+actionID+")");

			//send
			int nwert		= (actionReferences != null) ? actionReferences.Length : 0;
			int send1		= 18;
			int send2		= actionID;

			byte[] wData	= new byte[((4*nwert))];
			for (int i=0; i<nwert; i++)
			{
				int value		= actionReferences[i];
				byte [] buf		= BitConverter.GetBytes(value);

				wData[(i * 4) + 0]	= buf[0];
				wData[(i * 4) + 1]	= buf[1];
				wData[(i * 4) + 2]	= buf[2];
				wData[(i * 4) + 3]	= buf[3];

			}//end for

			WriteInt32 (send1);
			WriteInt32 (send2);
			WriteBlob  (wData);

			//return
			long retval = 0;
			ReadInt32(out retval);

			if (retval < 0) return NOAHErrorType.NOAH_ERROR_ACTION_CANT_OPEN_READONLY;
			
			ProtMsg("ende PutActionReferences (" + actionID + ")");
			return m_NOAHOK;

		}// end NOAHErrorType PutActionReferences

		//
		// DeleteActionReferences
		//
		public NOAHErrorType DeleteActionReferences(int actionID)
		{
			// Command 20 with the action ID; only a negative status is an error.
			ProtMsg("strt DeleteActionReferences ("+actionID+")");
			
			//send
			int send14		= 20;
			int wert7		= actionID;
			WriteInt32 (send14);
			WriteInt32 (wert7);

			//return
			long retval = 0;
			ReadInt32(out retval);

			ProtMsg("ende DeleteActionReferences (" + actionID + ")");
			if (retval < 0) return NOAHErrorType.NOAH_ERROR_ACTION_CANT_OPEN_READONLY;
			return m_NOAHOK;
		}//end DeleteActionReferences(int actionID)

		//
		// GetActionData
		//
		public NOAHErrorType GetActionData(int actionID, out byte[] publicData, out byte[] privateData)
		{
			// Both outs are preset to null so an error return leaves them null. The request is
			// command 12 with the action ID. After a non-negative status two blocks follow, public
			// data first and private data second, each returned as null when its length is zero.
			publicData		= null;
			privateData		= null;
			ProtMsg("strt GetActionData ("+ actionID+")");

			//send
			int send13	= 12;
			int wert6	= actionID;
			WriteInt32(send13);
			WriteInt32(wert6);

			//return
			long retval = 0;
			ReadInt32(out retval);
			if (retval < 0) return NOAHErrorType.NOAH_ERROR_ACTION_CANT_OPEN_READONLY;

			ReadBLOB(out publicData);
			ReadBLOB(out privateData);

			ProtMsg("ende GetActionData (" + actionID + ")");
			return m_NOAHOK;

		}// end NOAHErrorType GetActionData

		//
		// DeleteAction
		//
		public NOAHErrorType DeleteAction(int actionID)
		{
			// Command 17 with the action ID; only a negative status is an error.
			ProtMsg("strt DeleteAction ("+actionID+")");
			
			//send
			int send16	= 17; 
			int wert8	= actionID;
			WriteInt32(send16);
			WriteInt32(wert8);

			//return
			long retval = 0;
			ReadInt32(out retval);
			if (retval < 0) return NOAHErrorType.NOAH_ERROR_ACTION_CANT_OPEN_READONLY;
			
			ProtMsg("ende DeleteAction (" + actionID + ")");
			return m_NOAHOK;

		}//end NOAHErrorType DeleteAction(int actionID)

		//
		// PutAction
		//
		public NOAHErrorType PutAction(ref Action action, byte[] publicData, byte[] privateData)
		{
			// Sends command 15, then a 48-byte header of twelve ints, three 8-byte date-time
			// values, description, initials and the optional data blocks, and reads one reply.
			ProtMsg("strt PutAction ("+	action.ID+")");

			//8 send
			int sendgs1_ = 15;
			WriteInt32(sendgs1_);
			int fieldCount = 12;


			byte[] wData = new byte[(4 * fieldCount)];
			int publicCount = 0; //Flag indicating public data
			int privateCount = 0; //Flag indicating private data
				
			for (int i=0; i<fieldCount; i++)
			{
				int value =0;

				switch (i)
				{
					case 0: { value = action.ID; break;}
					case 1: { value = action.DataFmtExt; break;}
					case 2: { value = action.DataFmtStd; break;}
					case 3: { value = action.DataTypeCode; break;}
					case 4: { value = action.DeviceType; break;}
					case 5: 
					{
						int adb_hidden	= 0;
						if (action.Hidden) adb_hidden = 1;
						value = adb_hidden; 
						break;
					}
					case 6: { value = action.ModuleID; break;}
					case 7: 
					{
						int adb_remove	= 0;
					    if (action.Removed) adb_remove = 1;
						value = adb_remove; 
						break;
					}
					case 8: { value = action.SessionID; break;}
					case 9: { value = action.UserID; break;}
								 
					// Fields 10 and 11 are flags, not sizes: 0 when the data is present and
					// non-empty, 1 when it is null, 2 when it is empty. The data blocks are sent
					// only for flag 0, so the peer learns from the header whether to expect them.
					case 10:
					{
						publicCount = 0;
						if( publicData == null ) { publicCount = 1; }
						else if( publicData.Length == 0 ) { publicCount = 2; }
						value = publicCount; 
						break;
					}
					case 11:
					{
						privateCount = 0;
						if( privateData == null ) { privateCount = 1; }
						else if( privateData.Length == 0 ) { privateCount = 2; }
						value = privateCount; 
						break;
					}							  
				}
											
				// Each field goes into the header at offset i*4 in BitConverter order, so field 9,
				// the user ID, sits at bytes 36 to 39.
				byte [] buffer = BitConverter.GetBytes(value);

				wData[(i * 4) + 0] = buffer[0];
				wData[(i * 4) + 1] = buffer[1];
				wData[(i * 4) + 2] = buffer[2];
				wData[(i * 4) + 3] = buffer[3];
			}// end for

			// After the header come the action group, creation and last-modified date-times, each
			// as eight bytes with no prefix. An unset DateTime goes out as date 10101 and time 0.
			WriteBlob(wData);

			//9
			WriteDatumZeit(action.ActionGroup.Day, action.ActionGroup.Month, action.ActionGroup.Year,
				action.ActionGroup.Second, action.ActionGroup.Minute,action.ActionGroup.Hour);

			WriteDatumZeit(action.CreateDate.Day, action.CreateDate.Month, action.CreateDate.Year,
				action.CreateDate.Second, action.CreateDate.Minute,action.CreateDate.Hour);

			WriteDatumZeit(action.LastModifiedDate.Day, action.LastModifiedDate.Month, action.LastModifiedDate.Year,
				action.LastModifiedDate.Second, action.LastModifiedDate.Minute,action.LastModifiedDate.Hour);

			//12
			WriteString(action.Description);
			WriteString(action.UserInitials);

			//14) PublicData
			if (publicCount == 0) 
			{
				WriteBlob(publicData);
			}

			//15) PrivateData
			if (privateCount == 0) 
			{	
				WriteBlob(privateData);
			}

			//return
			long retval = 0;
			// The reply is the ID the peer holds for the action, and a negative value is reported
			// as NOAH_ERROR_RW_INTERFACE_NOT_CONNECTED. Otherwise the ID is written back through
			// the ref parameter, so the caller's action carries the ID the peer returned.
			ReadInt32(out retval);
						
			if (retval < 0)
			{
				return NOAHErrorType.NOAH_ERROR_RW_INTERFACE_NOT_CONNECTED;
			}

			//identifikatoren synchronisieren
			if (action.ID != (int)retval)
			{
				action.ID = (int)retval;
			}
		
			ProtMsg("ende PutAction (" + action.ID + ")");
			return m_NOAHOK;

		}// end of PutAction(ref Action action, byte[] publicData, byte[] privateData)


		//
		// GetSessionListFromGARSAVIK
		//
		public int GetSessionListFromGARSAVIK()
		{
			// Sends command 7 with no argument and returns the single count from the reply,
			// narrowed from long to int. GetClient calls this right after reading a client.
			const int sid = 7;
			WriteInt32(sid);

			long anzahl = 0;
			ReadInt32(out anzahl);

			return (int)anzahl;
		}

		//
		// PutSession
		//
		public NOAHErrorType PutSession(ref Session session)
		{
			// Sends command 13 with the action count, client ID, packed creation date and time,
			// and the current session ID, then stores the returned ID in session. A negative reply
			// is an error and leaves session.ID unchanged.
			ProtMsg("strt PutSession");

			//Write  //send
			const int send3 = 13;
			WriteInt32(send3);

			WriteInt32(session.ActionCount);
			WriteInt32(session.ClientID);
					
			WriteDatum(session.CreateDate.Day, session.CreateDate.Month, session.CreateDate.Year);
			WriteZeit(session.CreateDate.Second, session.CreateDate.Minute, session.CreateDate.Hour);
			WriteInt32(session.ID);

			//return
			long retval = 0;
			ReadInt32(out retval);

			if (retval < 0) return NOAHErrorType.NOAH_ERROR_SESSION_TABLE_CANT_OPEN_WRITEABLE;
			session.ID = (int)retval;
			ProtMsg("ende PutSession");
			return m_NOAHOK;
		}//end NOAHErrorType PutSession(ref Session session)

		//
		// GetSessions
		//
		public NOAHErrorType GetSessions(int clientID, ref Session[] sessions)
		{
			// Sends command 9 and the client ID. The reply is a count, followed for each session
			// by ID, action count, packed date, packed time and client ID. A negative count is an
			// error. A null array is allocated with the count, and a supplied array is filled in
			// place.
			ProtMsg("strt GetSessions (" + clientID + ")");
			
			//send
			const int send4 = 9;
			WriteInt32(send4);

			int wert2	= clientID;
			WriteInt32(wert2);
			
			//return
			long anzahl = 0;
			
			ReadInt32(out anzahl); 
			
			if ( anzahl < 0 ) return NOAHErrorType.NOAH_ERROR_CLIENT_NOT_FOUND;

			if ( anzahl != 0 )
			{

				if ( sessions == null ) sessions = new Session[anzahl];
				for(long x=0; x<anzahl; x++)
				{
					if ( sessions[x] == null ) sessions[x] = new Session();
					long sessionID;
					ReadInt32(out sessionID);
					sessions[x].ID = (int)sessionID;

					long actionCount = 0;
					ReadInt32(out actionCount);
					sessions[x].ActionCount = (int)actionCount;
					
					int derTag, derMonat, dasJahr;
					ReadDatum(out derTag, out derMonat, out dasJahr);
					
					int dieSekunde, dieMinute, dieStunde;
					ReadZeit(out dieSekunde, out dieMinute, out dieStunde);

					try
					{
						DateTime myDateTime = new DateTime(dasJahr, derMonat, derTag, dieStunde, dieMinute, dieSekunde);
						sessions[x].CreateDate = myDateTime;
					}
					catch(ArgumentOutOfRangeException)
					{
						//passiert oft (Standardvorgabe?), deshalb keine Statusmeldung
					}

					long clientIdFromGARSAVIK = 0;
					ReadInt32(out clientIdFromGARSAVIK);
					sessions[x].ClientID = (int)clientIdFromGARSAVIK;
					
					// When the client ID in the reply differs from the requested one, the
					// requested ID is kept, so every returned session carries clientID.
					if (clientIdFromGARSAVIK != clientID)
					{
						sessions[x].ClientID = clientID;
					}

				}//end for (int x=0; x<anzahl; x++)
			
			}//end if(anzahl != 0)

			ProtMsg("ende GetSessions (" + clientID + ")");
			return m_NOAHOK;

		}//end NOAHErrorType GetSessions(int, Session[])

		//
		// DeleteSession
		//
		public NOAHErrorType DeleteSession(int sid)
		{
			// Command 19 with the session ID; only a negative status is an error.
			ProtMsg("strt DeleteSession");

			//send
			int send17 = 19;
			WriteInt32(send17);

			WriteInt32(sid);

			//return
			long retval = 0;
			ReadInt32(out retval);

			if (retval < 0) return NOAHErrorType.NOAH_ERROR_SESSION_TABLE_CANT_OPEN_WRITEABLE;
		    
			ProtMsg("ende DeleteSession");
			return m_NOAHOK;
		}//end NOAHErrorType DeleteSession(int sid)

	}//end class GARSAVIKDatenmanager
}
