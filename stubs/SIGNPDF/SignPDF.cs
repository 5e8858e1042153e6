// Stand-in for the PDF text COM library SIGNPDF2Lib (SignPDF), which COM cannot create here. Hands the work on to
// the served package PdfPig: page count and size, page text and the position of a text on the page.
// Positions are PDF points from the page's top left corner, as SIGNPDF3Lib and the viewer take them.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UglyToad.PdfPig;

namespace SIGNPDF2Lib
{
    public class SignPDF
    {
        public void GetPdfDocumentSize(string file, ref int width, ref int height)
        {
            using (var pdf = PdfDocument.Open(file))
            {
                var page = pdf.GetPage(1);
                width = (int)page.Width;
                height = (int)page.Height;
            }
        }

        public void GetPdfPageCount(string file, ref int pageCount)
        {
            using (var pdf = PdfDocument.Open(file))
                pageCount = pdf.NumberOfPages;
        }

        public void GetAsciiText2(string file, ref string text, int page)
        {
            using (var pdf = PdfDocument.Open(file))
                text = pdf.GetPage(page).Text;
        }

        // finds the given occurrence (0 = first) of the text on the page, ignoring case
        public void GetAsciiTextPosition3(string file, string search, ref int page, ref double left, ref double top,
            ref double width, ref double height, int occurrence, int reserved)
        {
            using (var pdf = PdfDocument.Open(file))
            {
                var p = pdf.GetPage(page);
                var letters = p.Letters;
                string text = string.Concat(letters.Select(l => l.Value));
                int at = -1;
                for (int i = 0; i <= occurrence; i++)
                {
                    at = text.IndexOf(search, at + 1, StringComparison.OrdinalIgnoreCase);
                    if (at < 0)
                        throw new COMException("'" + search + "' not found on page " + page, unchecked((int)0x80004005));
                }
                var found = letters.Skip(at).Take(search.Length).Select(l => l.GlyphRectangle).ToList();
                double right = found.Max(r => r.Right), upper = found.Max(r => r.Top), lower = found.Min(r => r.Bottom);
                left = found.Min(r => r.Left);
                top = p.Height - upper;
                width = right - left;
                height = upper - lower;
            }
        }
    }
}
