using System;
using System.IO;
using SkiaSharp;

namespace Xbp2NetService
{
    /// <summary>
    /// Recompresses an image file in place as a JPEG.
    /// </summary>
    public static class ImageService
    {
        /// <summary>
        /// Quality runs from 1 to 100. A file that is not an image throws OutOfMemoryException, as
        /// GDI+ does.
        /// </summary>
        public static void Compress(string fileName, int quality)
        {
            using (SKData content = SKData.CreateCopy(File.ReadAllBytes(fileName)))
            using (SKCodec codec = SKCodec.Create(content))
            {
                if (codec == null)
                {
                    throw new OutOfMemoryException("'" + fileName + "' is not an image.");
                }
                using (SKBitmap bitmap = SKBitmap.Decode(codec))
                using (SKData jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, quality))
                {
                    File.WriteAllBytes(fileName, jpeg.ToArray());
                }
            }
        }
    }
}
