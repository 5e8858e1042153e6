// Stand-in for the mobile capture SDK obsanor.signoMobileCapture (signing on a phone or tablet found over Bonjour),
// which needs the vendor's app and network service. It simulates one device, "SimPhone", found half a second after
// StartService; the signature is drawn with the mouse in MobileControl, the device's screen. Any non-empty pairing
// code connects. With the environment variable SIGNO_AUTOSIGN=1 the device signs by itself and confirms, for runs
// without a person. Only the members that SignoAPI calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace signoMobileCapture.API { }

namespace SignoMobile { }

namespace obsanor.signoMobileCapture
{
    public delegate void MobileDeviceFoundHandler(object sender, MobileDeviceEventArgs e);
    public delegate void MobileDeviceLostHandler(object sender, MobileDeviceEventArgs e);
    public delegate void BonjourErrorHandler(object sender, BonjourErrorEventArgs e);
    public delegate void MobileCaptureErrorHandler(object sender, MobileCaptureErrorEventArgs e);
    public delegate void DeviceConnectedHandler(object sender, DeviceConnectedEventArgs e);
    public delegate void SignatureConfirmedHandler(object sender, SignatureConfirmedEventArgs e);

    public enum BonjourErrorCode { NoError = 0, ServiceNotRunning = -65563 }

    public enum DeviceConnectResult { Success, WrongPairingCode, Busy }

    public class MobileDeviceEventArgs : EventArgs { public MobileDevice Device { get; internal set; } }
    public class BonjourErrorEventArgs : EventArgs { public BonjourErrorCode ErrorCode { get; internal set; } }
    public class MobileCaptureErrorEventArgs : EventArgs { public Exception Exception { get; internal set; } }
    public class DeviceConnectedEventArgs : EventArgs { public DeviceConnectResult Result { get; internal set; } }

    public class SignatureConfirmedEventArgs : EventArgs
    {
        public int NumSignaturePoints { get; internal set; }
        public byte[] SignData { get; internal set; }
        public Image Image { get; internal set; }
    }

    public class MobileCapture : IDisposable
    {
        public event MobileDeviceFoundHandler MobileDeviceFound;
        public event MobileDeviceLostHandler MobileDeviceLost;
        public event BonjourErrorHandler BonjourError;
        public event MobileCaptureErrorHandler MobileCaptureError;

        Timer mDiscovery;

        public void StartService()
        {
            mDiscovery = new Timer { Interval = 500 };
            mDiscovery.Tick += (s, e) =>
            {
                mDiscovery.Stop();
                MobileDeviceFound?.Invoke(this, new MobileDeviceEventArgs { Device = new MobileDevice("SimPhone", 480, 240) });
            };
            mDiscovery.Start();
        }

        public void Dispose()
        {
            if (mDiscovery != null)
                mDiscovery.Dispose();
        }
    }

    public class MobileDevice : IDisposable
    {
        internal readonly List<int[]> Points = new List<int[]>();   // x, y, pressure (0 = pen up), time in ms
        int mStartTicks;
        internal bool Capturing { get; private set; }
        bool mConnected;
        internal event EventHandler Changed;

