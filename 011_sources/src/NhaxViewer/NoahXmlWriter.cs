using System;
using System.Text;
using System.Xml;

namespace NhaxViewer
{
    /// <summary>
    /// Wraps an XmlWriter so that null, empty or unset values produce no output at all.
    /// </summary>
    internal class NoahXmlWriter : IDisposable
    {
        private XmlWriter output;
        private bool _disposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoahXmlWriter"/> class.
        /// </summary>
        /// <param name="stream">The stream.</param>
        internal NoahXmlWriter(System.IO.Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            // Encoding.UTF8 carries a byte order mark, so it starts the output. CloseOutput stays
            // false, so the caller's stream is not closed.
            output = XmlWriter.Create(stream, settings);
        }
        /// <summary>
        /// Performs an explicit, controlled cleanup of all allocated resources by this instance
        /// </summary>
        public void Dispose()
        {
            InternalDispose(true);
        }
        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        void InternalDispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Dispose of resources held by this instance.
                    GC.SuppressFinalize(this);
                    if (output != null)
                    {
                        // Flush comes first so that buffered XML reaches the stream before the
                        // writer is released.
                        output.Flush();
                        output.Close();
                        output = null;
                    }
                }

                _disposed = true;
            }
        }
        /// <summary>
        /// Writes the attribute string.
        /// </summary>
        /// <param name="attributename">The attributename.</param>
        /// <param name="value">The value.</param>
        internal void WriteAttributeString(string attributename, string value)
        {
            // An empty or null value drops the attribute entirely rather than writing an empty
            // one.
            if (!string.IsNullOrEmpty(value))
            {
                output.WriteAttributeString(attributename, value);
            }
        }

        /// <summary>
        /// Writes the attribute string.
        /// </summary>
        /// <param name="attributename">The attributename.</param>
        /// <param name="value">The value.</param>
        /// <param name="bIncludeTime">if set to <c>true</c> [b include time].</param>
        /// <param name="AsNoah3">if set to <c>true</c> the date are formated in Noah Desktop 3 style</param>
        internal void WriteAttributeString(string attributename, DateTime value, bool bIncludeTime, bool AsNoah3)
        {
            // DateTime.MinValue means "no date", and nothing is written for it.
            if (value != DateTime.MinValue)
            {
                // Only the first two patterns are used. The Noah 3 set differs only by omitting
                // the dashes in the date part.
                string[] patterns = { "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd", "dd.MM.yy", "yyyy-MM-ddTHH:mm:ss:fff" };
                if (AsNoah3)
                    patterns = new string[] { "yyyyMMddTHH:mm:ss", "yyyyMMdd", "dd.MM.yy", "yyyyMMddTHH:mm:ss:fff" };
                if (bIncludeTime)
                    WriteAttributeString(attributename, value.ToString(patterns[0]));
                else
                    WriteAttributeString(attributename, value.ToString(patterns[1]));
            }
        }
        /// <summary>
        /// Writes the attribute string.
        /// </summary>
        /// <param name="attributename">The attributename.</param>
        /// <param name="value">The value.</param>
        /// <param name="AsNoah3">if set to <c>true</c> the date are formated in Noah Desktop 3 style</param>
        internal void WriteAttributeString(string attributename, DateTime value, bool AsNoah3)
        {
            // This overload always includes the time.
            WriteAttributeString(attributename, value, true, AsNoah3);
        }
        /// <summary>
        /// Writes the attribute string.
        /// </summary>
        /// <param name="attributename">The attributename.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        internal void WriteAttributeString(string attributename, bool value)
        {
            // Lowercase literals are written because bool.ToString gives "True" and "False".
            WriteAttributeString(attributename, value ? "true" : "false");
        }
        /// <summary>
        /// Writes the element string.
        /// </summary>
        /// <param name="elementname">The elementname.</param>
        /// <param name="value">The value.</param>
        internal void WriteElementString(string elementname, string value)
        {
            // Empty or null text omits the element completely.
            if (!string.IsNullOrEmpty(value))
            {
                output.WriteElementString(elementname, value);
            }
        }
        /// <summary>
        /// Writes the element string.
        /// </summary>
        /// <param name="elementname">The elementname.</param>
        /// <param name="value">The value.</param>
        internal void WriteElementString(string elementname, DateTime value, bool bIncludeTime)
        {
            // Elements have no Noah 3 form; they always use the dashed patterns.
            if (value != System.DateTime.MinValue)
            {
                string[] patterns = { "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd", "dd.MM.yy", "yyyy-MM-ddTHH:mm:ss:fff" };
                if (bIncludeTime)
                    WriteElementString(elementname, value.ToString(patterns[0]));
                else
                    WriteElementString(elementname, value.ToString(patterns[1]));
            }
        }
        /// <summary>
        /// Writes the element string.
        /// </summary>
        /// <param name="elementname">The elementname.</param>
        /// <param name="value">The value.</param>
        internal void WriteElementString(string elementname, DateTime value)
        {
            // The time is included by default.
            WriteElementString(elementname, value, true);
        }

        /// <summary>
        /// Writes the start element.
        /// </summary>
        /// <param name="name">The element name.</param>
        internal void WriteStartElement(string name)
        {
            output.WriteStartElement(name);
        } 
        internal void WriteEndElement()
        {
            output.WriteEndElement();
        }
        internal void WriteStartDocument()
        {
            output.WriteStartDocument();
        }
        internal void WriteEndDocument()
        {
            output.WriteEndDocument();
        }
        internal void WriteBinHex(byte[] data, int offset, int length)
        {
            output.WriteBinHex(data, offset, length);
        }
        internal void WriteBase64(byte[] data, int offset, int length)
        {
            output.WriteBase64(data, offset, length);
        }
        /// <summary>
        /// Unlike WriteElementString, this writes the element even for an empty array, and null
        /// data throws.
        /// </summary>
        internal void WriteBase64Element(string name, byte[] data)
        {
            output.WriteStartElement(name);
            output.WriteBase64(data, 0, data.Length);
            output.WriteEndElement();
        }
    }
}
