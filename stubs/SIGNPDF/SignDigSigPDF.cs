// Stand-in for the digital-signature COM library SIGNPDF3Lib (SignDigSigPDF), which COM cannot create here. Hands the
// work on to the served package PDFsharp: creates empty signature fields, lists them as XML, and signs a field by
// stamping the signature image into its rectangle and giving it a signature dictionary (with a detached PKCS#7 over
// the file when a PKCS#12 certificate is given). PDFsharp rewrites the whole file on each save, so an earlier
// PKCS#7 signature of the same file no longer covers its bytes once a later field is signed.
// Rectangles are PDF points from the page's top left corner.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace SIGNPDF3Lib
{
    public class SignDigSigPDF
    {
        const string ByteRangePlaceholder = "[0000000000 0000000000 0000000000 0000000000]";
        const int ContentsLength = 16384;

        static PdfDocument Open(object pdf)
        {
            return PdfReader.Open(new MemoryStream((byte[])pdf), PdfDocumentOpenMode.Modify);
        }

        static byte[] Save(PdfDocument doc)
        {
            using (var ms = new MemoryStream())
            {
                doc.Save(ms, false);
                return ms.ToArray();
            }
        }

        static PdfArray Fields(PdfDocument doc, bool create)
        {
            var form = doc.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            if (form == null)
            {
                if (!create)
                    return new PdfArray(doc);
                form = new PdfDictionary(doc);
                doc.Internals.AddObject(form);
                doc.Internals.Catalog.Elements["/AcroForm"] = form.Reference;
            }
            var fields = form.Elements.GetArray("/Fields");
            if (fields == null)
            {
                fields = new PdfArray(doc);
                form.Elements["/Fields"] = fields;
            }
            return fields;
        }

        static PdfDictionary[] SignatureFields(PdfDocument doc)
        {
            return Fields(doc, false).Elements.Select(e => (e as PdfReference)?.Value as PdfDictionary ?? e as PdfDictionary)
                .Where(f => f != null && f.Elements.GetName("/FT") == "/Sig").ToArray();
        }

        static int PageOf(PdfDocument doc, PdfDictionary field)
        {
            for (int i = 0; i < doc.PageCount; i++)
            {
                var annots = doc.Pages[i].Elements.GetArray("/Annots");
                if (annots != null && annots.Elements.OfType<PdfReference>().Any(r => r.Value == field))
                    return i + 1;
            }
            return 1;
        }

        // left, top, right, bottom from the page's top left corner
        static double[] TopLeftRect(PdfDocument doc, PdfDictionary field, int page)
        {
            var r = field.Elements.GetArray("/Rect");
            double height = doc.Pages[page - 1].Height.Point;
            double x1 = r.Elements.GetReal(0), y1 = r.Elements.GetReal(1), x2 = r.Elements.GetReal(2), y2 = r.Elements.GetReal(3);
            return new[] { Math.Min(x1, x2), height - Math.Max(y1, y2), Math.Max(x1, x2), height - Math.Min(y1, y2) };
        }

        // mode 0 counts the signed fields, mode 1 all signature fields; fieldIndex -1 looks at all fields, else at that one
        public void GetReferenceCountMemory(object pdf, int fieldIndex, ref int count, int mode)
        {
            using (var doc = Open(pdf))
            {
                var fields = SignatureFields(doc);
                if (fieldIndex >= 0)
                    fields = fields.Skip(fieldIndex).Take(1).ToArray();
                count = fields.Count(f => mode == 1 || f.Elements.ContainsKey("/V"));
            }
        }

        public void CreateDSFieldMemory(ref object pdf, string name, int page, double left, double top, double width, double height, int options)
        {
            using (var doc = Open(pdf))
            {
                if (page < 1 || page > doc.PageCount)
                    throw new ArgumentOutOfRangeException("page", "The PDF has no page " + page);
                var pdfPage = doc.Pages[page - 1];
                double pageHeight = pdfPage.Height.Point;
                if (width <= 0 || height <= 0 || left < 0 || top < 0 || left + width > pdfPage.Width.Point || top + height > pageHeight)
                    throw new ArgumentException("The field lies outside the page");
                if (SignatureFields(doc).Any(f => f.Elements.GetString("/T") == name))
                    throw new ArgumentException("A field named '" + name + "' exists already");

                var field = new PdfDictionary(doc);
                doc.Internals.AddObject(field);
                field.Elements["/FT"] = new PdfName("/Sig");
                field.Elements["/Type"] = new PdfName("/Annot");
                field.Elements["/Subtype"] = new PdfName("/Widget");
                field.Elements["/T"] = new PdfString(name);
                field.Elements["/F"] = new PdfInteger(4);
                field.Elements["/P"] = pdfPage.Reference;
                field.Elements["/Rect"] = new PdfArray(doc, new PdfReal(left), new PdfReal(pageHeight - top - height),
                    new PdfReal(left + width), new PdfReal(pageHeight - top));
                var annots = pdfPage.Elements.GetArray("/Annots");
                if (annots == null)
                    pdfPage.Elements["/Annots"] = annots = new PdfArray(doc);
                annots.Elements.Add(field.Reference);
                Fields(doc, true).Elements.Add(field.Reference);
                pdf = Save(doc);
            }
        }

        // <digsignatures><digsignature Name=".."><Page/><Rect><Left/><Right/><Top/><Bottom/></Rect><Status/></digsignature>...
        // Status 3 is an empty field, 0 a signed one
        public void GetDSFieldInfoMemory(object pdf, ref string xml, int options)
        {
            using (var doc = Open(pdf))
            {
                var sb = new StringBuilder("<digsignatures>");
                foreach (var field in SignatureFields(doc))
                {
                    int page = PageOf(doc, field);
                    var r = TopLeftRect(doc, field, page).Select(v => (int)Math.Round(v)).ToArray();
                    sb.AppendFormat("<digsignature Name=\"{0}\"><Page>{1}</Page><Rect><Left>{2}</Left><Right>{3}</Right><Top>{4}</Top><Bottom>{5}</Bottom></Rect><Status>{6}</Status></digsignature>",
                        System.Security.SecurityElement.Escape(field.Elements.GetString("/T")), page, r[0], r[2], r[1], r[3], field.Elements.ContainsKey("/V") ? 0 : 3);
                }
                xml = sb.Append("</digsignatures>").ToString();
            }
        }

        public void SignPdfDocumentMemory(string device, ref object pdf, byte[] signData, string fieldName, byte[] pkcs12, string password,
            object reserved1, string reserved2, string xmlInfo, byte[] signatureImage, int options, ref int writeToFile)
        {
            byte[] signed;
            using (var doc = Open(pdf))
            {
                var field = SignatureFields(doc).FirstOrDefault(f => f.Elements.GetString("/T") == fieldName);
                if (field == null)
                    throw new ArgumentException("The PDF has no signature field '" + fieldName + "'");
                if (field.Elements.ContainsKey("/V"))
                    throw new InvalidOperationException("The field '" + fieldName + "' is signed already");
                var info = new XmlDocument();
                info.LoadXml(xmlInfo);

                int page = PageOf(doc, field);
                var r = TopLeftRect(doc, field, page);
                if (signatureImage != null)
                    using (var gfx = XGraphics.FromPdfPage(doc.Pages[page - 1], XGraphicsPdfPageOptions.Append))
                    using (var image = XImage.FromStream(new MemoryStream(signatureImage)))
                        gfx.DrawImage(image, r[0], r[1], r[2] - r[0], r[3] - r[1]);

                var sig = new PdfDictionary(doc);
                doc.Internals.AddObject(sig);
                sig.Elements["/Type"] = new PdfName("/Sig");
                sig.Elements["/Filter"] = new PdfName("/Adobe.PPKLite");
                sig.Elements["/SubFilter"] = new PdfName("/adbe.pkcs7.detached");
                foreach (string key in new[] { "Name", "Reason", "Location", "ContactInfo" })
                {
                    var node = info.DocumentElement.SelectSingleNode(key);
                    if (node != null)
                        sig.Elements["/" + key] = new PdfString(node.InnerText.Trim(), PdfStringEncoding.Unicode);
                }
                sig.Elements["/M"] = new PdfDate(DateTime.Now);
                sig.Elements["/Prop_Build"] = new PdfDictionary(doc);
                ((PdfDictionary)sig.Elements["/Prop_Build"]).Elements["/Device"] = new PdfString(device ?? "");
                if (signData != null)
                    ((PdfDictionary)sig.Elements["/Prop_Build"]).Elements["/SignData"] = new PdfLiteral("<" + BitConverter.ToString(signData).Replace("-", "") + ">");
                if (pkcs12 != null)
                {
                    sig.Elements["/ByteRange"] = new PdfLiteral(ByteRangePlaceholder);
                    sig.Elements["/Contents"] = new PdfLiteral("<" + new string('0', ContentsLength) + ">");
                }
                field.Elements["/V"] = sig.Reference;
                var form = doc.Internals.Catalog.Elements.GetDictionary("/AcroForm");
                form.Elements["/SigFlags"] = new PdfInteger(3);
                signed = Save(doc);
            }
            if (pkcs12 != null)
                SignBytes(signed, new X509Certificate2(pkcs12, password, X509KeyStorageFlags.Exportable));
            pdf = signed;
            writeToFile = 0;
        }

        // fills the placeholders with the byte range and a detached PKCS#7 signature over it
        static void SignBytes(byte[] file, X509Certificate2 certificate)
        {
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(file);
            int range = text.LastIndexOf(ByteRangePlaceholder, StringComparison.Ordinal);
            int contents = text.IndexOf("<" + new string('0', ContentsLength) + ">", StringComparison.Ordinal);
            int gapEnd = contents + ContentsLength + 2;
            string byteRange = string.Format("[0 {0} {1} {2}]", contents, gapEnd, file.Length - gapEnd).PadRight(ByteRangePlaceholder.Length);
            Encoding.ASCII.GetBytes(byteRange).CopyTo(file, range);

            var data = new byte[contents + file.Length - gapEnd];
            Array.Copy(file, 0, data, 0, contents);
            Array.Copy(file, gapEnd, data, contents, file.Length - gapEnd);
            var cms = new SignedCms(new ContentInfo(data), true);
            cms.ComputeSignature(new CmsSigner(certificate), true);
            string hex = BitConverter.ToString(cms.Encode()).Replace("-", "");
            if (hex.Length > ContentsLength)
                throw new InvalidOperationException("The signature is larger than its placeholder");
            Encoding.ASCII.GetBytes(hex).CopyTo(file, contents + 1);
        }
    }
}
