/*
 * Blurs a bitmap with a box filter whose window is 2 × radius + 1 pixels, clamped at the edges.
 * The horizontal pass writes row averages into separate red, green and blue arrays, and the
 * vertical pass averages those columns back into the pixel buffer. Both passes keep a running sum,
 * so the cost does not grow with the radius. Alpha is dropped and the result is opaque RGB565.
 */
using System;
using Android.Graphics;

namespace Lorratix.BlurImage
{
    public class StackBlur
    {
        /// <summary>
        /// A radius below 1 throws; larger radii only widen the window.
        /// </summary>
        public Bitmap GetBlurredBitmap(Bitmap original, int radius)
        {
            if (radius < 1)
            {
                throw new ArgumentOutOfRangeException("radius", "Radius must be > =1.");
            }

            int width = original.Width;
            int height = original.Height;
            int lastColumn = width - 1;
            int lastRow = height - 1;
            int pixelCount = width * height;
            // Window length; radius 2 gives 5.
            int divisor = radius + radius + 1;

            int[] reds = new int[pixelCount];
            int[] greens = new int[pixelCount];
            int[] blues = new int[pixelCount];
            int redSum, greenSum, blueSum, x, y, i, nextPixel, previousPixel;
            // Sized to the longer side so the same index arrays serve both the row and the column
            // pass.
            int[] nextIndexes = new int[Math.Max(width, height)];
            int[] previousIndexes = new int[Math.Max(width, height)];

            // A window sum is at most 255 × divisor, so the table covers every sum. With radius 1,
            // the table has 768 entries and a sum of 765 maps to 255.
            int[] divideTable = new int[256 * divisor];
            for (i = 0; i < 256 * divisor; i++)
            {
                divideTable[i] = i / divisor;
            }

            int[] pixels = new int[pixelCount];
            original.GetPixels(pixels, 0, width, 0, 0, width, height);

            int rowOffset = 0;
            int index = 0;

            for (y = 0; y < height; y++)
            {
                redSum = 0;
                greenSum = 0;
                blueSum = 0;
                // Seeds the window with the edge pixel repeated; indexes below 0 clamp to column
                // 0, so the first pixel counts radius + 1 times.
                for (i = -radius; i <= radius; i++)
                {
                    int pixel = pixels[index + Math.Min(lastColumn, Math.Max(i, 0))];
                    redSum += (pixel & 0xff0000) >> 16;
                    greenSum += (pixel & 0x00ff00) >> 8;
                    blueSum += pixel & 0x0000ff;
                }
                for (x = 0; x < width; x++)
                {
                    reds[index] = divideTable[redSum];
                    greens[index] = divideTable[greenSum];
                    blues[index] = divideTable[blueSum];

                    // The entering and leaving columns depend only on x, so they are computed in
                    // the first row and reused for every row.
                    if (y == 0)
                    {
                        nextIndexes[x] = Math.Min(x + radius + 1, lastColumn);
                        previousIndexes[x] = Math.Max(x - radius, 0);
                    }
                    nextPixel = pixels[rowOffset + nextIndexes[x]];
                    previousPixel = pixels[rowOffset + previousIndexes[x]];

                    // Slides the window by adding the pixel that enters on the right and
                    // subtracting the one that leaves on the left.
                    redSum += ((nextPixel & 0xff0000) - (previousPixel & 0xff0000)) >> 16;
                    greenSum += ((nextPixel & 0x00ff00) - (previousPixel & 0x00ff00)) >> 8;
                    blueSum += (nextPixel & 0x0000ff) - (previousPixel & 0x0000ff);
                    index++;
                }
                rowOffset += width;
            }

            for (x = 0; x < width; x++)
            {
                redSum = 0;
                greenSum = 0;
                blueSum = 0;
                // Starts radius rows above the top, with each row clamped to the first one,
                // mirroring the horizontal seeding.
                int offset = -radius * width;
                for (i = -radius; i <= radius; i++)
                {
                    index = Math.Min(lastRow * width, Math.Max(0, offset)) + x;
                    redSum += reds[index];
                    greenSum += greens[index];
                    blueSum += blues[index];
                    offset += width;
                }
                index = x;
                for (y = 0; y < height; y++)
                {
                    // Alpha is forced to fully opaque.
                    pixels[index] = (int)(0xff000000L | divideTable[redSum] << 16 | divideTable[greenSum] << 8 | divideTable[blueSum]);

                    if (x == 0)
                    {
                        nextIndexes[y] = Math.Min(y + radius + 1, lastRow) * width;
                        previousIndexes[y] = Math.Max(y - radius, 0) * width;
                    }
                    nextPixel = x + nextIndexes[y];
                    previousPixel = x + previousIndexes[y];

                    redSum += reds[nextPixel] - reds[previousPixel];
                    greenSum += greens[nextPixel] - greens[previousPixel];
                    blueSum += blues[nextPixel] - blues[previousPixel];
                    index += width;
                }
            }

            // RGB565 keeps 5 or 6 bits per channel, so the averaged colors lose precision.
            return Bitmap.CreateBitmap(pixels, width, height, Bitmap.Config.Rgb565);
        }
    }
}
