/*
 * Converts a GDI+ Bitmap to a WPF BitmapImage by encoding it as PNG into a memory stream and
 * decoding that stream.
 */
using System.Drawing;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing.Imaging;

namespace WelraTro.Controls.Configuration
{
    public static class BitmapConverter
    {
        public static BitmapImage ToBitmapImage(this Bitmap bitmap)
        {

            using (var memory = new MemoryStream())
            {

                bitmap.Save(memory, ImageFormat.Png);
                // Rewind so the decoder reads the PNG from its first byte.
                memory.Position = 0;



                var bitmapImage = new BitmapImage();

                bitmapImage.BeginInit();

                bitmapImage.StreamSource = memory;

                // OnLoad decodes everything during EndInit, so the image stays valid after the
                // using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                bitmapImage.EndInit();



                return bitmapImage;

            }

        }
    }

}