        public string Name { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int SignatureWidth { get; set; }
        public int SignatureHeight { get; set; }
        public int SignatureResolution { get; set; }
        public bool SignatureTransparency { get; set; }
        public Color SignaturePenColor { get; set; } = Color.Black;

        public event DeviceConnectedHandler DeviceConnected;
        public event EventHandler SigningStarted;
        public event EventHandler SigningCanceled;
        public event SignatureConfirmedHandler SignatureConfirmed;
        public event BonjourErrorHandler BonjourError;
        public event MobileCaptureErrorHandler MobileCaptureError;

        internal MobileDevice(string name, int width, int height)
        {
            Name = name;
            Width = SignatureWidth = width;
            Height = SignatureHeight = height;
        }

        public override string ToString() { return Name; }

        public void Connect(string pairingCode)
        {
            mConnected = !string.IsNullOrEmpty(pairingCode);
            DeviceConnected?.Invoke(this, new DeviceConnectedEventArgs { Result = mConnected ? DeviceConnectResult.Success : DeviceConnectResult.WrongPairingCode });
        }

        public void Disconnect()
        {
            mConnected = false;
            Capturing = false;
        }

        void CheckConnected()
        {
            if (!mConnected)
                throw new InvalidOperationException(Name + " is not connected");
        }

        public void CaptureSignature()
        {
            CheckConnected();
            Points.Clear();
            mStartTicks = Environment.TickCount;
            Capturing = true;
            SigningStarted?.Invoke(this, EventArgs.Empty);
            Changed?.Invoke(this, EventArgs.Empty);
            if (Environment.GetEnvironmentVariable("SIGNO_AUTOSIGN") == "1")
            {
                for (int i = 0; i < 200; i++)
                    AddPoint(Width * (10 + 80 * i / 199) / 100, (int)(Height * (0.5 + 0.3 * Math.Sin(i / 16d))), 512);
                AddPoint(0, 0, 0);
                var confirm = new Timer { Interval = 300 };
                confirm.Tick += (s, e) => { confirm.Dispose(); if (Capturing) ConfirmSignature(); };
                confirm.Start();
            }
        }

        // pressure 0 ends a stroke; the pen is sampled every 2 pixels along its way, as the device does
        internal void AddPoint(int x, int y, int pressure)
        {
            if (!Capturing)
                return;
            obsanor.STPadLibNet.STPadLib.Interpolate(Points, x, y, pressure, mStartTicks);
            Points.Add(new[] { x, y, pressure, Environment.TickCount - mStartTicks });
            Changed?.Invoke(this, EventArgs.Empty);
        }

        internal IEnumerable<List<int[]>> Strokes() => obsanor.STPadLibNet.STPadLib.Strokes(Points);

        public void ConfirmSignature()
        {
            CheckConnected();
            Capturing = false;
            var bmp = new Bitmap(Math.Max(1, SignatureWidth), Math.Max(1, SignatureHeight));
            using (Graphics g = Graphics.FromImage(bmp))
            using (var pen = new Pen(SignaturePenColor, 2))
            {
                g.Clear(SignatureTransparency ? Color.Transparent : Color.White);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                float sx = (float)bmp.Width / Width, sy = (float)bmp.Height / Height;
                foreach (var stroke in Strokes().Where(s => s.Count > 1))
                    g.DrawLines(pen, stroke.Select(p => new PointF(p[0] * sx, p[1] * sy)).ToArray());
            }
            var png = new MemoryStream();
            bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            var data = new MemoryStream();
            using (var w = new BinaryWriter(data))
                foreach (var v in Points.SelectMany(p => p))
                    w.Write(v);
            SignatureConfirmed?.Invoke(this, new SignatureConfirmedEventArgs
            {
                NumSignaturePoints = Points.Count(p => p[2] > 0),
                SignData = data.ToArray(),
                Image = Image.FromStream(new MemoryStream(png.ToArray()))
            });
        }

        public void CancelSignature()
        {
            CheckConnected();
            Capturing = false;
            Points.Clear();
            SigningCanceled?.Invoke(this, EventArgs.Empty);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void RetrySignature()
        {
            CheckConnected();
            Points.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Disconnect();
        }
    }

    // the simulated device's screen: draw the signature here with the mouse
    public class MobileControl : UserControl
    {
        MobileDevice mDevice;

        public MobileControl()
        {
            DoubleBuffered = true;
        }

        public MobileDevice MobileDevice
        {
            get { return mDevice; }
            set
            {
                if (mDevice != null)
                    mDevice.Changed -= DeviceChanged;
                mDevice = value;
                if (mDevice != null)
                    mDevice.Changed += DeviceChanged;
                Invalidate();
            }
        }

        void DeviceChanged(object sender, EventArgs e) { Invalidate(); }

        Point ToDevice(Point p)
        {
            return new Point(p.X * mDevice.Width / Math.Max(1, ClientSize.Width), p.Y * mDevice.Height / Math.Max(1, ClientSize.Height));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (mDevice != null)
            {
                Point p = ToDevice(e.Location);
                mDevice.AddPoint(p.X, p.Y, 512);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mDevice != null && e.Button == MouseButtons.Left)
            {
                Point p = ToDevice(e.Location);
                mDevice.AddPoint(p.X, p.Y, 512);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (mDevice != null)
                mDevice.AddPoint(0, 0, 0);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mDevice == null)
                return;
            float sx = (float)ClientSize.Width / mDevice.Width, sy = (float)ClientSize.Height / mDevice.Height;
            using (var pen = new Pen(ForeColor, 2))
                foreach (var stroke in mDevice.Strokes().Where(s => s.Count > 1))
                    e.Graphics.DrawLines(pen, stroke.Select(p => new PointF(p[0] * sx, p[1] * sy)).ToArray());
        }
    }
}
