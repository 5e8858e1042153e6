// Stand-in for the ActiveX PDF viewer STImgCtl (AxSTIMGCTLLib.AxSTImgCtl; 014_AxSTIMGCTLLib and 006_part are its
// interop wrappers, which Mono's AxHost cannot create). A plain control that holds the document bytes, the page and
// the selection, and draws the page's words, its form fields and the selection; images and graphics are not rendered.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UglyToad.PdfPig;

namespace AxSTIMGCTLLib
{
    /// <summary>
    /// Derives from Control, not from AxHost as an AxImp-generated ActiveX wrapper does, so no
    /// ActiveX control is created or hosted. All display comes from OnPaint below.
    /// </summary>
    public class AxSTImgCtl : Control, ISupportInitialize
    {
        byte[] mDocument;
        int mPage, mPageCount, mFormFields, mFormularMode;
        SizeF mPageSize;
        Rectangle mSelection;
        short mHighlightFields;
        RectangleF[] mFields = new RectangleF[0];
        System.Collections.Generic.List<Tuple<string, RectangleF>> mWords = new System.Collections.Generic.List<Tuple<string, RectangleF>>();

        /// <summary>
        /// This stub only stores the value and never reads it. AxHost instead hands the persisted
        /// state it is given to the ActiveX control it hosts.
        /// </summary>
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
        public int SetHighlightFields(short highlight) { mHighlightFields = highlight; return 0; }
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
                        Func<UglyToad.PdfPig.Core.PdfRectangle, RectangleF> topLeft = r =>
                            new RectangleF((float)r.Left, (float)(page.Height - r.Top), (float)r.Width, (float)r.Height);
                        mWords = page.GetWords().Select(w => Tuple.Create(w.Text, topLeft(w.BoundingBox))).ToList();
                        mFields = pdf.TryGetForm(out var form)
                            ? form.Fields.Where(f => f.PageNumber == mPage && f.Bounds.HasValue).Select(f => topLeft(f.Bounds.Value)).ToArray()
                            : new RectangleF[0];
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
            Func<RectangleF, RectangleF> toScreen = r => new RectangleF(page.X + r.X * scale, page.Y + r.Y * scale, r.Width * scale, r.Height * scale);
            foreach (var word in mWords)
            {
                var r = toScreen(word.Item2);
                using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(1f, r.Height), GraphicsUnit.Pixel))
                    e.Graphics.DrawString(word.Item1, font, Brushes.Black, r.X, r.Y);
            }
            if (mHighlightFields != 0)
                using (var brush = new SolidBrush(Color.FromArgb(80, Color.RoyalBlue)))
                    foreach (var field in mFields)
                        e.Graphics.FillRectangle(brush, toScreen(field));
            if (!mSelection.IsEmpty)
                using (var pen = new Pen(Color.Red, 2))
                    e.Graphics.DrawRectangle(pen, page.X + mSelection.X * scale, page.Y + mSelection.Y * scale, mSelection.Width * scale, mSelection.Height * scale);
        }
    }
}
