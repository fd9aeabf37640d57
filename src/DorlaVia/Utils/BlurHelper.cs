/*
 * Blurs a readable Texture2D on the CPU by repeating a pair of one-dimensional box-averaging
 * passes. Blur copies the pixels out, then for each iteration runs BlurPass along rows and then
 * along columns, feeding each pass the previous pass's output. The result goes into a new texture,
 * and the source texture is never changed.
 */
using UnityEngine;

namespace DorlaVia.Utils
{
    public static class BlurHelper
    {
        /// <summary>
        /// Box blur: each iteration averages every pixel with its neighbours within radius, first
        /// along rows, then along columns. Returns a new texture; apply uploads its pixels.
        /// </summary>
        public static Texture2D Blur(Texture2D image, int radius, int iterations, bool apply)
        {
            int width = image.width;
            int height = image.height;
            Color[] pixels = image.GetPixels();

            // Zero iterations copy the pixels unchanged into the new texture; each extra iteration
            // widens and smooths the blur.
            for (int i = 0; i < iterations; i++)
            {
                pixels = BlurPass(pixels, width, height, radius, true);
                pixels = BlurPass(pixels, width, height, radius, false);
            }

            // Without apply, the pixels are set but not uploaded, so the caller calls Apply before
            // the texture is drawn.
            Texture2D result = new Texture2D(width, height, TextureFormat.RGB24, false);
            result.SetPixels(pixels);
            if (apply)
            {
                result.Apply();
            }
            return result;
        }

        private static Color[] BlurPass(Color[] source, int width, int height, int radius, bool horizontal)
        {
            // A separate output array is needed, because writing into source would mix
            // already-averaged values into later averages in the same pass.
            Color[] result = new Color[source.Length];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float r = 0f, g = 0f, b = 0f, a = 0f;
                    int count = 0;
                    // Neighbours outside the image are skipped and count tallies only those
                    // inside, so edge pixels average fewer samples: radius 2 at x = 0 averages x =
                    // 0, 1 and 2. The pixel itself (d = 0) is always included, so count is never
                    // zero for a radius of zero or more.
                    for (int d = -radius; d <= radius; d++)
                    {
                        int sx = horizontal ? x + d : x;
                        int sy = horizontal ? y : y + d;
                        if (sx < 0 || sx >= width || sy < 0 || sy >= height)
                            continue;

                        Color c = source[sy * width + sx];
                        r += c.r;
                        g += c.g;
                        b += c.b;
                        a += c.a;
                        count++;
                    }
                    result[y * width + x] = new Color(r / count, g / count, b / count, a / count);
                }
            }
            return result;
        }
    }
}
