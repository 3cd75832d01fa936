/*
 * Approximates each square box of an 8-bit image by a linear gradient and stores it as three
 * bytes: angle, start value and end value. EncodeImageR8 cuts the frame, sized by
 * TUSBSerialThermal.Width and Height, into boxes row by row and passes each box to CompressBox.
 * CompressBox tries angles 0, 45, 90 and 135, reads the endpoint values with
 * GetMinAndMaxInBoxAtAngle, renders each candidate with CreateImageBoxWidthGradient and keeps the
 * one closest by Euclidean distance. DecompressImage_R8 walks the triples in the same order and
 * renders the boxes back. Boxes are indexed [x, y] throughout, with x being the column.
 */
using System;

namespace USBSerialThermal.Encoding
{
    [Obsolete]
    class TCodecR8
    {
        public static void EncodeImageR8(byte[] rawImage, int BoxSize, out byte[] cmprsImage, out int compLength)
        {
            int imgW = TUSBSerialThermal.Width;
            int imgH = TUSBSerialThermal.Height;

            // Integer division means pixels to the right of or below the last whole box are not
            // encoded.
            int boxHCount = imgW / BoxSize;
            int boxVCount = imgH / BoxSize;

            // Three bytes per box: for example, a 160 by 120 frame with BoxSize 8 has 300 boxes
            // and gives 900 bytes.
            compLength = (imgW * imgH / (BoxSize * BoxSize)) * 3;
            cmprsImage = new byte[compLength];
            int globalIndex = 0;

            for (int v = 0; v < boxVCount; v++)
            {
                for (int h = 0; h < boxHCount; h++)
                {
                    byte[,] box = new byte[BoxSize, BoxSize];
                    for (int i = 0; i < BoxSize; i++)
                    {
                        for (int j = 0; j < BoxSize; j++)
                        {
                            // j runs across columns and i runs down rows, so the box is filled as
                            // box[column, row], the same layout CreateImageBoxWidthGradient
                            // produces.
                            int boxOffset = (h * (BoxSize)) + j;
                            int index = ((v * BoxSize) + i) * imgW + boxOffset;
                            box[j, i] = rawImage[index];
                        }
                    }

                    var fBox = CompressBox(box, BoxSize);
                    Array.Copy(fBox, 0, cmprsImage, globalIndex, fBox.Length);
                    // Triples follow box order, left to right and then top to bottom, and the
                    // decoder places boxes in exactly that order.
                    globalIndex += fBox.Length;
                }
            }
        }

        /// <summary>
        /// Expects data to be a whole number of three-byte triples in the order EncodeImageR8
        /// writes them; a trailing partial triple would index past the array.
        /// </summary>
        public static byte[] DecompressImage_R8(byte[] data, int width, int height, int BoxSize)
        {
            byte[] img = new byte[width * height];

            int currH = 0;
            int currV = 0;

            for (int i = 0; i < data.Length; i += 3)
            {
                var angle = data[i];
                var from = data[i + 1];
                var to = data[i + 2];

                byte[,] box = CreateImageBoxWidthGradient(BoxSize, angle, from, to);

                for (int j = 0; j < BoxSize; j++)
                {
                    for (int k = 0; k < BoxSize; k++)
                    {
                        var boxOffset = (currH * BoxSize) + k;
                        var index = ((currV * BoxSize) + j) * width + boxOffset;
                        img[index] = box[k, j];
                    }
                }

                currH++;
                // Wraps to the next box row after width / BoxSize boxes, matching the encoder's
                // horizontal box count.
                if (currH >= (width / BoxSize))
                {
                    currH = 0;
                    currV++;
                }
            }

            return img;
        }

        /// <summary>
        /// Returns {angle, from, to} for the best-fitting gradient; a tie keeps the earlier angle
        /// because the comparison is strict.
        /// </summary>
        public static byte[] CompressBox(byte[,] box, int boxSize)
        {
            float minInacuracity = float.MaxValue;

            byte[] fBox = new byte[3];

            // A byte counter stepping by 45 yields 0, 45, 90 and 135, then stops at 180.
            for (byte angle = 0; angle < 180; angle += 45)
            {
                byte min, max;
                GetMinAndMaxInBoxAtAngle(box, boxSize, angle, out min, out max);
                var tstBox = TCodecR8.CreateImageBoxWidthGradient(boxSize, angle, min, max);
                var Error = (float)TCodecR8.CompareBoxImages(box, tstBox, boxSize);
                if (Error < minInacuracity)
                {
                    minInacuracity = Error;
                    fBox[0] = angle;
                    fBox[1] = min;
                    fBox[2] = max;
                }
            }

            return fBox;
        }

