/*
 * Owns a native ATL CComSafeArray of tagSigPnt through a raw pointer and offers its count,
 * removal, clearing and raw access to the point data. The constructor leaves the pointer null, so
 * until it is set Count is 0 and GetSignaturePoints returns null. Dispose frees the native array,
 * deletes the wrapper and nulls the pointer. Members call GC.KeepAlive(this) after native access
 * so the object stays reachable until the call ends.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ATL;
using CSignatureUtils;

namespace obsanor.SignatureUtils
{
	public class SignaturePoints : IDisposable
	{
		private unsafe CComSafeArray<tagSigPnt>* m_parrSigPnt;

		public SignaturePoints()
		{
		}

		private void DestroyInstance()
		{
			ReleaseNative();
		}

		private unsafe void ReleaseNative()
		{
			CComSafeArray<tagSigPnt>* parrSigPnt;
			// A null pointer is skipped and the field is nulled afterward, so a second call does
			// nothing.
			CComSafeArray<tagSigPnt>* ptr = m_parrSigPnt;
			if (ptr != null)
			{
				parrSigPnt = ptr;
				Module1.DestroySafeArray(parrSigPnt);
				Module1.@delete((void*)parrSigPnt, 12u);
			}
			m_parrSigPnt = null;
		}

		public unsafe void RemoveAt(int index)
		{
			CComSafeArray<tagSigPnt>* parrSigPnt = m_parrSigPnt;
			if (parrSigPnt != null)
			{
				CComSafeArray<tagSigPnt>* ptr = parrSigPnt;
				// The int at offset 4 is the element count that Count also reports; with 3 points,
				// only indexes 0 to 2 pass.
				if (index < *(int*)((nint)ptr + 4L) && index >= 0)
				{
					if (Module1.RemoveSafeArrayAt(parrSigPnt, index) == 0)
					{
						throw ExceptionHelper.CreateException(536870915, "index");
					}
					GC.KeepAlive(this);
					return;
				}
			}
			// A missing array and an index out of range both raise ArgumentOutOfRangeException for
			// "index".
			throw ExceptionHelper.CreateException(536870915, "index");
		}

		public unsafe void Clear()
		{
			CComSafeArray<tagSigPnt>* parrSigPnt = m_parrSigPnt;
			if (parrSigPnt != null)
			{
				// Calls DestroySafeArray on the array but leaves m_parrSigPnt set, unlike
				// ReleaseNative.
				Module1.DestroySafeArray(parrSigPnt);
			}
			GC.KeepAlive(this);
		}

		public unsafe int Count
		{
			get
			{
				CComSafeArray<tagSigPnt>* parrSigPnt = m_parrSigPnt;
				int result;
				if (parrSigPnt != null)
				{
					result = *(int*)((nint)parrSigPnt + 4L);
				}
				else
				{
					result = 0;
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		internal unsafe tagSigPnt* GetSignaturePoints()
		{
			CComSafeArray<tagSigPnt>* parrSigPnt = m_parrSigPnt;
			if (parrSigPnt != null && *(int*)((nint)parrSigPnt + 4L) != 0)
			{
				// The first int of the wrapper is read as the address of the point data; an absent
				// or empty array gives null.
				int num = *(int*)parrSigPnt;
				GC.KeepAlive(this);
				return (tagSigPnt*)num;
			}
			GC.KeepAlive(this);
			return null;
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
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
