/*
 * Drives a signature pad through STPadLib. The library handle is created on first use, bound to
 * device 0 and cached until Dispose. Capture shows a modal CaptureWindow and then collects the pad
 * id, a PNG signature image and the sign data. If PrepareForRSA has finished before Capture, the
 * sign data comes from the RSA path instead of the plain path.
 */
using System;
using System.Linq;
using System.IO;
using obsanor.STPadLibNet;
using MessageBox = System.Windows.Forms.MessageBox;
using Application = System.Windows.Forms.Application;
using System.Security.Cryptography.X509Certificates;

namespace SignoAPI
{
	class PadStPadLibNet : PadBase
	{
		STPadLib _stPadLib;
		/// <summary>
		/// This flag becomes true only after every RSA setup call in PrepareForRSA succeeds. If one
		/// of them throws, it stays false and Capture falls back to plain sign data.
		/// </summary>
		bool useRSA = false;
		string encryptioneCertId = String.Empty;

		public PadStPadLibNet()
		{
		}

		public override void Capture()
		{
			// A null handle means no pad was found, and this is reported like a cancelled dialog.
			if (StPadLib() == null)
			{
				DialogCancel = true;
				return;
			}
			CaptureWindow captureWindow = new CaptureWindow(StPadLib());

			if (!String.IsNullOrEmpty(WindowTitle))
			{
				captureWindow.Text = WindowTitle;
			}

			if (PRI.PdfFileData != null)
			{
				captureWindow.PRI = PRI;
			}

			if (captureWindow.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
			{
				DialogCancel = true;
				return;
			}

			string Id;
			int SomethingIdk;
			// Only the device id is used from this call.
			StPadLib().DeviceGetInfo(out Id, out SomethingIdk, 0);
			PadId = Id;

			System.Drawing.Image sigImage =
					StPadLib().SignatureSaveAsStreamEx(ImageDpi, ImageWidth, ImageHeight, ImagePenWidth, ImageColor, ImageOptions);

			using (MemoryStream memoryStream = new MemoryStream())
			{
				// The image is always re-encoded as PNG, whatever file type was requested.
				sigImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
				SignatureImage = memoryStream.ToArray();
			}

			if (useRSA)
				SignData = StPadLib().RSAGetSignData(SignDataGetFlag.None);
			else
				SignData = StPadLib().SignatureGetSignData();
		}

		public override void PrepareForRSA(byte[] pdfFileData, string rsaBioCertPath)
		{
			useRSA = false;
			if (!String.IsNullOrEmpty(rsaBioCertPath))
			{
				StPadLib().RSASetEncryptionCert(rsaBioCertPath);
			}
			encryptioneCertId = StPadLib().RSAGetEncryptionCertId();

			StPadLib().RSASetHash(pdfFileData, HashAlgo.SHA256, HashFlag.HashData);

			useRSA = true;
		}

		STPadLib StPadLib()
		{
			if (_stPadLib == null)
			{
				_stPadLib = new STPadLib();
				// If no device is found on the default ports, every COM port is searched before
				// giving up and releasing the library.
				if( _stPadLib.DeviceGetCount() == 0 )
				{
					_stPadLib.DeviceSetComPort("all");
					if( _stPadLib.DeviceGetCount() == 0 )
					{
						_stPadLib.Dispose();
						_stPadLib = null;
						return null;
					}
				}
				// The field is already set at this point, so this call returns the cached handle
				// instead of recursing again.
				StPadLib().DeviceOpen(0, false);

			}
			return _stPadLib;
		}

		public override bool SupportsRSA()
		{
			bool supportsRSA = false;
			try
			{
				if (StPadLib().DeviceGetCapabilities(0).SupportsRSA == true)
				{
					supportsRSA = true;
				}
				return supportsRSA;
			}
			catch (STPadException e)
			{
				// Device errors are shown to the user and treated as no RSA support.
				MessageBox.Show(e.Message);
				return false;
			}
		}
		public override string SignBiometricDataInPad()
		{
			// The pad signs the combined hash with RSA-PSS, and the result is returned as Base64.
			return System.Convert.ToBase64String(StPadLib().RSASign(RSAScheme.PSS, HashValue.Combination, SignFlag.None));
		}
		public override byte[] GetSigningCertFromPad()
		{
			string pfxLoc = String.Empty;
			try
			{
				// The certificate file is loaded from the application's startup folder, with its
				// password taken from app settings.
				pfxLoc = Path.Combine(Application.StartupPath, "IPROCP12.FIX");
			}
			catch (Exception e)
			{
				MessageBox.Show("Error message: " + e.Message + "\n Pfad zur Datei " + pfxLoc, "PadStPadLibNet.cs line 125");
			}


			X509Certificate2 cert = new X509Certificate2(pfxLoc, SignoHelper.GetAppSetting("CertificatePassword"), X509KeyStorageFlags.Exportable);
			// Only the public certificate is exported. The private key is not included.
			return cert.Export(X509ContentType.Cert);
		}
		public override byte[] SignDocumentHashInPad(byte[] pdfFileData)
		{
			// The document hash is replaced here, so any hash set earlier by PrepareForRSA is
			// overwritten before the PKCS#1 v1.5 PKCS#7 signature is made.
			StPadLib().RSASetHash(pdfFileData, HashAlgo.SHA256, HashFlag.HashData);
			return StPadLib().RSASign(RSAScheme.PKCS1_V1_5, HashValue.Hash1, SignFlag.PKCS7);
		}

		public override void Dispose()
		{
			// Setting the field to null makes a second Dispose, including the one the finalizer
			// runs, do nothing.
			if (_stPadLib != null)
			{
				_stPadLib.Dispose();
				_stPadLib = null;
			}

			GC.SuppressFinalize(this);
		}
	}
}
