/*
 * Managed wrapper around a native CSignatureUtils object held through a raw pointer. Each device
 * property (sample rate, pressure, sensor and display geometry, model, identifiers, timestamp) and
 * each settable software version field forwards to a Module1 function with that pointer.
 * SignaturePoints creates an empty point collection on first read and rejects null. Private
 * helpers copy bytes between managed arrays and native CBytearray buffers, whose first field is
 * the data address and whose field at offset 4 is the length; CreateBitmapFromBuffer decodes such
 * a buffer into a Bitmap. Dispose releases the native object and clears the pointer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CSignatureUtils;

namespace obsanor.SignatureUtils
{
	public partial class SignatureUtilsLib : IDisposable
	{
		/// <summary>
		/// Static, so one key serves every instance; SetKey replaces it.
		/// </summary>
		private static object s_sl;

		/// <summary>
		/// Native object that every property forwards to; null after ReleaseNative.
		/// </summary>
		private unsafe CSignatureUtils.CSignatureUtils* m_pSignatureUtilsLib;

		private SignaturePoints m_gcSignaturePoints;

		public static void SetKey(object key)
		{
			s_sl = key;
		}

		private void DestroyInstance()
		{
			ReleaseNative();
		}

		private unsafe void ReleaseNative()
		{
			CSignatureUtils.CSignatureUtils* pSignatureUtils;
			CSignatureUtils.CSignatureUtils* ptr = m_pSignatureUtilsLib;
			// A null pointer is skipped and the field is nulled afterward, so repeated Dispose
			// calls do nothing more.
			if (ptr != null)
			{
				pSignatureUtils = ptr;
				Module1.DestroySignatureUtils(pSignatureUtils);
				Module1.@delete((void*)pSignatureUtils, 144u);
			}
			m_pSignatureUtilsLib = null;
		}

		public unsafe double SampleRate
		{
			get
			{
				// Every accessor follows this pattern: make the native call, then KeepAlive so
				// this object stays reachable until the call returns.
				double result = Module1.GetSampleRate(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double MaxPressure
		{
			get
			{
				double result = Module1.GetMaxPressure(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double SensorWidth
		{
			get
			{
				double result = Module1.GetSensorWidth(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double SensorHeight
		{
			get
			{
				double result = Module1.GetSensorHeight(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double SensorXResolution
		{
			get
			{
				double result = Module1.GetSensorXResolution(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double SensorYResolution
		{
			get
			{
				double result = Module1.GetSensorYResolution(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double DisplayWidth
		{
			get
			{
				double result = Module1.GetDisplayWidth(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double DisplayHeight
		{
			get
			{
				double result = Module1.GetDisplayHeight(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double DisplayResolution
		{
			get
			{
				double result = Module1.GetDisplayResolution(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe ModelType ModelType
		{
			get
			{
				// The native call returns a ushort; values missing from ModelType survive the cast
				// as plain numbers.
				ushort result = Module1.GetModelType(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return (ModelType)result;
			}
		}

		public unsafe string PadId
		{
			get
			{
				// Copies the null-terminated native text into a new managed string.
				string result = new string(Module1.GetPadId(m_pSignatureUtilsLib));
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe string SoftwareName
		{
			get
			{
				string result = new string(Module1.GetSoftwareName(m_pSignatureUtilsLib));
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe short SoftwareMajor
		{
			get
			{
				short result = Module1.GetSoftwareMajor(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// The value is passed straight to the native object; no range check is made here.
				Module1.SetSoftwareMajor(m_pSignatureUtilsLib, value);
				GC.KeepAlive(this);
			}
		}

		public unsafe short SoftwareMinor
		{
			get
			{
				short result = Module1.GetSoftwareMinor(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.SetSoftwareMinor(m_pSignatureUtilsLib, value);
				GC.KeepAlive(this);
			}
		}

		public unsafe short SoftwareRevision
		{
			get
			{
				short result = Module1.GetSoftwareRevision(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.SetSoftwareRevision(m_pSignatureUtilsLib, value);
				GC.KeepAlive(this);
			}
		}

		public unsafe short SoftwareBuild
		{
			get
			{
				short result = Module1.GetSoftwareBuild(m_pSignatureUtilsLib);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.SetSoftwareBuild(m_pSignatureUtilsLib, value);
				GC.KeepAlive(this);
			}
		}

		public unsafe string Timestamp
		{
			get
			{
				string result = new string(Module1.GetTimestamp(m_pSignatureUtilsLib));
				GC.KeepAlive(this);
				return result;
			}
		}

		public SignaturePoints SignaturePoints
		{
			get
			{
				// The first read creates a new empty collection whose Count is 0; later reads
				// return that same object.
				if (m_gcSignaturePoints == null)
				{
					m_gcSignaturePoints = new SignaturePoints();
				}
				return m_gcSignaturePoints;
			}
			set
			{
				if (value == null)
				{
					// Null raises ArgumentNullException for "sigPoints".
					throw ExceptionHelper.CreateException(-2147467261, "sigPoints");
				}
				m_gcSignaturePoints = value;
			}
		}

		public byte[] CreateIsoData(byte[] customData, int dataBlocksCount)
		{
			// Passing custom data always selects the ExtendedData option.
			return CreateIsoData(IsoDataFlag.ExtendedData, customData, dataBlocksCount);
		}

		public byte[] CreateIsoData(IsoDataFlag options)
		{
			// With no custom data, passes null and zero blocks.
			return CreateIsoData(options, null, 0);
		}

		private unsafe Bitmap CreateBitmapFromBuffer(CBytearray* pbtarrBuffer)
		{
			// The MemoryStream is not disposed here, because Bitmap needs its source stream open
			// while the image is used; an empty buffer yields null, which MemoryStream rejects.
			return new Bitmap(new MemoryStream(CreateArrayFromBuffer(pbtarrBuffer)));
		}

		private unsafe byte[] CreateArrayFromBuffer(CBytearray* pbtarrBuffer)
		{
			if (pbtarrBuffer == null)
			{
				throw ExceptionHelper.CreateException(-2147467261, "pbtarrBuffer");
			}
			// num is the data address; the int at offset 4 is the byte length.
			uint num = *(uint*)pbtarrBuffer;
			byte[] array;
			// A null address with zero length is an empty buffer and gives null, while a null
			// address with a nonzero length throws. Example: {0, 0} gives null, and {0, 16} raises
			// ArgumentException.
			if (num == 0)
			{
				if (*(int*)((nint)pbtarrBuffer + 4L) == 0)
				{
					GC.KeepAlive(this);
					return null;
				}
				throw ExceptionHelper.CreateException(-2147024809, "pbtarrBuffer");
			}
			// Copies exactly the length field's bytes; a length of 16 gives a 16-byte array.
			array = new byte[*(int*)((nint)pbtarrBuffer + 4L)];
			Marshal.Copy((nint)num, array, 0, *(int*)((nint)pbtarrBuffer + 4L));
			GC.KeepAlive(this);
			return array;
		}

		private unsafe void CreateBufferFromArray(byte[] btIn, CBytearray* pbtarrOut)
		{
			if (btIn == null)
			{
				throw ExceptionHelper.CreateException(-2147467261, "btIn");
			}
			if (pbtarrOut == null)
			{
				throw ExceptionHelper.CreateException(-2147467261, "pbtarrOut");
			}
			// Asks the native side to size pbtarrOut for btIn.Length bytes; false becomes
			// OutOfMemoryException.
			if (!Module1.CreateBytearray(pbtarrOut, (uint)btIn.Length))
			{
				throw ExceptionHelper.CreateException(-2147024882);
			}
			// The copy count comes from the buffer's own length field as set by CreateBytearray.
			nint ptr = *(int*)pbtarrOut;
			Marshal.Copy(btIn, 0, ptr, *(int*)((nint)pbtarrOut + 4L));
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (!disposing)
			{
				ReleaseNative();
			}
			else
			{
				ReleaseNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Suppresses finalization only after the native object has been released.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
