/*
 * Holds image file extensions as dot-prefixed lowercase strings, plus a plain holder pairing an
 * XPS package resource with its source and destination URIs.
 */
namespace lorvoRa.wellatra
{
    public static class ImageType
    {
        public static string PNG = ".png";
        public static string JPG = ".jpg";
        public static string JPEG = ".jpeg";
        public static string TIF = ".tif";
        public static string TIFF = ".tiff";
        public static string WDP = ".wdp";
    }

    public class XpsDetails
    {
        public System.Windows.Xps.Packaging.XpsResource resource { get; set; }
        public System.Uri sourceURI { get; set; }
        public System.Uri destURI { get; set; }
    }
}
