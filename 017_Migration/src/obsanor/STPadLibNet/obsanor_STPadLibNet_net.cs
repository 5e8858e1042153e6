/*
 * Defines the data objects a pad library hands to its callers: event-argument classes that store
 * values given at construction, a Hash that copies a native buffer into managed memory, and
 * ExtraData, whose defaults are later overwritten through internal setters. PadCapabilities
 * decodes one integer bit mask into boolean properties. NativeString turns a plain or secure
 * managed string into unmanaged UTF-16 memory on demand and frees it when disposed. STPadException
 * carries a numeric error code next to the usual message and inner exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
namespace obsanor.STPadLibNet
{
	public class DeviceDisconnectedEventArgs : EventArgs
	{
		public int index;

		public DeviceDisconnectedEventArgs(int nIndex)
		{
			this.index = nIndex;
		}
	}

	public class SensorHotSpotPressedEventArgs : EventArgs
	{
		public int hotSpotId;

		public SensorHotSpotPressedEventArgs(int nHotSpotId)
		{
			this.hotSpotId = nHotSpotId;
		}
	}

	public class SensorTimeoutOccuredEventArgs : EventArgs
	{
		public int pointsCount;

		public SensorTimeoutOccuredEventArgs(int nPointsCount)
		{
			this.pointsCount = nPointsCount;
		}
	}

	public class DisplayScrollPosChangedEventArgs : EventArgs
	{
		public int xPos;

		public int yPos;

		public DisplayScrollPosChangedEventArgs(int nXPos, int nYPos)
		{
			this.xPos = nXPos;
			this.yPos = nYPos;
		}
	}

	/// <summary>
	/// Each value is kept exactly as passed in; nothing here scales, checks ranges or fixes units,
	/// so the meaning comes from whoever raises the event.
	/// </summary>
	public class SignatureDataReceivedEventArgs : EventArgs
	{
		public int xPos;

		public int yPos;

		public int pressure;

		public int timestamp;

		public SignatureDataReceivedEventArgs(int nXPos, int nYPos, int nPressure, int nTimestamp)
		{
			this.xPos = nXPos;
			this.yPos = nYPos;
			this.pressure = nPressure;
			this.timestamp = nTimestamp;
		}
	}

	public class Hash
	{
		private HashAlgo _algorithm;

		private byte[] _data;

		public HashAlgo Algorithm
		{
			get
			{
				return this._algorithm;
			}
		}

		public byte[] Data
		{
			get
			{
				return this._data;
			}
		}

		/// <summary>
		/// Copies length bytes from the unmanaged pointer into a new array, so Data stays usable
		/// after the native buffer is released. data must point to at least length readable bytes;
		/// zero gives an empty array, and a negative length throws when the array is allocated.
		/// </summary>
		internal Hash(HashAlgo algorithm, IntPtr data, int length)
		{
			this._algorithm = algorithm;
			byte[] array = new byte[length];
			this._data = array;
			Marshal.Copy(data, array, 0, length);
		}

		/// <summary>
		/// Leaves no public or parameterless way to create a Hash, so every instance comes from the
		/// internal constructor that fills Data.
		/// </summary>
		private Hash()
		{
		}
	}

	public class ExtraData
	{
		private DateTime _timeStamp;

		private uint _serialNumber;

		private KeySource _keySource;

		private uint _deviceOptions;

		private Version _firmware;

		private Hash _hash1;

		private Hash _hash2;

		public DateTime TimeStamp
		{
			get
			{
				return this._timeStamp;
			}
			internal set
			{
				this._timeStamp = value;
			}
		}

		public uint SerialNumber
		{
			get
			{
				return this._serialNumber;
			}
			internal set
			{
				this._serialNumber = value;
			}
		}

		public KeySource KeySource
		{
			get
			{
				return this._keySource;
			}
			internal set
			{
				this._keySource = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public uint DeviceOptions
		{
			get
			{
				return this._deviceOptions;
			}
			internal set
			{
				this._deviceOptions = value;
			}
		}

		public Version Firmware
		{
			get
			{
				return this._firmware;
			}
			internal set
			{
				this._firmware = value;
			}
		}

		public Hash Hash1
		{
			get
			{
				return this._hash1;
			}
			internal set
			{
				this._hash1 = value;
			}
		}

		public Hash Hash2
		{
			get
			{
				return this._hash2;
			}
			internal set
			{
				this._hash2 = value;
			}
		}

		/// <summary>
		/// Starts with placeholder values: KeySource.Unknown, null firmware and hashes, a zero
		/// serial number, and DeviceOptions set to uint.MaxValue rather than zero. Code in the same
		/// assembly fills the real values through the internal setters, so consumers must allow for
		/// nulls wherever nothing was set.
		/// </summary>
		internal ExtraData()
		{
			this._timeStamp = default(DateTime);
			this._serialNumber = 0u;
			this._keySource = KeySource.Unknown;
			this._deviceOptions = uint.MaxValue;
			this._firmware = null;
			this._hash1 = null;
			this._hash2 = null;
		}
	}

	/// <summary>
	/// Each property tests one bit of the mask by shifting right by the bit number and masking with
	/// 1. The bits do not follow property order: NFC is 16, keypad 17, keypad32 18, display 19. For
	/// example, a mask of 0x11 sets bits 0 and 4, so only HasColorDisplay and SupportsPenScrolling
	/// return true.
	/// </summary>
	public class PadCapabilities
	{
		private int _capabilities;

		public bool HasColorDisplay
		{
			// U1 marshals the returned bool as a single byte for native callers instead of the
			// default four-byte BOOL.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities & 1) != 0;
			}
		}

		public bool HasBacklight
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 1 & 1) != 0;
			}
		}

		public bool SupportsVerticalScrolling
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 2 & 1) != 0;
			}
		}

		public bool SupportsHorizontalScrolling
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 3 & 1) != 0;
			}
		}

		public bool SupportsPenScrolling
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 4 & 1) != 0;
			}
		}

		public bool SupportsServiceMenu
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 5 & 1) != 0;
			}
		}

		public bool SupportsKeypad
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 17 & 1) != 0;
			}
		}

		public bool SupportsKeypad32
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 18 & 1) != 0;
			}
		}

		public bool SupportsRSA
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 6 & 1) != 0;
			}
		}

		public bool SupportsContentSigning
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 7 & 1) != 0;
			}
		}

		public bool SupportsH2ContentSigning
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 8 & 1) != 0;
			}
		}

		public bool CanGenerateSignKey
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 9 & 1) != 0;
			}
		}

		public bool CanStoreSignKey
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 10 & 1) != 0;
			}
		}

		public bool CanStoreEncryptKey
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 11 & 1) != 0;
			}
		}

		public bool CanSignExternalHash
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 12 & 1) != 0;
			}
		}

		public bool SupportsRSAPassword
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 13 & 1) != 0;
			}
		}

		public bool SupportsSecureModePassword
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 14 & 1) != 0;
			}
		}

		public bool Supports4096BitKeys
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 15 & 1) != 0;
			}
		}

		public bool SupportsRSASignPassword
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Bit 20 is the highest bit read; together the properties cover bits 0 to 20, so
				// any bits above 20 in the mask are ignored.
				return (this._capabilities >> 20 & 1) != 0;
			}
		}

		public bool HasNFCReader
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 16 & 1) != 0;
			}
		}

		public bool HasDisplay
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this._capabilities >> 19 & 1) != 0;
			}
		}

		internal PadCapabilities(int capabilities)
		{
			this._capabilities = capabilities;
		}
	}
	internal partial class NativeString : IDisposable
	{
		private string _string;

		private unsafe char* m_pString;

		private SecureString _sString;

		private IntPtr _stringPtr;

		/// <summary>
		/// A secure string wins over a plain one, and with neither set the result is null. The
		/// buffer is allocated with the COM task allocator and kept in _stringPtr. It stays
		/// allocated until Release, so the NativeString must outlive every use of the pointer. The
		/// byte* type only reinterprets the UTF-16 char pointer.
		/// </summary>
		public static unsafe implicit operator byte* (NativeString val)
		{
			if (val._sString != null)
			{
				val._stringPtr = Marshal.SecureStringToCoTaskMemUnicode(val._sString);
				val.m_pString = (char*)(void*)val._stringPtr;
				return (byte*)val.m_pString;
			}
			if (val._string != null)
			{
				val._stringPtr = Marshal.StringToCoTaskMemUni(val._string);
				val.m_pString = (char*)(void*)val._stringPtr;
				return (byte*)val.m_pString;
			}
			return null;
		}

		/// <summary>
		/// Both branches call Release, so explicit disposal and a call with false free the buffer
		/// the same way.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.Release();
				return;
			}
			this.Release();
		}

		/// <summary>
		/// KeepAlive keeps this object reachable until disposal has finished, so it cannot be
		/// collected partway through the call.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only stores the reference; no unmanaged memory is allocated until the byte* conversion
		/// runs.
		/// </summary>
		internal unsafe NativeString(SecureString @string)
		{
			this._string = null;
			this.m_pString = null;
			this._sString = @string;
			this._stringPtr = IntPtr.Zero;
		}

		internal unsafe NativeString(string @string)
		{
			this._string = @string;
			this.m_pString = null;
			this._sString = null;
			this._stringPtr = IntPtr.Zero;
		}

		private void Release()
		{
			qq();
		}
	}

	public class STPadException : Exception
	{
		private int _errorCode;

		public int ErrorCode
		{
			get
			{
				return this._errorCode;
			}
		}

		/// <summary>
		/// _errorCode is first set to zero and then overwritten, so the stored value always equals
		/// the errorCode argument.
		/// </summary>
		internal STPadException(string message, int errorCode, Exception innerException)
			: base(message, innerException)
		{
			this._errorCode = 0;
			this._errorCode = errorCode;
		}

		internal STPadException(string message, int errorCode)
			: base(message)
		{
			this._errorCode = 0;
			this._errorCode = errorCode;
		}

		/// <summary>
		/// With no message given, the base Exception uses its default text, so ErrorCode is the
		/// only detail this instance carries.
		/// </summary>
		internal STPadException(int errorCode)
		{
			this._errorCode = 0;
			this._errorCode = errorCode;
		}
	}
}
