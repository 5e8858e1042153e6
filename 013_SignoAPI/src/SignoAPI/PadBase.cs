/*
 * Base type for signature pad devices. Callers set the capture options through the setters, call
 * Capture, then read PadId, SignatureImage, SignData or DialogCancel. Each device operation throws
 * NotSupportedException unless a subclass overrides it, and SupportsRSA reports false by default,
 * so callers should check it before using the RSA methods.
 */
using System;

namespace SignoAPI
{
	class PadBase : IDisposable
	{
		/// <summary>
		/// Capture settings are public to write but readable only by subclasses, which pass them to
		/// the device.
		/// </summary>
		public string WindowTitle
		{
			protected get;
			set;
		}
		public short PadType
		{
			protected get;
			set;
		}
		public short FileType
		{
			protected get;
			set;
		}
		public short ImageDpi
		{
			protected get;
			set;
		}
		public int ImageWidth
		{
			protected get;
			set;
		}
		public int ImageHeight
		{
			protected get;
			set;
		}
		public int ImagePenWidth
		{
			protected get;
			set;
		}
		public System.Drawing.Color ImageColor
		{
			protected get;
			set;
		}
		public obsanor.STPadLibNet.SignatureImageFlag ImageOptions
		{
			protected get;
			set;
		}
		/// <summary>
		/// Results are written by the subclass during Capture and are public to read.
		/// </summary>
		public string PadId
		{
			get;
			protected set;
		}
		public byte[] SignatureImage
		{
			get;
			protected set;
		}
		public byte[] SignData
		{
			get;
			protected set;
		}
		public bool useRSAInPad
		{
			get;
			set;
		}
		public CaptureWindow.PdfRenderInformation PRI
		{
			protected get;
			set;
		}
		public bool DialogCancel
		{
			get;
			protected set;
		}

		protected PadBase()
		{
		}

		public virtual void Capture()
		{
			throw new NotSupportedException();
		}
		public virtual void PrepareForRSA(byte[] pdfFileData, string rsaBioCertPath)
		{
			throw new NotSupportedException();
		}
		public virtual bool SupportsRSA()
		{
			return false;
		}
		public virtual string SignBiometricDataInPad()
		{
			throw new NotSupportedException();
		}
		public virtual byte[] GetSigningCertFromPad()
		{
			throw new NotSupportedException();
		}
		public virtual byte[] SignDocumentHashInPad(byte[] pdfFileData)
		{
			throw new NotSupportedException();
		}

		#region IDisposable implementation

		public virtual void Dispose()
		{
		}

		/// <summary>
		/// The finalizer runs the same Dispose as explicit disposal, so device handles opened by a
		/// subclass are released even if Dispose was never called.
		/// </summary>
		~PadBase()
		{
			Dispose();
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
