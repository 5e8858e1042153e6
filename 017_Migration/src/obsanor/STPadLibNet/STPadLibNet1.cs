/*
 * Wraps a native signature pad object so managed code can open devices, draw on the pad display,
 * load and annotate PDFs, capture signatures and set up RSA certificates. Most members follow one
 * sequence: read m_pSTPad, take its lock with Module1.Lock, call the matching Module1 function,
 * release the lock, and turn a negative result into an exception through CreateException. When
 * SetSTPadCtrlObject has stored a CSTPadCtrl pointer, device open and close, display erase, and
 * signature confirm and cancel go to the Ctrl variants instead. The lock is still taken on
 * m_pSTPad in that case. Native events enter through the static Callback, which recovers the
 * instance from a GCHandle and raises one of five events. Bitmaps are turned into temporary
 * HBITMAPs for the native call and deleted afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace obsanor.STPadLibNet
{
	public partial class STPadLib : IDisposable
	{
		/// <summary>
		/// Native pad object that almost every member below reads, locks with Module1.Lock/Unlock
		/// and passes to its Module1 call. It must therefore stay valid for as long as these
		/// members can be called.
		/// </summary>
		private unsafe CSTPad* m_pSTPad;
		/// <summary>
		/// Null until SetSTPadCtrlObject stores a pointer. While it is non-null, DeviceOpen,
		/// DeviceClose, DisplayErase, SignatureConfirm and SignatureCancel call the Ctrl variants
		/// with it. They still lock m_pSTPad, so both paths are serialized with every other locked
		/// call.
		/// </summary>
		private unsafe CSTPadCtrl* m_pSTPadCtrl;
		private GCHandle m_gchCallback;
		private GCHandle m_gchThis;
		private bool m_bDisposed;

		public event DeviceDisconnectedEventHandler DeviceDisconnected;
		/// <summary>
		/// The delegate is copied into a local before the null check. If a handler is removed on
		/// another thread between the check and the call, this still invokes a non-null snapshot
		/// and does not throw. The other four raise methods below use the same pattern.
		/// </summary>
		protected void raise_DeviceDisconnected(object sender, DeviceDisconnectedEventArgs e)
		{
			DeviceDisconnectedEventHandler deviceDisconnected = this.DeviceDisconnected;
			if (deviceDisconnected != null)
			{
				deviceDisconnected.Invoke(sender, e);
			}
		}

		public event SensorHotSpotPressedEventHandler SensorHotSpotPressed;
		protected void raise_SensorHotSpotPressed(object sender, SensorHotSpotPressedEventArgs e)
		{
			SensorHotSpotPressedEventHandler sensorHotSpotPressed = this.SensorHotSpotPressed;
			if (sensorHotSpotPressed != null)
			{
				sensorHotSpotPressed.Invoke(sender, e);
			}
		}

		public event SensorTimeoutOccuredEventHandler SensorTimeoutOccured;
		protected void raise_SensorTimeoutOccured(object sender, SensorTimeoutOccuredEventArgs e)
		{
			SensorTimeoutOccuredEventHandler sensorTimeoutOccured = this.SensorTimeoutOccured;
			if (sensorTimeoutOccured != null)
			{
				sensorTimeoutOccured.Invoke(sender, e);
			}
		}

		public event DisplayScrollPosChangedEventHandler DisplayScrollPosChanged;
		protected void raise_DisplayScrollPosChanged(object sender, DisplayScrollPosChangedEventArgs e)
		{
			DisplayScrollPosChangedEventHandler displayScrollPosChanged = this.DisplayScrollPosChanged;
			if (displayScrollPosChanged != null)
			{
				displayScrollPosChanged.Invoke(sender, e);
			}
		}

		public event SignatureDataReceivedEventHandler SignatureDataReceived;
		protected void raise_SignatureDataReceived(object sender, SignatureDataReceivedEventArgs e)
		{
			SignatureDataReceivedEventHandler signatureDataReceived = this.SignatureDataReceived;
			if (signatureDataReceived != null)
			{
				signatureDataReceived.Invoke(sender, e);
			}
		}

		internal bool IsDisposed
		{
			// U1 marshals the bool as a single byte.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.m_bDisposed;
			}
		}

		/// <summary>
		/// Convenience overload that uses LogFlag.STPadLibNet as the flag for the two-argument
		/// version.
		/// </summary>
		public void ControlSetLogDirectory(string path)
		{
			this.ControlSetLogDirectory(path, LogFlag.STPadLibNet);
		}

		/// <summary>
		/// Unlock runs before the result is checked, so a negative code that becomes an exception
		/// does not leave the pad locked. A result of zero or more is returned as the port number.
		/// The members below repeat this same lock, call, unlock, check sequence.
		/// </summary>
		public int DeviceGetComPort(int index)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DeviceGetComPort(pSTPad, index);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		public int DeviceGetConnectionType(int index)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DeviceGetConnectionType(pSTPad, index);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		/// <summary>
		/// A negative native result is an error code; zero or more is the device count.
		/// </summary>
		public int DeviceGetCount()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DeviceGetCount(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		/// <summary>
		/// The capabilities come back packed in the non-negative return code, and that integer is
		/// handed straight to PadCapabilities.
		/// </summary>
		public PadCapabilities DeviceGetCapabilities(int index)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DeviceGetCapabilities(pSTPad, index);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return new PadCapabilities(num);
			}
		}

		/// <summary>
		/// The bool becomes 1 or 0 for the native uint parameter, and the trailing argument is
		/// always 0. The Ctrl path is chosen whenever m_pSTPadCtrl is set.
		/// </summary>
		public void DeviceOpen(int index, [MarshalAs(UnmanagedType.U1)] bool eraseDisplay)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num;
				bool flag = this.m_pSTPadCtrl != null;
				if (flag)
				{
					CSTPadCtrl* pSTPadCtrl = this.m_pSTPadCtrl;
					int num2 = eraseDisplay ? 1 : 0;
					num = Module1.CtrlDeviceOpen(pSTPadCtrl, index, (uint)num2, 0);
				}
				else
				{
					CSTPad* ptr = pSTPad;
					int num2 = eraseDisplay ? 1 : 0;
					num = Module1.DeviceOpen(ptr, index, (uint)num2, 0);
				}

				Module1.Unlock(pSTPad);
				bool flag2 = num < 0;
				if (flag2)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// Convenience overload that always erases the display on open.
		/// </summary>
		public void DeviceOpen(int index)
		{
			this.DeviceOpen(index, true);
		}

		/// <summary>
		/// Uses the same Ctrl-or-pad routing as DeviceOpen, so a pad opened through the Ctrl object
		/// is also closed through it.
		/// </summary>
		public void DeviceClose(int index)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num;
				bool flag = this.m_pSTPadCtrl != null;
				if (flag)
				{
					num = Module1.CtrlDeviceClose(this.m_pSTPadCtrl, index);
				}
				else
				{
					num = Module1.DeviceClose(pSTPad, index);
				}

				Module1.Unlock(pSTPad);
				bool flag2 = num < 0;
				if (flag2)
				{
					throw CreateException(num);
				}
			}
		}

		public void DeviceSetLed(LedColorFlag ledColor)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DeviceSetLed(pSTPad, (int)ledColor);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void DeviceStartService(int type)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DeviceStartService(pSTPad, type);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// The non-negative native result is cast directly to NFCMode, so the enum values must
		/// match the native codes.
		/// </summary>
		public NFCMode DeviceGetNFCMode(int index)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DeviceGetNFCMode(pSTPad, index);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return (NFCMode)num;
			}
		}

		public void DeviceSetNFCMode(NFCMode mode, int index)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DeviceSetNFCMode(pSTPad, (int)mode, index);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}
		/// <summary>
		/// Unlike the methods, these accessors do not check for a negative result.
		/// GC.KeepAlive(this) keeps the instance reachable until the native call has returned, so
		/// it cannot be finalized while m_pSTPad is still in use.
		/// </summary>
		public bool DeviceLedDefaultFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					bool result = Module1.GetDeviceLedDefaultFlag(pSTPad);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
					return result;
				}
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					Module1.SetDeviceLedDefaultFlag(pSTPad, value);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// Returns the native result cast to DisplayTarget, which is not necessarily the target
		/// that was passed in.
		/// </summary>
		public DisplayTarget DisplaySetTarget(DisplayTarget target)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplaySetTarget(pSTPad, (int)target);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return (DisplayTarget)num;
			}
		}

		/// <summary>
		/// Routed to CtrlDisplayErase when m_pSTPadCtrl is set, under the same lock either way.
		/// </summary>
		public void DisplayErase()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num;
				bool flag = this.m_pSTPadCtrl != null;
				if (flag)
				{
					num = Module1.CtrlDisplayErase(this.m_pSTPadCtrl);
				}
				else
				{
					num = Module1.DisplayErase(pSTPad);
				}

				Module1.Unlock(pSTPad);
				bool flag2 = num < 0;
				if (flag2)
				{
					throw CreateException(num);
				}
			}
		}

		public void DisplayEraseRect(int left, int top, int width, int height)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplayEraseRect(pSTPad, left, top, width, height);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void DisplaySetFontColor(Color fontColor)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				// Packs the colour as R | G<<8 | B<<16, the Windows COLORREF layout, and drops
				// alpha. For example, Color.FromArgb(0x12, 0x34, 0x56) becomes 0x00563412.
				int num = Module1.DisplaySetFontColor(pSTPad, (uint)(fontColor.R | (fontColor.G | fontColor.B << 8) << 8));
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public int DisplaySetTextInRect(int left, int top, int width, int height, TextAlignment alignment, string text)
		{
			return this.DisplaySetTextInRect(left, top, width, height, alignment, text, TextFlag.None);
		}

		public void DisplaySetImage(int xPos, int yPos, Bitmap bitmap)
		{
			unsafe
			{
				// White is passed to CreateHbitmapFromBitmap as the transparent colour. The
				// HBITMAP is built before the lock is taken and deleted after Unlock but before
				// the error check. It is therefore released even when the call fails with a
				// negative code.
				Color transparentColor = Color.White;
				HBITMAP__* pBitmap = this.CreateHbitmapFromBitmap(bitmap, transparentColor);
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplaySetImage(pSTPad, xPos, yPos, pBitmap);
				Module1.Unlock(pSTPad);
				Module1.DeleteObject((void*)pBitmap);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// scale and the PdfFlag options are forwarded unchanged; options is passed as its integer
		/// value.
		/// </summary>
		public void DisplaySetPDF(int xPos, int yPos, int page, double scale, PdfFlag options)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplaySetPDF(pSTPad, xPos, yPos, page, scale, (int)options);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// A non-negative result is returned to the caller as is.
		/// </summary>
		public int DisplaySetImageFromStore(DisplayTarget storeId)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplaySetImageFromStore(pSTPad, (int)storeId);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		public void DisplaySetOverlayRect(int left, int top, int width, int height)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplaySetOverlayRect(pSTPad, left, top, width, height);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void DisplaySetScrollPos(int xPos, int yPos)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplaySetScrollPos(pSTPad, xPos, yPos);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void DisplaySetStandbyImage(Bitmap bitmap)
		{
			unsafe
			{
				// A null bitmap leaves pStandbyImage null, and that null is passed to the native
				// call. DeleteObject runs only for an HBITMAP that was actually created. This
				// overload always passes a duration of 0.
				HBITMAP__* pStandbyImage = null;
				bool flag = bitmap != null;
				if (flag)
				{
					Color transparentColor = Color.White;
					pStandbyImage = this.CreateHbitmapFromBitmap(bitmap, transparentColor);
				}

				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplaySetStandbyImage(pSTPad, pStandbyImage, 0);
				Module1.Unlock(pSTPad);
				bool flag2 = pStandbyImage != null;
				if (flag2)
				{
					Module1.DeleteObject((void*)pStandbyImage);
				}

				bool flag3 = num < 0;
				if (flag3)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// Same as DisplaySetStandbyImage, except that the caller's duration is passed instead of
		/// 0.
		/// </summary>
		public void DisplaySetStandbyImageEx(Bitmap bitmap, int duration)
		{
			unsafe
			{
				HBITMAP__* pStandbyImage = null;
				bool flag = bitmap != null;
				if (flag)
				{
					Color transparentColor = Color.White;
					pStandbyImage = this.CreateHbitmapFromBitmap(bitmap, transparentColor);
				}

				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.DisplaySetStandbyImage(pSTPad, pStandbyImage, duration);
				Module1.Unlock(pSTPad);
				bool flag2 = pStandbyImage != null;
				if (flag2)
				{
					Module1.DeleteObject((void*)pStandbyImage);
				}

				bool flag3 = num < 0;
				if (flag3)
				{
					throw CreateException(num);
				}
			}
		}

		public void DisplayConfigPen(int width, Color penColor)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				// Uses the same COLORREF packing as DisplaySetFontColor; width goes through
				// unchanged.
				int num = Module1.DisplayConfigPen(pSTPad, width, (uint)(penColor.R | (penColor.G | penColor.B << 8) << 8));
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void DisplaySetBacklight(BacklightMode mode)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				// The public BacklightMode is cast to the native CSTPad.backlightMode, so the two
				// enums must share numeric values.
				int num = Module1.DisplaySetBacklight(pSTPad, (CSTPad.backlightMode)mode);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public int DisplayWidth
		{
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					int num = Module1.GetDisplayWidth(pSTPad);
					Module1.Unlock(pSTPad);
					bool flag = num < 0;
					if (flag)
					{
						throw CreateException(num);
					}
					return num;
				}
			}
		}

		public int DisplayHeight
		{
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					int num = Module1.GetDisplayHeight(pSTPad);
					Module1.Unlock(pSTPad);
					bool flag = num < 0;
					if (flag)
					{
						throw CreateException(num);
					}
					return num;
				}
			}
		}

		public double DisplayResolution
		{
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					double result = Module1.GetDisplayResolution(pSTPad);
					Module1.Unlock(pSTPad);
					// Double-valued results signal an error with a negative value. ToErrorCode
					// turns that value into the integer code that CreateException expects.
					bool flag = result < 0.0;
					if (flag)
					{
						throw CreateException(Module1.ToErrorCode(result));
					}
					GC.KeepAlive(this);
					return result;
				}
			}
		}

		public int DisplayTargetWidth
		{
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					int num = Module1.GetDisplayTargetWidth(pSTPad);
					Module1.Unlock(pSTPad);
					bool flag = num < 0;
					if (flag)
					{
						throw CreateException(num);
					}
					return num;
				}
			}
		}

		public int DisplayTargetHeight
		{
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					int num = Module1.GetDisplayTargetHeight(pSTPad);
					Module1.Unlock(pSTPad);
					bool flag = num < 0;
					if (flag)
					{
						throw CreateException(num);
					}
					return num;
				}
			}
		}

		/// <summary>
		/// Neither the getter nor the setter checks a result; the value goes straight to or from
		/// the native object.
		/// </summary>
		public int DisplayScrollSpeed
		{
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					int result = Module1.GetDisplayScrollSpeed(pSTPad);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
					return result;
				}
			}
			set
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					Module1.SetDisplayScrollSpeed(pSTPad, value);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// The native rotation value is returned and stored without checking or range validation
		/// here.
		/// </summary>
		public int DisplayRotation
		{
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					int result = Module1.GetDisplayRotation(pSTPad);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
					return result;
				}
			}
			set
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					Module1.SetDisplayRotation(pSTPad, value);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// Forwards a null SecureString as the password. The byte[] overload below does the same.
		/// </summary>
		public void PDFLoad(string document)
		{
			this.PDFLoad(document, (SecureString)null);
		}
		public void PDFLoad(byte[] document)
		{
			this.PDFLoad(document, (SecureString)null);
		}
		public void PDFLoad()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				// Unlike most calls, any nonzero result is treated as failure here, so a positive
				// return code throws as well. All three arguments are passed as 0.
				int num = Module1.PDFLoad(pSTPad, 0, 0, 0);
				Module1.Unlock(pSTPad);
				bool flag = num != 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public int PDFGetPageCount()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.PDFGetPageCount(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		/// <summary>
		/// Negative doubles signal errors, the same way as in DisplayResolution. The
		/// MeasurementUnit is cast to the native CPdfDocument.measurementUnit.
		/// </summary>
		public double PDFGetWidth(int page, MeasurementUnit unit)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				double result = Module1.PDFGetWidth(pSTPad, page, (CPdfDocument.measurementUnit)unit);
				Module1.Unlock(pSTPad);
				bool flag = result < 0.0;
				if (flag)
				{
					throw CreateException(Module1.ToErrorCode(result));
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		public double PDFGetHeight(int page, MeasurementUnit unit)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				double result = Module1.PDFGetHeight(pSTPad, page, (CPdfDocument.measurementUnit)unit);
				Module1.Unlock(pSTPad);
				bool flag = result < 0.0;
				if (flag)
				{
					throw CreateException(Module1.ToErrorCode(result));
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		public void PDFSelectRect(int page, double left, double top, double width, double height, MeasurementUnit unit)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.PDFSelectRect(pSTPad, page, left, top, width, height, (CPdfDocument.measurementUnit)unit);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// Black is the transparent colour here, unlike White for display images. The HBITMAP is
		/// deleted only when it is non-null, and a non-negative result is returned to the caller.
		/// </summary>
		public int PDFAddImage(int page, int left, int top, Bitmap bitmap)
		{
			unsafe
			{
				Color transparentColor = Color.Black;
				HBITMAP__* pBitmap = this.CreateHbitmapFromBitmap(bitmap, transparentColor);
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.PDFAddImage(pSTPad, page, left, top, pBitmap);
				Module1.Unlock(pSTPad);
				bool flag = pBitmap != null;
				if (flag)
				{
					Module1.DeleteObject((void*)pBitmap);
				}
				bool flag2 = num < 0;
				if (flag2)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		public void PDFRemoveImage(int page, int id)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.PDFRemoveImage(pSTPad, page, id);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SignatureSetSecureMode([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SignatureSetSecureMode(pSTPad, enable);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SignatureStart()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SignatureStart(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SignatureRetry()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SignatureRetry(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// A non-negative result from the native stop call is returned to the caller; a negative
		/// one throws.
		/// </summary>
		public int SignatureStop()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SignatureStop(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		/// <summary>
		/// Uses the Ctrl variant when m_pSTPadCtrl is set. A non-negative result is returned either
		/// way.
		/// </summary>
		public int SignatureConfirm()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num;
				bool flag = this.m_pSTPadCtrl != null;
				if (flag)
				{
					num = Module1.CtrlSignatureConfirm(this.m_pSTPadCtrl);
				}
				else
				{
					num = Module1.SignatureConfirm(pSTPad);
				}

				Module1.Unlock(pSTPad);
				bool flag2 = num < 0;
				if (flag2)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		/// <summary>
		/// The public EraseOption is cast to CSTPad.eraseOption on both paths.
		/// </summary>
		public void SignatureCancel(EraseOption erase)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num;
				bool flag = this.m_pSTPadCtrl != null;
				if (flag)
				{
					num = Module1.CtrlSignatureCancel(this.m_pSTPadCtrl, (CSTPad.eraseOption)erase);
				}
				else
				{
					num = Module1.SignatureCancel(pSTPad, (CSTPad.eraseOption)erase);
				}

				Module1.Unlock(pSTPad);
				bool flag2 = num < 0;
				if (flag2)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// Convenience overload that cancels with EraseOption.Complete.
		/// </summary>
		public void SignatureCancel()
		{
			this.SignatureCancel(EraseOption.Complete);
		}

		public int SignatureScaleToDisplay(int sensorValue)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SignatureScaleToDisplay(pSTPad, sensorValue);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		/// <summary>
		/// Returns the native flag directly; there is no error path.
		/// </summary>
		public bool SignatureState
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					bool result = Module1.GetSignatureState(pSTPad);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
					return result;
				}
			}
		}

		/// <summary>
		/// The non-negative native result is cast to SampleRate.
		/// </summary>
		public SampleRate SensorGetSampleRateMode()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorGetSampleRateMode(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return (SampleRate)num;
			}
		}

		public void SensorSetSampleRateMode(SampleRate mode)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorSetSampleRateMode(pSTPad, (int)mode);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SensorStartTimer(int waitBeforeAction, int waitAfterAction, TimerOption options)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorStartTimer(pSTPad, waitBeforeAction, waitAfterAction, (int)options);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SensorStopTimer()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorStopTimer(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SensorSetScrollArea(int left, int top, int width, int height)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorSetScrollArea(pSTPad, left, top, width, height);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SensorSetPenScrollingEnabled([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorSetPenScrollingEnabled(pSTPad, enable);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SensorSetSignRect(int left, int top, int width, int height)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				// The final native argument is always false from this overload.
				int num = Module1.SensorSetSignRect(pSTPad, left, top, width, height, false);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SensorClearSignRect()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorClearSignRect(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public int SensorAddHotSpot(int left, int top, int width, int height)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorAddHotSpot(pSTPad, left, top, width, height);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		/// <summary>
		/// The ScrollOption is cast to CSTPad.hotspotType. A non-negative result is returned to the
		/// caller.
		/// </summary>
		public int SensorAddScrollHotSpot(int left, int top, int width, int height, ScrollOption type)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorAddScrollHotSpot(pSTPad, left, top, width, height, (CSTPad.hotspotType)type);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
				return num;
			}
		}

		public void SensorClearHotSpots()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorClearHotSpots(pSTPad);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SensorSetHotspotMode(HotSpotMode mode, int hotSpotId)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.SensorSetHotspotMode(pSTPad, (CSTPad.hotspotMode)mode, hotSpotId);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void SensorClearKeypadEntries()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				int num = Module1.SensorClearKeypadEntries(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// Forwards a null SecureString to RSAGenerateSigningCertPw.
		/// </summary>
		public void RSAGenerateSigningCert(int keyLen, int validity)
		{
			this.RSAGenerateSigningCertPw(keyLen, validity, (SecureString)null);
		}

		/// <summary>
		/// The obsolete string-password overloads forward a null string as the third argument. The
		/// SecureString overloads below forward a null SecureString instead.
		/// </summary>
		[System.Obsolete("Please use RSASetSigningCert(String cert, SecureString password)", false)]
		public void RSASetSigningCert(string cert, string password)
		{
			this.RSASetSigningCertPw(cert, password, (string)null);
		}

		public void RSASetSigningCert(string cert, SecureString password)
		{
			this.RSASetSigningCertPw(cert, password, (SecureString)null);
		}

		[System.Obsolete("Please use RSASetSigningCert(X509Certificate2 cert, SecureString password)", false)]
		public void RSASetSigningCert(X509Certificate2 cert, string password)
		{
			this.RSASetSigningCertPw(cert, password, (string)null);
		}

		public void RSASetSigningCert(X509Certificate2 cert, SecureString password)
		{
			this.RSASetSigningCertPw(cert, password, (SecureString)null);
		}

		public void RSASetHash(HashAlgo algorithm)
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				// Passes 0 for the second and last arguments. As in PDFLoad(), any nonzero result
				// throws.
				int num = Module1.RSASetHash(pSTPad, 0, (CSTPad.hashAlgo)algorithm, 0);
				Module1.Unlock(pSTPad);
				bool flag = num != 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		public void RSASetEncryptionCert(string cert)
		{
			this.RSASetEncryptionCertPw(cert, (SecureString)null);
		}

		public void RSASetEncryptionCert(X509Certificate2 cert)
		{
			this.RSASetEncryptionCertPw(cert, (SecureString)null);
		}

		/// <summary>
		/// Passes 0 for both certificate arguments. Only a negative result is treated as an error.
		/// </summary>
		public void RSASetEncryptionCert()
		{
			unsafe
			{
				CSTPad* pSTPad = this.m_pSTPad;
				Module1.Lock(pSTPad);
				int num = Module1.RSASetEncryptionCert(pSTPad, 0, 0);
				Module1.Unlock(pSTPad);
				bool flag = num < 0;
				if (flag)
				{
					throw CreateException(num);
				}
			}
		}

		/// <summary>
		/// Forwards null buffer, string and password arguments to the full overload, along with
		/// extraData by reference.
		/// </summary>
		public byte[] RSADecryptSignData(ref SignDataDecryptFlag extraData)
		{
			return this.RSADecryptSignData((byte[])null, (string)null, (SecureString)null, ref extraData);
		}

		/// <summary>
		/// Same unchecked access pattern as the other simple properties.
		/// </summary>
		public int RSASignPasswordLength
		{
			get
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					int result = Module1.GetRSASignPasswordLength(pSTPad);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
					return result;
				}
			}
			set
			{
				unsafe
				{
					CSTPad* pSTPad = this.m_pSTPad;
					Module1.Lock(pSTPad);
					Module1.SetRSASignPasswordLength(pSTPad, value);
					Module1.Unlock(pSTPad);
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// Uses HashAlgo.SHA1 and a null byte array as the defaults.
		/// </summary>
		public ExtraData RSAExtractExtraData()
		{
			return RSAExtractExtraData(HashAlgo.SHA1, (byte[])null);
		}
		/// <summary>
		/// Hands out the raw m_pSTPad without taking the lock.
		/// </summary>
		internal unsafe void* GetPointer()
		{
			return (void*)this.m_pSTPad;
		}

		/// <summary>
		/// Stores the pointer without locking. Calls made from then on take the Ctrl routing
		/// described at m_pSTPadCtrl.
		/// </summary>
		internal unsafe void SetSTPadCtrlObject(CSTPadCtrl* pSTPadCtrl)
		{
			this.m_pSTPadCtrl = pSTPadCtrl;
		}

		/// <summary>
		/// Static so that native code can call it without an instance. The instance is recovered
		/// from the GCHandle whose IntPtr arrives in pCustomPar, and the event is dropped if the
		/// handle's Target is null. pData is read as an array of ints. Each case first checks that
		/// nDataSize covers every int it reads: 4 bytes for one, 8 for two, 16 for four. For
		/// example, event 3 with nDataSize 8 reads ptr[0] and ptr[1], but with nDataSize 4 nothing
		/// is raised. Event numbers outside 0 to 4 are ignored.
		/// </summary>
		private unsafe static void Callback(int nEvent, IntPtr pData, int nDataSize, nint pCustomPar)
		{
			GCHandle gCHandle = GCHandle.FromIntPtr(pCustomPar);
			bool flag = gCHandle.Target != null;
			if (flag)
			{
				STPadLib pad = (STPadLib)gCHandle.Target;
				int* ptr = (int*)((void*)pData);
				switch (nEvent)
				{
				case 0:
				{
					// The cast to uint also rejects a negative nDataSize, because it wraps to a
					// large value only if it is non-negative in signed terms. A negative size
					// therefore fails only when the cast value is below 4, so check this before
					// changing the cast.
					bool flag2 = (uint)nDataSize >= 4u;
					if (flag2)
					{
						// Events are invoked directly on the delegate, not through
						// raise_DeviceDisconnected, with the pad itself as sender.
						DeviceDisconnectedEventArgs args = new DeviceDisconnectedEventArgs(*ptr);
						pad.DeviceDisconnected?.Invoke(pad, args);
					}
					break;
				}
				case 1:
				{
					bool flag3 = (uint)nDataSize >= 4u;
					if (flag3)
					{
						SensorHotSpotPressedEventArgs args = new SensorHotSpotPressedEventArgs(*ptr);
						pad.SensorHotSpotPressed?.Invoke(pad, args);
					}
					break;
				}
				case 2:
				{
					bool flag4 = (uint)nDataSize >= 4u;
					if (flag4)
					{
						SensorTimeoutOccuredEventArgs args = new SensorTimeoutOccuredEventArgs(*ptr);
						pad.SensorTimeoutOccured?.Invoke(pad, args);
					}
					break;
				}
				case 3:
				{
					// Two ints, read as ptr[0] and ptr[1], require at least 8 bytes.
					bool flag5 = (uint)nDataSize >= 8u;
					if (flag5)
					{
						DisplayScrollPosChangedEventArgs args = new DisplayScrollPosChangedEventArgs(*ptr, ptr[1]);
						pad.DisplayScrollPosChanged?.Invoke(pad, args);
					}
					break;
				}
				case 4:
				{
					// Four ints require at least 16 bytes; ptr[0] to ptr[3] are passed in order.
					bool flag6 = (uint)nDataSize >= 16u;
					if (flag6)
					{
						SignatureDataReceivedEventArgs args = new SignatureDataReceivedEventArgs(*ptr, ptr[1], ptr[2], ptr[3]);
						pad.SignatureDataReceived?.Invoke(pad, args);
					}
					break;
				}
				}
			}
		}

		/// <summary>
		/// Copies the native buffer into a managed array and decodes it from a MemoryStream. The
		/// stream is not disposed here, because a Bitmap created from a stream keeps reading from
		/// it for the rest of its life.
		/// </summary>
		private unsafe Bitmap CreateBitmapFromBuffer(CBytearray* pbtarrBuffer)
		{
			return new Bitmap(new MemoryStream(this.CreateArrayFromBuffer(pbtarrBuffer)));
		}
		/// <summary>
		/// disposing true runs only ReleaseManaged, and false runs only ReleaseUnmanaged. A single
		/// call never runs both.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			bool flag = disposing;
			if (flag)
			{
				this.ReleaseManaged();
			}
			else
			{
				this.ReleaseUnmanaged();
			}
		}

		/// <summary>
		/// SuppressFinalize comes after Dispose(true) so that no later Dispose(false) from a
		/// finalizer repeats the release. KeepAlive keeps the instance from being collected before
		/// both calls have finished.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

	}
}