        /// <summary>
        /// Chooses where the gradient starts and ends: for 0 and 90 the averages of the first and
        /// last column or row, and for 45 and 135 the two corner pixels that
        /// CreateImageBoxWidthGradient maps to from and to. Despite the names, min can exceed max,
        /// which gives a falling gradient. Any other angle returns 0 and 255.
        /// </summary>
        private static void GetMinAndMaxInBoxAtAngle(byte[,] box, int boxSize, byte angle, out byte min, out byte max)
        {
            min = 0;
            max = 255;

            int minSum = 0;
            int maxSum = 0;

            switch (angle)
            {
                case 0:
                    for (int y = 0; y < boxSize; y++)
                    {
                        minSum += box[0, y];
                        maxSum += box[boxSize - 1,  y];
                    }
                    min = (byte)(minSum / boxSize);
                    max = (byte)(maxSum / boxSize);
                    break;
                case 45:
                    min = box[0, 0];
                    max = box[boxSize - 1, boxSize - 1];
                    break;
                case 90:
                    for (int x = 0; x < boxSize; x++)
                    {
                        minSum += box[x, 0];
                        maxSum += box[x, boxSize - 1];
                    }
                    min = (byte)(minSum / boxSize);
                    max = (byte)(maxSum / boxSize);
                    break;
                case 135:
                    min = box[0, boxSize - 1];
                    max = box[boxSize - 1, 0];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a boxSize-square gradient running from from to to. Example: boxSize 8, from 10
        /// and to 80 give deltaPerPix 10, so angle 0 makes columns of 10, 20, ..., 80. The byte
        /// cast truncates each value, and an unknown angle leaves the box all zero.
        /// </summary>
        public static byte[,] CreateImageBoxWidthGradient(int boxSize, byte angle, byte from, byte to)
        {
            byte[,] tstBox = new byte[boxSize, boxSize];
            float deltaPerPix = (to - from) / (boxSize - 1f);
            float cbPix;
            switch (angle)
            {
                case 0:
                    for (int x = 0; x < boxSize; x++)
                    {
                        byte value = (byte)(from + deltaPerPix * x);
                        for (int i = 0; i < boxSize; i++)
                        {
                            tstBox[x, i] = value;
                        }
                    }
                    break;
                case 45:
                    cbPix = from;
                    // Halving the step makes the diagonal value(x, y) = from + (x + y) * delta /
                    // 2, so in the example the far corner (7, 7) still reaches 80.
                    deltaPerPix /= 2;
                    for (int x = 0; x < boxSize; x++)
                    {
                        for (int y = 0; y < boxSize; y++)
                        {
                            tstBox[x, y] = (byte)cbPix;
                            cbPix += deltaPerPix;
                        }
                        // The inner loop added boxSize steps to cbPix; taking back boxSize - 1 of
                        // them leaves it one step above the previous column's start.
                        cbPix -= (boxSize - 1) * deltaPerPix;
                    }
                    break;
                case 90:
                    for (int y = 0; y < boxSize; y++)
                    {
                        byte value = (byte)(from + deltaPerPix * y);
                        for (int i = 0; i < boxSize; i++)
                        {
                            tstBox[i, y] = value;
                        }
                    }
                    break;
                case 135:
                    cbPix = from;
                    deltaPerPix /= 2;
                    for (int x = 0; x < boxSize; x++)
                    {
                        // y runs backwards, so (0, boxSize - 1) gets from and (boxSize - 1, 0)
                        // gets to.
                        for (int y = boxSize - 1; y >= 0; y--)
                        {
                            tstBox[x, y] = (byte)cbPix;
                            cbPix += deltaPerPix;
                        }
                        cbPix -= (boxSize - 1) * deltaPerPix;
                    }
                    break;
                default:
                    break;
            }

            return tstBox;
        }

        /// <summary>
        /// Scores with CalculateEuclideanDistance, where a lower value means a closer match.
        /// </summary>
        private static float CompareBoxImages(byte[,] box1, byte[,] box2, int boxSize)
        {
            return CalculateEuclideanDistance(box1, box2);
        }

        private static float CalculateMatrixSimilarity(byte[,] matrix1, byte[,] matrix2)
        {
            int size = matrix1.GetLength(0);
            double lhsSum = 0;
            double rhsSum = 0;
            double dotProduct = 0;

            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    double v1 = matrix1[x, y] / (double)255;
                    double v2 = matrix2[x,y] / (double)255;
                    lhsSum += v1;
                    rhsSum += v2;
                    dotProduct += v1 * v2;
                }
            }

            var lhsSqrt = Math.Sqrt(size * Math.Pow(lhsSum, 2));
            var rhsSqrt = Math.Sqrt(size * Math.Pow(rhsSum, 2));
            if (lhsSqrt == 0 || rhsSqrt == 0)
            {
                return 0;
            }
            return (float)((dotProduct / (lhsSqrt * rhsSqrt) + 1) / 2);
        }

        /// <summary>
        /// Returns the square root of the sum of squared pixel differences over a size-by-size
        /// area, with size taken from matrix1's first dimension; matrix2 must be at least that
        /// large.
        /// </summary>
        private static float CalculateEuclideanDistance(byte[,] matrix1, byte[,] matrix2)
        {
            int size = matrix1.GetLength(0);
            double sum = 0;

            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    double diff = matrix1[x, y] - matrix2[x, y];
                    sum += diff * diff;
                }
            }

            return (float)Math.Sqrt(sum);
        }
    }
}
