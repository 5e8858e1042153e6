/*
 * Builds a viewable copy of a receipt XPS document shipped as an embedded resource and shows it in
 * the dialog's viewer. The constructor writes the resource to "RkSvReceipt.xps" in the working
 * directory, and loading the window rebuilds it page by page into "~receipt.xps". Each page's
 * images and fonts are copied first and recorded in two lists that pair each source part URI with
 * its new URI; the page markup is then rewritten through those lists. The rebuilt document stays
 * open while the dialog shows it and is closed when the window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Text;
using System.Reflection;

namespace lorvoRa.wellatra
{
    /// <summary>
    /// Interaktionslogik für ReceiptViewDlg.xaml
    /// </summary>
    public partial class ReceiptViewDlg : Window
    {
        /// <summary>
        /// Source-to-destination pairs for copied images, filled by AddImages and read by
        /// GetNewImageUri; entries added from the fixed file path have null URIs.
        /// </summary>
        private List<XpsDetails> XpsImages = new List<XpsDetails>();
        /// <summary>
        /// Source-to-destination pairs for copied fonts; it lives as long as the window, so a font
        /// shared by several pages is copied only once.
        /// </summary>
        private List<XpsDetails> XpsFonts = new List<XpsDetails>();
        /// <summary>
        /// Kept open after DisplayReceipt because the viewer reads pages from this package;
        /// ReceiptView_Closed closes it.
        /// </summary>
        private XpsDocument receiptDoc;

        public ReceiptViewDlg(Window ParentWindow)
        {
            // Set before InitializeComponent so the elements it creates inherit the UI culture's
            // language.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(global::wellatra.Translator.rUICulture);
            InitializeComponent();
            Owner = ParentWindow;
            this.Title = global::wellatra.Translator.GetString("Receipt");

            // The working-directory file name later opened by DisplayReceipt; File.Create below
            // overwrites any earlier copy.
            string filename = "RkSvReceipt.xps";
            Stream str = null;
            var asm = Assembly.GetExecutingAssembly();
            str = asm.GetManifestResourceStream("wellatra.Resource." + filename);
            FileStream strF = File.Create(filename);
            // If the manifest resource is not found, the file is still created and left empty.
            if (str != null)
            {
                // Rewinds the resource stream so the whole resource is copied into the file.
                str.Seek(0, SeekOrigin.Begin);
                str.CopyTo(strF);
                strF.Close();
            }
            else
            {
                strF.Close();
            }
        }

        private void Click_Exit(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog.
            DialogResult = false;
        }
        private void ReceiptView_Closed(object sender, EventArgs e)
        {
            // Null check makes a second close, or a close after a failed load, a no-op.
            if (receiptDoc != null)
            {
                receiptDoc.Close();
                receiptDoc = null;
            }
        }
        private void ReceiptView_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the rewritten receipt once the window has loaded.
            DisplayReceipt();
        }
        private void DisplayReceipt()
        {
            try
            {
                // The temporary package is deleted first so that each load starts from an empty
                // package.
                if (File.Exists("~receipt.xps"))
                {
                    File.Delete("~receipt.xps");
                }

                // Create XPS document that we are going to create from the stock receipt XPS
                XpsDocument d = new XpsDocument("~receipt.xps", FileAccess.ReadWrite, CompressionOption.Normal);
                // Add sequance place holder
                IXpsFixedDocumentSequenceWriter rootSequenceWriter = d.AddFixedDocumentSequence();

                // Create XPS document object of stock receipt XPS
                XpsDocument sourceReceipt = new XpsDocument("RkSvReceipt.xps", FileAccess.ReadWrite);

                // Loop through all the fixed documents in stock receipt
                foreach (IXpsFixedDocumentReader documentReader in sourceReceipt.FixedDocumentSequenceReader.FixedDocuments)
                {
                    // Add document place holder
                    IXpsFixedDocumentWriter documentWriter = rootSequenceWriter.AddFixedDocument();
                    // The document structure part is copied once per fixed document, before its
                    // pages.
                    AddStructure(documentReader, documentWriter);

                    // Loop through all the pages in stock receipt
                    foreach (IXpsFixedPageReader pageReader in documentReader.FixedPages)
                    {
                        // Add page place holder
                        IXpsFixedPageWriter pageWriter = documentWriter.AddFixedPage();
                        // Images and fonts are copied before AddContent, because AddContent looks
                        // up the new part URIs in XpsImages and XpsFonts.
                        AddImages(pageReader, pageWriter);
                        AddFonts(pageReader, pageWriter);
                        AddContent(pageReader, pageWriter);
                        // Each page is committed before the next one is added; the document and
                        // then the sequence are committed after their children.
                        pageWriter.Commit();
                    }
                    documentWriter.Commit();
                }

                // The source package is closed once all parts have been copied into the new
                // package.
                sourceReceipt.Close();
                rootSequenceWriter.Commit();

                // show receipt
                ReceiptViewer.GetXpsViewer().Document = d.GetFixedDocumentSequence();
                // Stored only after the whole build has succeeded; any exception along the way
                // reaches the catch and is shown as a message box.
                receiptDoc = d;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// edit source URIs in XPS to destination URIs
        /// </summary>
        private void EditXPSContent(XmlNodeList childNodes)
        {
            // Walks the tree depth-first, rewriting a node's descendants before checking the node
            // itself.
            int l = childNodes.Count;
            for (int i = 0; i < l; i++)
            {
                XmlNode node = childNodes[i];
                if (node.HasChildNodes)
                {
                    EditXPSContent(node.ChildNodes);
                }
                if (node.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Glyphs elements name their font in FontUri; the value is replaced with the
                    // copied font's URI, or with an empty string if no copy matches.
                    if (node.Name == "Glyphs")
                    {
                        foreach (XmlAttribute attribute in node.Attributes)
                        {
                            if (attribute.Name == "FontUri")
                            {
                                //get the new font uri
                                node.Attributes["FontUri"].Value = GetNewFontUri(attribute.Value);
                            }
                        }
                    }
                    else
                    {
                        // ImageBrush elements name their image in ImageSource, rewritten the same
                        // way from XpsImages.
                        if (node.Name == "ImageBrush")
                        {
                            foreach (XmlAttribute attribute in node.Attributes)
                            {
                                if (attribute.Name == "ImageSource")
                                {
                                    //get the new image uri
                                    attribute.Value = GetNewImageUri(attribute.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the page markup into a DOM, rewrites font and image references, then saves the
        /// result as the new page's markup.
        /// </summary>
        private void AddContent(IXpsFixedPageReader fixedPageReader, IXpsFixedPageWriter pageWriter)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fixedPageReader.XmlReader);
            EditXPSContent(document.ChildNodes);
            document.Save(pageWriter.XmlWriter);
        }

        private void AddFonts(IXpsFixedPageReader fixedPageReader, IXpsFixedPageWriter pageWriter)
        {
            // Loop through Fonts in stock receipt
            foreach (XpsFont font in fixedPageReader.Fonts)
            {
                // Fonts are deduplicated by source URI across all pages, so a later page keeps a
                // reference to the copy made for an earlier page.
                if (!CheckIfFontAddedAlready(font.Uri.ToString()))
                {
                    // Create new empty font
                    XpsFont newfont = pageWriter.AddFont(false);

                    // Getting streams
                    using (Stream s = newfont.GetStream())
                    {
                        // Despite its name, this is the source font's stream, while s is the new
                        // font's stream.
                        using (Stream destination = font.GetStream())
                        {
                            // Dealing with obfuscated fonts
                            if (font.IsObfuscated)
                            {
                                WriteObfuscatedStream(font.Uri.ToString(), s, destination);
                            }
                            else
                            {
                                WriteToStream(s, destination);
                            }
                            // Committed before the URIs are recorded, so destURI refers to a
                            // finished part.
                            newfont.Commit();

                            XpsDetails d = new XpsDetails();
                            d.resource = newfont;
                            d.sourceURI = font.Uri;
                            d.destURI = newfont.Uri;
                            XpsFonts.Add(d);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the image part type by a substring test on the lowercased source URI against the
        /// ImageType constants; an image with no match is skipped and gets no entry.
        /// </summary>
        private void AddImages(IXpsFixedPageReader fixedPageReader, IXpsFixedPageWriter pageWriter)
        {
            // Loop through Images in stock receipt
            foreach (XpsImage image in fixedPageReader.Images)
            {
                XpsImage newimage = null;
                // Create new image based on image type
                //Grab the image type from image Uri
                string type = image.Uri.ToString().ToLower();
                // The tests run in order, so a URI such as ".../a.png" matches the first branch
                // and becomes a PNG part.
                if (type.Contains(ImageType.PNG))
                {
                    newimage = pageWriter.AddImage(XpsImageType.PngImageType);
                }
                else if (type.Contains(ImageType.JPG) || type.Contains(ImageType.JPEG))
                {
                    newimage = pageWriter.AddImage(XpsImageType.JpegImageType);
                }
                else if (type.Contains(ImageType.TIF) || type.Contains(ImageType.TIFF))
                {
                    newimage = pageWriter.AddImage(XpsImageType.TiffImageType);
                }
                else if (type.Contains(ImageType.WDP))
                {
                    newimage = pageWriter.AddImage(XpsImageType.WdpImageType);
                }
                else
                {
                    newimage = null;
                }

                // Only images whose type was recognised are copied and recorded.
                if(newimage != null)
                { 
                    // Getting streams
                    using (Stream s = newimage.GetStream())
                    {
                        // CopyStream rewinds both streams, so it needs seekable streams.
                        using (Stream d = image.GetStream())
                        {
                            // Copying image
                            CopyStream(d, s);
                            newimage.Commit();

                            XpsDetails i = new XpsDetails();
                            i.resource = newimage;
                            i.sourceURI = image.Uri;
                            i.destURI = newimage.Uri;
                            XpsImages.Add(i);
                        }
                    }

                }

                // Runs once for every source image on the page: when the file exists, an extra
                // JPEG part is added and recorded with null URIs, which GetNewImageUri skips.
                if (File.Exists("G:\\picture.jpg"))
                {
                    XpsImage newimg = pageWriter.AddImage(XpsImageType.JpegImageType);
                    using (Stream imgStream = newimg.GetStream())
                    {
                        WriteToStream(imgStream, "G:\\picture.jpg");
                    }
                    newimg.Commit();
                    XpsDetails xInf = new XpsDetails();
                    xInf.resource = newimg;
                    xInf.sourceURI = null;
                    xInf.destURI = null;
                    XpsImages.Add(xInf);
                }
            }
        }

        /// <summary>
        /// Copies the document structure part only when the source document has one.
        /// </summary>
        private static void AddStructure(IXpsFixedDocumentReader fixedDocumentReader, IXpsFixedDocumentWriter fixedDocumentWriter)
        { 
            // Checking if structure exists
            XpsStructure sourceDocumentStructure = fixedDocumentReader.DocumentStructure;
            if (sourceDocumentStructure != null)
            {
                // Adding new structure placeholder
                XpsStructure documentStructure = fixedDocumentWriter.AddDocumentStructure();
                using (Stream destination = documentStructure.GetStream())
                {
                    using (Stream s = sourceDocumentStructure.GetStream())
                    {
                        CopyStream(s, destination);
                        documentStructure.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the rest of sourceStream from its current position in 4 KB chunks until Read
        /// returns 0; neither stream is rewound.
        /// </summary>
        private void WriteToStream(Stream destStream, Stream sourceStream)
        {
            int chunkSize = 1024 * 4; // 4KB chunk size
            byte[] buf = new byte[chunkSize];
            int len = 0;
            while ((len = sourceStream.Read(buf, 0, chunkSize)) > 0)
            {
                destStream.Write(buf, 0, len);
            }
        }

        /// <summary>
        /// destStream receives the restored font and sourceStream is the stored font; resourceName
        /// is the font's part URI.
        /// </summary>
        private void WriteObfuscatedStream(string resourceName, Stream destStream, Stream sourceStream)
        {
            int bufferSize = 4 * 1024; // 4KB buffer size
            int obfuscationBufferSize = 16; // 16 bytes buffer size
            int obfuscationDataSize = 32;

            // remove the path and extension of the whole original resource name leaving us just the heart of the fonts filename (a GUID)
            int start = resourceName.LastIndexOf('/') + 1;
            // Keeps the text between the last '/' and the last '.', so a name like "/x/{guid}.ext"
            // leaves just the GUID text, which new Guid then parses.
            int length = resourceName.LastIndexOf('.') - start;
            resourceName = resourceName.Substring(start, length);

            // the resource name is actually a GUID (minus the extension)
            Guid fontGuid = new Guid(resourceName);

            // get the hexidecimal string representation of that guid
            string hex = fontGuid.ToString("N");

            // based on the fonts Uri, we need to try to "unobfuscate" the file by convering it into a byte array using the file's name
            byte[] key = new byte[obfuscationBufferSize];
            // The "N" format gives 32 hex digits, so each of the 16 key bytes is parsed from one
            // digit pair, in order.
            for (int i = 0; i < key.Length; i++)
            {
                key[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            // the first 32 bytes are obfuscated with the filename
            // read the first 32 bytes
            byte[] bytes = new byte[obfuscationDataSize];
            int count = sourceStream.Read(bytes, 0, obfuscationDataSize);

            // unobfuscate the file stream...
            // the "unobfuscating" is simply doing a reverse XOR of the first 32 bytes read
            for (int i = 0; i < obfuscationDataSize; i++)
            {
                // The key is applied in reverse: i = 0 uses key[15], i = 15 uses key[0], and i =
                // 16 wraps back to key[15].
                int k = key.Length - (i % key.Length) - 1;
                bytes[i] ^= key[k];
            }

            // write the first X bytes to the destination stream
            destStream.Write(bytes, 0, obfuscationDataSize);

            // Read in and write out the rest of the file in 4K chunks
            bytes = new byte[bufferSize];
            // Bytes after the first 32 are copied unchanged.
            while ((count = sourceStream.Read(bytes, 0, bufferSize)) > 0)
            {
                destStream.Write(bytes, 0, count);
            }
        }

        /// <summary>
        /// Returns the destination URI of the last matching entry, or an empty string when none
        /// matches.
        /// </summary>
        private string GetNewFontUri(string oldUri)
        {
            string ret = string.Empty;
            foreach (XpsDetails font in XpsFonts)
            {
                if (font.sourceURI.ToString() == oldUri.ToString())
                {
                    ret = font.destURI.ToString();
                }
            }
            return ret;
        }

        private string GetNewImageUri(string oldUri)
        {
            string ret = string.Empty;
            foreach (XpsDetails image in XpsImages)
            {
                // The null check skips entries added from the fixed file path.
                if (image.sourceURI != null && image.sourceURI.ToString() == oldUri.ToString())
                {
                    ret = image.destURI.ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the first font whose destination URI equals its source URI, or an empty string
        /// if there is none.
        /// </summary>
        private string GetNumFontUri()
        {
            string numfontUri = string.Empty;
            foreach(XpsDetails d in XpsFonts)
            {
                if(d.sourceURI.ToString() == d.destURI.ToString())
                {
                    numfontUri = d.destURI.ToString();
                    break;
                }
            }

            return numfontUri;
        }

        /// <summary>
        /// Scans every entry without stopping early; the result only tells whether any source URI
        /// matched.
        /// </summary>
        private bool CheckIfFontAddedAlready(string uri)
        {
            bool exists = false;
            foreach(XpsDetails f in XpsFonts)
            {
                if (f.sourceURI.ToString() == uri)
                { 
                    exists = true;
                }
            }
            return exists;
        }

        /// <summary>
        /// Rewinds both streams before copying, so it always copies the whole source over the start
        /// of the destination, and returns the number of bytes copied.
        /// </summary>
        private static int CopyStream(Stream sourceStream, Stream destStream)
        {
            byte[] buf = new byte[1024 * 64]; // 64KB chunk size
            int len;
            int total = 0;
            sourceStream.Seek(0, SeekOrigin.Begin);
            destStream.Seek(0, SeekOrigin.Begin);
            while ((len = sourceStream.Read(buf, 0, 1024 * 64)) > 0)
            {
                destStream.Write(buf, 0, len);
                total += len;
            }
            return total;
        }

        /// <summary>
        /// Appends the named file to stream in 4 KB chunks; the file is opened read-only and closed
        /// by the using block.
        /// </summary>
        private static void WriteToStream(Stream stream, string resource)
        {
            int chunkSize = 1024 * 4; // 4KB chunk size
            byte[] buffer = new byte[chunkSize];
            int bytesRead = 0;
            using (FileStream fileStream = new FileStream(resource, FileMode.Open, FileAccess.Read))
            {
                while ((bytesRead = fileStream.Read(buffer, 0, chunkSize)) > 0)
                {
                    stream.Write(buffer, 0, bytesRead);
                }
            }
        }
    }
}
