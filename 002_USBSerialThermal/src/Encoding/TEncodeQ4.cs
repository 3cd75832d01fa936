/*
 * Halves an 8-bit image in each dimension by averaging 2×2 blocks, and restores it by bilinear
 * interpolation. EncodeImage and DecodeImage work on whole images. EncodeBox, DecodeBox and
 * DecodeBoxStraight do the same for a single box, as TEncodeU1 uses them for QUAD boxes. The
 * result is lossy, since each 2×2 block keeps only its truncated mean.
 */
using System.Text;

namespace USBSerialThermal.Encoding
{
    class TEncodeQ4
    {
        /// <summary>
        /// An odd width or height drops the last column or row. Example: pixels 10, 11, 12 and 14
        /// average to 47 / 4 = 11 by integer division.
        /// </summary>
        public static void EncodeImage(byte[] rawImage, int width, int height, out byte[] cmprsImage, out int compLength)
        {
            int decWidth = width / 2;
            int decHeight = height / 2;

            cmprsImage = new byte[decWidth * decHeight];
            for (int i = 0; i < decHeight; i++)
            {
                for (int j = 0; j < decWidth; j++)
                {
                    int left = j * 2;
                    int right = left + 1;
                    int top = i * 2;
                    int bottom = top + 1;
                    int combined = (rawImage[top * width + left] +
                                    rawImage[top * width + right] +
                                    rawImage[bottom * width + left] +
                                    rawImage[bottom * width + right]) / 4;

                    cmprsImage[(i * decWidth) + j] = (byte)combined;
                }
            }
            compLength = decWidth * decHeight;
        }

        /// <summary>
        /// The source grid is half the width and height of the image, as EncodeImage makes it.
        /// </summary>
        public static byte[] DecodeImage(byte[] data, int width, int height)
        {
            // Each output pixel maps to source position (j/2, i/2) and blends the four nearest
            // source cells.
            byte[] img = new byte[width * height];
            int srcW = width / 2;
            int srcH = height / 2;

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    float fx = j / 2.0f;
                    float fy = i / 2.0f;

                    // bottom left corner of interp window
                    int i1x = (j / 2);
                    int i2x = i1x + 1;
                    int i1y = (i / 2);
                    int i2y = i1y + 1;

                    // Clamping at the last source column and row keeps the window inside the grid;
                    // on the right and bottom edges the two corners coincide.
                    if (i2x >= srcW)
                        i2x = srcW - 1;

                    if (i2y >= srcH)
                        i2y = srcH - 1;

                    //offset in fx and fy:
                    float dx = (fx - i1x);
                    float dy = (fy - i1y);

                    // The four weights sum to 1, and the byte cast truncates the fraction.
                    byte res = (byte)(
                        (1f - dx) * (1f - dy) * (data[i1y * srcW + i1x]) +
                                dx * (1f - dy) * (data[i1y * srcW + i2x]) +
                        (1f - dx) * dy * (data[i2y * srcW + i1x]) +
                                dx * dy * (data[i2y * srcW + i2x]));

                    img[(i * width) + j] = res;
                }
            }

            return img;
        }
        #region specific encoding methods

        /// <summary>
        /// box is a flat row-major array of boxSize² bytes, and compressed receives (boxSize/2)²
        /// averages in the same row-major order; boxSize must be even.
        /// </summary>
        public static void EncodeBox(ref byte[] box, ref byte[] compressed, int boxSize)
        {
            int v = 0;
            for (int y = 0; y < boxSize; y += 2)
            {
                for (int x = 0; x < boxSize; x += 2)
                {
                    byte mergedValue =  (byte)
                        (
                            (box[x + (y * boxSize)]             +
                             box[x + 1 + (y * boxSize)]         +
                             box[x + ((y + 1) * boxSize)]       +
                             box[x + 1 + ((y + 1) * boxSize)])  / 4
                        );
                    compressed[v] = mergedValue;
                    v += 1;
                }
            }
        }

        /// <summary>
        /// Expands each value to a 2×2 block with no interpolation; the result is indexed [x, y],
        /// with x being the column.
        /// </summary>
        public static byte[,] DecodeBox(byte[] data, int boxSize)
        {
            byte[,] box = new byte[boxSize, boxSize];
            int v = 0;
            for (int y = 0; y < ((boxSize) / 2); y++)
            {
                for (int x = 0; x < ((boxSize) / 2); x++)
                {
                    byte value = data[v];

                    int xx = x * 2, yy = y * 2;
                    box[xx, yy] = value;
                    box[xx + 1, yy] = value;
                    box[xx, yy + 1] = value;
                    box[xx + 1, yy + 1] = value;
                    v++;
                }
            }
            return box;
        }

        /// <summary>
        /// Writes into a flat row-major data_out. The interpolating path is fixed to a 4×4 source
        /// and 8-wide output rows, so it matches boxSize 8 only; the other path follows boxSize.
        /// </summary>
        public static void DecodeBoxStraight(byte[] data_in, ref byte[] data_out, int boxSize, bool UseInterpolate)
        {
            if (UseInterpolate)
            {
                for (int i = 0; i < boxSize; i++)
                {
                    for (int j = 0; j < boxSize; j++)
                    {
                        float fx = j / 2.0f;
                        float fy = i / 2.0f;

                        // upper left corner of interp window
                        int i1x = (j / 2);
                        int i2x = i1x + 1;
                        int i1y = (i / 2);
                        int i2y = i1y + 1;

                        // Clamps to column 3, the last one in the 4-wide source grid.
                        if (i2x >= 4)
                            i2x = 3;

                        if (i2y >= 4)
                            i2y = 3;

                        //offset in fx and fy:
                        float dx = (fx - i1x);
                        float dy = (fy - i1y);

                        byte res = (byte)(
                            (1f - dx) * (1f - dy) * (data_in[i1y * 4 + i1x]) +
                                    dx * (1f - dy) * (data_in[i1y * 4 + i2x]) +
                            (1f - dx) * dy * (data_in[i2y * 4 + i1x]) +
                                    dx * dy * (data_in[i2y * 4 + i2x]));

                        data_out[(i * 8) + j] = res;
                    }
                }
            }
            else
            {
                int v = 0;
                for (int y = 0; y < (boxSize) / 2; y++)
                {
                    for (int x = 0; x < ((boxSize) / 2); x++)
                    {
                        byte value = data_in[v];

                        int xx = x * 2, yy = y * 2;

                        data_out[xx + yy * boxSize] = value;
                        data_out[xx + 1 + yy * boxSize] = value;
                        data_out[xx + (yy + 1) * boxSize] = value;
                        data_out[xx + 1 + (yy + 1) * boxSize] = value;

                        v++;
                    }
                }
            }
        }
        #endregion
    }
}
