// Stand-in for the ActiveX PDF viewer STImgCtl (AxSTIMGCTLLib.AxSTImgCtl; 014_AxSTIMGCTLLib and 006_part are its
// interop wrappers, which Mono's AxHost cannot create). A plain control that holds the document bytes, the page and
// the selection, and draws the page frame with its signature fields and the selection; the page content is not rendered.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UglyToad.PdfPig;

namespace AxSTIMGCTLLib
{
    public class AxSTImgCtl : Control, ISupportInitialize
    {
        byte[] mDocument;
        int mPage, mPageCount, mFormFields, mFormularMode;
        SizeF mPageSize;
        Rectangle mSelection;

        public AxHost.State OcxState { get; set; }

        public AxSTImgCtl()
        {
            BackColor = Color.Gray;
            DoubleBuffered = true;
        }

        public void BeginInit() { }
        public void EndInit() { }

        public void AllowMouseSelection(int allow) { }
        public void ShowToolbar(int mode) { }
        public bool SetRenderInternal(int render) { return true; }
        public int SetHighlightFields(short highlight) { return 0; }
        public void FitTo(short mode) { Invalidate(); }
        public int IsModified() { return 0; }

        public int EnablePDFFormularMode(int enable)
        {
            mFormularMode = enable;
            return 0;
        }

        public int PDFFormularMode { get { return mFormularMode; } }

        public int PDFTotalFormularFields { get { return mFormFields; } }

        public int LoadDocument2(object document)
        {
            mDocument = (byte[])document;
            using (var pdf = PdfDocument.Open(mDocument))
            {
                mPageCount = pdf.NumberOfPages;
                mFormFields = pdf.TryGetForm(out var form) ? form.Fields.Count : 0;
            }
            mSelection = Rectangle.Empty;
            Page = Math.Max(1, mPage);
            return 0;
        }

        public object SaveDocument() { return mDocument; }

        public void ClearDisplay()
        {
            mDocument = null;
            mPage = mPageCount = mFormFields = 0;
            Invalidate();
        }

        public int Page
        {
            get { return mPage; }
            set
            {
                mPage = Math.Max(1, Math.Min(value, mPageCount));
                if (mDocument != null)
                    using (var pdf = PdfDocument.Open(mDocument))
                    {
                        var page = pdf.GetPage(mPage);
                        mPageSize = new SizeF((float)page.Width, (float)page.Height);
                    }
                Invalidate();
            }
        }

        // the rectangle in PDF points from the page's top left corner
        public int SetSelection(int page, int left, int top, int right, int bottom, int options)
        {
            if (mDocument == null || page < 1 || page > mPageCount || right <= left || bottom <= top)
                return -1;
            Page = page;
            mSelection = Rectangle.FromLTRB(left, top, right, bottom);
            return 0;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mDocument == null || mPageSize.Width <= 0)
                return;
            float scale = Math.Min((Width - 20) / mPageSize.Width, (Height - 40) / mPageSize.Height);
            var page = new RectangleF(10, 30, mPageSize.Width * scale, mPageSize.Height * scale);
            e.Graphics.FillRectangle(Brushes.White, page);
            e.Graphics.DrawString("Seite " + mPage + " / " + mPageCount, Font, Brushes.White, 10, 8);
            if (!mSelection.IsEmpty)
                using (var pen = new Pen(Color.Red, 2))
                    e.Graphics.DrawRectangle(pen, page.X + mSelection.X * scale, page.Y + mSelection.Y * scale, mSelection.Width * scale, mSelection.Height * scale);
        }
    }
}
