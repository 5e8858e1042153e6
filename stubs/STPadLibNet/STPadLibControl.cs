// Stand-in for STPadLibControl of the signature pad SDK obsanor.STPadLibNet (see STPadLib.cs): shows the simulated
// pad's display and the signature, and is the pad's pen: drawing with the mouse signs, a click on a hot spot presses it.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace obsanor.STPadLibNet
{
    public class STPadLibControl : UserControl
    {
        STPadLib mLib;

        public event DeviceDisconnectedEventHandler DeviceDisconnected;
        public event SensorHotSpotPressedEventHandler SensorHotSpotPressed;

        public string ControlAppName { get; set; }
        public Color ControlBackColor { get; set; } = Color.White;
        public Color ControlPenColor { get; set; } = Color.Blue;
        /// <summary>
        /// ControlRectColor, ControlMirrorDisplay, DisplayRotation and DisplayScrollSpeed are only
        /// stored in this stub and never change what is shown, unlike in the library's control.
        /// </summary>
        public Color ControlRectColor { get; set; } = Color.White;
        public int ControlPenWidth { get; set; }
        public MirrorMode ControlMirrorDisplay { get; set; }
        public bool DeviceLedDefaultFlag { get; set; }
        public int DisplayRotation { get; set; }
        public int DisplayScrollSpeed { get; set; }

        public STPadLibControl()
        {
            DoubleBuffered = true;
        }

        public void ControlSetSTPadLib(STPadLib lib)
        {
            mLib = lib;
            lib.DeviceDisconnected += (s, e) => DeviceDisconnected?.Invoke(s, e);
            lib.SensorHotSpotPressed += (s, e) => SensorHotSpotPressed?.Invoke(s, e);
            lib.DisplayChanged += (s, e) => Invalidate();
        }

        public void SignatureStart()
        {
            mLib.SignatureStart();
        }

        Point ToPad(Point p)
        {
            return new Point(p.X * mLib.DisplayWidth / Math.Max(1, Width), p.Y * mLib.DisplayHeight / Math.Max(1, Height));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (mLib == null || mLib.Display == null)
                return;
            Point p = ToPad(e.Location);
            if (!mLib.PressAt(p.X, p.Y))
                mLib.AddPoint(p.X, p.Y, 512);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mLib != null && mLib.Display != null && e.Button == MouseButtons.Left)
            {
                Point p = ToPad(e.Location);
                mLib.AddPoint(p.X, p.Y, 512);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (mLib != null && mLib.Display != null)
                mLib.AddPoint(0, 0, 0);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(ControlBackColor);
            if (mLib == null || mLib.Display == null)
                return;
            e.Graphics.DrawImage(mLib.Display, 0, 0, Width, Height);
            float sx = (float)Width / mLib.DisplayWidth, sy = (float)Height / mLib.DisplayHeight;
            using (var pen = new Pen(ControlPenColor, Math.Max(1, ControlPenWidth)))
                foreach (var stroke in STPadLib.Strokes(mLib.Points))
                    if (stroke.Count > 1)
                        e.Graphics.DrawLines(pen, stroke.Select(p => new PointF(p[0] * sx, p[1] * sy)).ToArray());
        }
    }
}
