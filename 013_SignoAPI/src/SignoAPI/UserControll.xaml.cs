using System.Linq;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents.Serialization;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace SignoAPI
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : Window
    {
        public byte[] bitmapBytes;
        public byte[] gifData;
        public byte[] inkData;
        public byte[] data;
        /// <summary>
        /// Gets signature in SignatureImage of type byte[]
        /// </summary>
        public byte[] SignatureDataImage { get; set; }
        /// <summary>
        /// gets signature as image
        /// </summary>
        public System.Drawing.Image image { get; set; }
        System.Windows.Controls.InkCanvas inkCanvas1 = new System.Windows.Controls.InkCanvas();
        System.Windows.Controls.InkPresenter presenter1 = new System.Windows.Controls.InkPresenter();
        System.Windows.Ink.DrawingAttributes inkDA = new System.Windows.Ink.DrawingAttributes();
        /// <summary>
        /// Creates the signing window and sets up the ink drawing attributes
        /// </summary>
        public UserControl1()
        {
            InitializeComponent();

            inkDA.Width = 2;
            inkDA.Height = 2;
            inkDA.Color = System.Windows.Media.Colors.Blue;
            inkDA.StylusTip = StylusTip.Ellipse;
        }

        /// <summary>
        /// Stores the PNG in bitmapBytes before closing, so the caller can read it after the window
        /// is gone.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bitmapBytes = SignatureToByeArr();
            this.Close();
        }
        /// <summary>
        /// Converts signature to array of bytes
        /// </summary>
        /// <returns>signature as PNG image in array of bytes</returns>
        public byte[] SignatureToByeArr()
        {
            // The size comes from the laid-out control. A zero width or height makes the
            // RenderTargetBitmap constructor throw, and the int casts below truncate fractional
            // sizes.
            Rect bounds = new Rect(ic.RenderSize);
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // Drawing ic through a VisualBrush into a fresh visual puts it at the origin, so
                // its position in the window does not offset or crop the image.
                dc.DrawRectangle(new VisualBrush(ic), null, bounds);
            }

            // At 96 dpi one pixel matches one device-independent unit of the control's size.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96, PixelFormats.Default);
            rtb.Render(dv);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                bitmapBytes = ms.ToArray();
                
            }
            return bitmapBytes;
        }
        /// <summary>
        /// Clears the signature from canvas
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Removes only the strokes; bitmapBytes keeps whatever was saved before.
            ic.Strokes.Clear();
        }
        /// <summary>
        /// Closes the canvas for signing
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
