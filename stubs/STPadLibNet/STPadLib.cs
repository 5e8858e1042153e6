// Stand-in for the signature pad SDK obsanor.STPadLibNet (STPadLib and STPadLibControl, a C++/CLI assembly over the
// vendor's native pad driver; 017_Migration/src/obsanor/STPadLibNet/STPadLibNet1.cs and STPadLibControl.cs are its residue).
// It simulates one pad of the Sigma type (320 x 160 LCD), drawn in STPadLibControl and signed there with the mouse:
// a click on a hot spot raises SensorHotSpotPressed. With the environment variable SIGNO_AUTOSIGN=1 the pad signs
// by itself (a stroke of 200 points, then the right-most hot spot, the confirm button) for runs without a person.
// Only the members that SignoAPI calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace obsanor.STPadLibNet
{
    public class STPadLib : IDisposable
    {
        const int SimPadType = 1;
        const string SimSerial = "SIM-0001";

        /// <summary>
        /// Never raised in this stub, since the simulated pad cannot be disconnected.
        /// </summary>
        public event DeviceDisconnectedEventHandler DeviceDisconnected;
        public event SensorHotSpotPressedEventHandler SensorHotSpotPressed;
        internal event EventHandler DisplayChanged;

        bool mOpen;
        Bitmap mForeground, mBackground;
        DisplayTarget mTarget = DisplayTarget.ForegroundBuffer;
        readonly List<Rectangle> mHotSpots = new List<Rectangle>();
        Rectangle mSignRect;
        internal readonly List<int[]> Points = new List<int[]>();   // x, y, pressure (0 = pen up), time in ms
        int mStartTicks;
        bool mCapturing;
        byte[] mPdf;
        Timer mAutoTimer;

        public int DisplayWidth { get { return 320; } }
        public int DisplayHeight { get { return 160; } }
        public bool SignatureState { get { return mCapturing; } }
        internal Bitmap Display { get { return mForeground; } }

        /// <summary>
        /// Always one pad in this stub, whatever is attached, whereas the SDK counts the pads its
        /// driver finds.
        /// </summary>
        public int DeviceGetCount() { return 1; }

        public int DeviceSetComPort(string portList) { return 0; }

        public void DeviceOpen(int index, bool eraseDisplay)
        {
            if (index < 0 || index >= DeviceGetCount())
                throw new STPadException("No pad at index " + index, -3);
            mOpen = true;
            mForeground = Blank();
            mBackground = Blank();
            mSignRect = new Rectangle(0, 0, DisplayWidth, DisplayHeight);
        }

        void CheckOpen()
        {
            if (!mOpen)
                throw new STPadException("The pad is not open", -21);
        }

        Bitmap Blank()
        {
            var bmp = new Bitmap(DisplayWidth, DisplayHeight);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(Color.White);
            return bmp;
        }

        public void DeviceGetInfo(out string serial, out int type, int index)
        {
            CheckOpen();
            serial = SimSerial;
            type = SimPadType;
        }

        public int DeviceGetConnectionType(int index) { CheckOpen(); return 0; }

        public PadCapabilities DeviceGetCapabilities(int index) { CheckOpen(); return new PadCapabilities(1 << 1); }

        public void DisplaySetBacklight(BacklightMode mode) { CheckOpen(); }

        public DisplayTarget DisplaySetTarget(DisplayTarget target)
        {
            CheckOpen();
            mTarget = target;
            return target;
        }

        Bitmap Target { get { return mTarget == DisplayTarget.BackgroundBuffer ? mBackground : mForeground; } }

        public void DisplaySetImage(int x, int y, Bitmap bitmap)
        {
            CheckOpen();
            using (Graphics g = Graphics.FromImage(Target))
                g.DrawImage(bitmap, x, y, bitmap.Width, bitmap.Height);
            DisplayChanged?.Invoke(this, EventArgs.Empty);
        }

        public int DisplaySetImageFromStore(DisplayTarget store)
        {
            CheckOpen();
            Bitmap source = store == DisplayTarget.BackgroundBuffer ? mBackground : mForeground;
            if (source != Target)
                using (Graphics g = Graphics.FromImage(Target))
                    g.DrawImage(source, 0, 0, source.Width, source.Height);
            DisplayChanged?.Invoke(this, EventArgs.Empty);
            return 0;
        }

        public int SensorAddHotSpot(int left, int top, int width, int height)
        {
            CheckOpen();
            mHotSpots.Add(new Rectangle(left, top, width, height));
            return mHotSpots.Count - 1;
        }

        // a width or height of 0 reaches to the edge of the display
        public void SensorSetSignRect(int left, int top, int width, int height)
        {
            CheckOpen();
            mSignRect = new Rectangle(left, top, width > 0 ? width : DisplayWidth - left, height > 0 ? height : DisplayHeight - top);
        }

        public void RSASetHash(HashAlgo algorithm) { CheckOpen(); }

        public void RSASetHash(byte[] data, HashAlgo algorithm, HashFlag flag) { throw new NotSupportedException("The simulated pad has no RSA"); }
        public void RSASetEncryptionCert(string path) { throw new NotSupportedException("The simulated pad has no RSA"); }
        public string RSAGetEncryptionCertId() { throw new NotSupportedException("The simulated pad has no RSA"); }
        public byte[] RSASign(RSAScheme scheme, HashValue value, SignFlag flag) { throw new NotSupportedException("The simulated pad has no RSA"); }
        public byte[] RSAGetSignData(SignDataGetFlag flag) { throw new NotSupportedException("The simulated pad has no RSA"); }

        public void PDFLoad(byte[] pdf) { mPdf = pdf; }

        public double PDFGetWidth(int page, MeasurementUnit unit) { return PdfSize(page, unit, true); }

        public double PDFGetHeight(int page, MeasurementUnit unit) { return PdfSize(page, unit, false); }

        double PdfSize(int page, MeasurementUnit unit, bool width)
        {
            if (mPdf == null)
                throw new STPadException("No PDF loaded", -22);
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(mPdf))
            {
                var p = doc.GetPage(page);
                double inches = (width ? p.Width : p.Height) / 72d;
                return unit == MeasurementUnit.Inches ? inches : unit == MeasurementUnit.Millimetres ? inches * 25.4 : inches * 96;
            }
        }

        RectangleF mPdfRect;

        public void PDFSelectRect(int page, double left, double top, double width, double height, MeasurementUnit unit)
        {
            mPdfRect = new RectangleF((float)left, (float)top, (float)width, (float)height);
        }

        // draws the selected PDF area as a framed white box (the page itself is not rendered)
        public void DisplaySetPDF(int x, int y, int page, double scale, PdfFlag flag)
        {
            CheckOpen();
            using (Graphics g = Graphics.FromImage(Target))
            {
                var r = new Rectangle(x, y, (int)(mPdfRect.Width * 96 * scale), (int)(mPdfRect.Height * 96 * scale));
                g.FillRectangle(Brushes.White, r);
                g.DrawRectangle(Pens.Gray, r);
            }
        }

        internal void SignatureStart()
        {
            CheckOpen();
            Points.Clear();
            mStartTicks = Environment.TickCount;
            mCapturing = true;
            if (Environment.GetEnvironmentVariable("SIGNO_AUTOSIGN") == "1")
                SignByItself();
        }

        void SignByItself()
        {
            for (int i = 0; i < 200; i++)
            {
                double t = i / 199d;
                AddPoint(mSignRect.Left + (int)(mSignRect.Width * (0.1 + 0.8 * t)),
                         mSignRect.Top + (int)(mSignRect.Height * (0.5 + 0.3 * Math.Sin(t * 12))), 512);
            }
            AddPoint(0, 0, 0);
            mAutoTimer = new Timer { Interval = 300 };
            mAutoTimer.Tick += (s, e) =>
            {
                mAutoTimer.Stop();
                int confirm = mHotSpots.Select((r, i) => new { r, i }).OrderBy(h => h.r.Right).Last().i;
                PressHotSpot(confirm);
            };
            mAutoTimer.Start();
        }

        // pressure 0 ends a stroke; the pen is sampled every 2 pixels along its way, as the pad does
        internal void AddPoint(int x, int y, int pressure)
        {
            if (!mCapturing || (pressure > 0 && !mSignRect.Contains(x, y)))
                return;
            Interpolate(Points, x, y, pressure, mStartTicks);
            Points.Add(new[] { x, y, pressure, Environment.TickCount - mStartTicks });
            DisplayChanged?.Invoke(this, EventArgs.Empty);
        }

        internal static void Interpolate(List<int[]> points, int x, int y, int pressure, int startTicks)
        {
            var last = points.LastOrDefault();
            if (pressure == 0 || last == null || last[2] == 0)
                return;
            int steps = (int)(Math.Sqrt((x - last[0]) * (x - last[0]) + (y - last[1]) * (y - last[1])) / 2);
            for (int i = 1; i < steps; i++)
                points.Add(new[] { last[0] + (x - last[0]) * i / steps, last[1] + (y - last[1]) * i / steps, pressure, Environment.TickCount - startTicks });
        }

        internal bool PressAt(int x, int y)
        {
            int id = mHotSpots.FindIndex(r => r.Contains(x, y));
            if (id < 0)
                return false;
            PressHotSpot(id);
            return true;
        }

        void PressHotSpot(int id)
        {
            SensorHotSpotPressed?.Invoke(this, new SensorHotSpotPressedEventArgs(id));
        }

        public int SignatureConfirm()
        {
            CheckOpen();
            mCapturing = false;
            return Points.Count(p => p[2] > 0);
        }

        public void SignatureRetry()
        {
            CheckOpen();
            Points.Clear();
            mStartTicks = Environment.TickCount;
            mCapturing = true;
            DisplayChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SignatureCancel()
        {
            CheckOpen();
            Points.Clear();
            mCapturing = false;
            DisplayChanged?.Invoke(this, EventArgs.Empty);
        }

        // the strokes of the sign rect, scaled into width x height (the sign rect itself, or the strokes' bounds unless DontCrop)
        public Bitmap SignatureSaveAsStreamEx(int resolution, int width, int height, int penWidth, Color penColor, SignatureImageFlag flags)
        {
            var drawn = Points.Where(p => p[2] > 0).ToList();
            if (drawn.Count == 0)
                throw new STPadException("There is no signature", -24);
            RectangleF source = mSignRect;
            if ((flags & SignatureImageFlag.DontCrop) == 0)
            {
                int l = drawn.Min(p => p[0]), t = drawn.Min(p => p[1]);
                source = new RectangleF(l, t, Math.Max(1, drawn.Max(p => p[0]) - l), Math.Max(1, drawn.Max(p => p[1]) - t));
            }
            if (width <= 0) width = (int)source.Width;
            if (height <= 0) height = (int)source.Height;
            var bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (var pen = new Pen(penColor, Math.Max(1, penWidth)))
            {
                g.Clear((flags & SignatureImageFlag.TransparentBack) != 0 ? Color.Transparent : Color.White);
                if ((flags & SignatureImageFlag.Smooth) != 0)
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                float sx = width / source.Width, sy = height / source.Height;
                foreach (var stroke in Strokes(Points))
                {
                    var pts = stroke.Select(p => new PointF((p[0] - source.Left) * sx, (p[1] - source.Top) * sy)).ToArray();
                    if (pts.Length > 1)
                        g.DrawLines(pen, pts);
                }
            }
            return bmp;
        }

        // the points split into strokes (pressure 0 ends one)
        internal static IEnumerable<List<int[]>> Strokes(List<int[]> points)
        {
            var stroke = new List<int[]>();
            foreach (var p in points)
            {
                if (p[2] > 0) { stroke.Add(p); continue; }
                if (stroke.Count > 0) yield return stroke;
                stroke = new List<int[]>();
            }
            if (stroke.Count > 0) yield return stroke;
        }

        // the points as x, y, pressure, time (four little-endian ints each)
        public byte[] SignatureGetSignData()
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                foreach (var p in Points)
                    foreach (int v in p)
                        w.Write(v);
                w.Flush();
                return ms.ToArray();
            }
        }

        public void Dispose()
        {
            if (mAutoTimer != null)
                mAutoTimer.Dispose();
            mOpen = false;
        }
    }

    // releases the native copy of a SecureString (the missing piece of 017's NativeString)
    internal partial class NativeString
    {
        void qq()
        {
            if (_stringPtr != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.ZeroFreeCoTaskMemUnicode(_stringPtr);
            _stringPtr = IntPtr.Zero;
        }
    }
}
