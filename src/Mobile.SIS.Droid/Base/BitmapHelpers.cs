/*
 * Shrinks image files in two ways. LoadAndResizeBitmap decodes a reduced copy into memory and
 * leaves the file unchanged. ScaledBitmap rewrites the file itself as a smaller JPEG. Both methods
 * work only from a file path.
 */
using System;
using System.IO;

using Android.Graphics;

namespace Mobile.SIS.Droid.Base
{
    public static class BitmapHelpers
    {
        /// <summary>
        /// Carga la imagen reducida al tamaño pedido
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(string fileName, int width, int height)
        {
            // The first decode only reads the image size into options, so the full image is never
            // loaded just to learn its dimensions.
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(fileName, options);

            int outHeight = options.OutHeight;
            int outWidth = options.OutWidth;
            int inSampleSize = 1;

            if (outHeight > height || outWidth > width)
            {
                // The divisor comes from the shorter side. A 4000x3000 picture asked for at
                // 800x600 is landscape, so 3000 / 600 gives a sample size of 5, and integer
                // division drops any remainder.
                inSampleSize = outWidth > outHeight ? outHeight / height : outWidth / width;
            }

            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeFile(fileName, options);
        }

        /// <summary>
        /// Reduce la imagen mayor al tamaño pedido y la guarda como JPEG
        /// </summary>
        public static void ScaledBitmap(string fileName, int width, int height)
        {
            // The file must decode. Otherwise bitmap is null and reading its Width throws.
            Bitmap bitmap = BitmapFactory.DecodeFile(fileName);

            if (bitmap.Width > width || bitmap.Height > height)
            {
                // Taking the smaller ratio keeps the aspect ratio and fits both limits. For
                // example, 2000x1000 into 800x800 gives min(0.4, 0.8) = 0.4, so the result is
                // 800x400.
                float escala = Math.Min((float)width / bitmap.Width, (float)height / bitmap.Height);
                Bitmap escalado = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * escala), (int)(bitmap.Height * escala), true);

                // FileMode.Create truncates the original file, so it is replaced in place by JPEG
                // data at quality 90 whatever its earlier format was. Images already within the
                // limits are left untouched.
                using (FileStream stream = new FileStream(fileName, FileMode.Create))
                {
                    escalado.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                }
            }
        }
    }
}
