using System.Linq;

namespace Soarer
{
    /// <summary>
    /// Tells an image's format from its first bytes; the file name is not trusted.
    /// </summary>
    public static class ImageHelper
    {
        public enum ImageFormat
        {
            Unknown,
            Bitmap,
            Gif,
            Png,
            Jpeg,
            Tiff
        }

        private static bool StartsWith(byte[] header, params byte[] signature)
        {
            return header != null && header.Length >= signature.Length && header.Take(signature.Length).SequenceEqual(signature);
        }

        /// <summary>
        /// Four bytes are enough to decide; a longer array, such as a whole file, is fine too.
        /// </summary>
        public static ImageFormat GetImageFormat(byte[] header)
        {
            if (StartsWith(header, 0x42, 0x4D)) return ImageFormat.Bitmap;                      // BM
            if (StartsWith(header, 0x47, 0x49, 0x46, 0x38)) return ImageFormat.Gif;              // GIF8
            if (StartsWith(header, 0x89, 0x50, 0x4E, 0x47)) return ImageFormat.Png;              // .PNG
            if (StartsWith(header, 0xFF, 0xD8, 0xFF)) return ImageFormat.Jpeg;                   // SOI and a marker
            if (StartsWith(header, 0x49, 0x49, 0x2A, 0x00) || StartsWith(header, 0x4D, 0x4D, 0x00, 0x2A)) return ImageFormat.Tiff;  // II*. or MM.*
            return ImageFormat.Unknown;
        }

        /// <summary>
        /// The usual extension with its dot, or "" for an unknown format.
        /// </summary>
        public static string GetExtension(ImageFormat format)
        {
            switch (format)
            {
                case ImageFormat.Bitmap: return ".bmp";
                case ImageFormat.Gif: return ".gif";
                case ImageFormat.Png: return ".png";
                case ImageFormat.Jpeg: return ".jpg";
                case ImageFormat.Tiff: return ".tif";
                default: return "";
            }
        }
    }
}
