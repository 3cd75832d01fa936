/*
 * Encodes an image box by box, storing each box after a one-byte tag. A box goes in as QUAD, a
 * quarter-size average from TEncodeQ4, when its dynamic range is under 24, and as RAW bytes
 * otherwise. DecodeImage reads the tags in the same left-to-right, top-to-bottom order. It also
 * renders R8_GRADIENT boxes, which are three bytes of angle, start and end drawn by TCodecR8,
 * although EncodeImage here writes only RAW and QUAD. Width, height and BoxSize are not stored, so
 * they must match on both sides.
 */
using System;

namespace USBSerialThermal.Encoding
{
    class TEncodeU1
    {
        /// <summary>
        /// These values are the tag bytes written before each box.
        /// </summary>
        private enum EEncodeSubboxType
        {
            RAW = 0,
            QUAD = 4,
            R8_GRADIENT = 8,
        }

        public static void EncodeImage(byte[] rawImage, int BoxSize, out byte[] cmprsImage, out int compLength)
        {
            int imgW = TUSBSerialThermal.Width;
            int imgH = TUSBSerialThermal.Height;

            int boxHCount = imgW / BoxSize;
            int boxVCount = imgH / BoxSize;

            compLength = 0;
            // The worst case is every box stored RAW at BoxSize² + 1 bytes; the buffer is trimmed
            // at the end.
            cmprsImage = new byte[rawImage.Length * 2];

            byte[] boxRaw           = new byte[BoxSize * BoxSize];
            byte[] boxSubEncoded    = new byte[BoxSize * BoxSize / 4];

            for (int v = 0; v < boxVCount; v++)
            {
                for (int h = 0; h < boxHCount; h++)
                {
                    byte currMin = 255;
                    byte currMax = 0;

                    Int32 boxIndex = 0;
                    for (int i = 0; i < BoxSize; i++)
                    {
                        for (int j = 0; j < BoxSize; j++)
                        {
                            int boxOffset = (h * (BoxSize)) + j;
                            int index = ((v * BoxSize) + i) * imgW + boxOffset;
                            var value = rawImage[index];
                            boxRaw[boxIndex] = value;
                            currMin = Math.Min(currMin, value);
                            currMax = Math.Max(currMax, value);
                            boxIndex++;
                        }
                    }

                    var DynRange = currMax - currMin;


                    // A range under 24 accepts the 2×2 averaging error; with BoxSize 8, such a box
                    // costs 1 + 16 = 17 bytes instead of 65.
                    if (DynRange < 24)
                    {
                        TEncodeQ4.EncodeBox(ref boxRaw, ref boxSubEncoded, BoxSize);

                        cmprsImage[compLength] = (byte)EEncodeSubboxType.QUAD;
                        Array.Copy(boxSubEncoded, 0, cmprsImage, compLength + 1, BoxSize * BoxSize / 4);
                        compLength += (BoxSize * BoxSize / 4 + 1);
                    }
                    else
                    {
                        int compIdx = 0;
                        for (int i = 0; i < BoxSize; i++)
                        {
                            for (int j = 0; j < BoxSize; j++)
                            {
                                // RAW bytes follow the tag in the row-major order in which boxRaw
                                // was filled.
                                cmprsImage[compLength + 1 + compIdx] = boxRaw[compIdx];
                                compIdx++;
                            }
                        }
                        cmprsImage[compLength] = (byte)EEncodeSubboxType.RAW;
                        compLength += (BoxSize * BoxSize + 1);
                    }
                }
            }

            Array.Resize(ref cmprsImage, compLength);
        }

        public static byte[] DecodeImage(byte[] data, int width, int height, int BoxSize)
        {
            byte[] img = new byte[width * height];

            int currH = 0;
            int currV = 0;
            int boxHCount = width / BoxSize;
            byte[] box = new byte[BoxSize * BoxSize];

            // The loop increment skips the tag and each branch adds its payload length; an unknown
            // tag consumes one byte and still advances the box position.
            for (int i = 0; i < data.Length; i++)
            {
                byte tag = data[i];

                if (tag == (byte)EEncodeSubboxType.RAW)
                {
                    Array.Copy(data, i + 1, box, 0, BoxSize * BoxSize);
                    i += BoxSize * BoxSize;

                    for (int j = 0; j < BoxSize; j++)
                    {
                        int index = (currV * BoxSize + j) * width + currH * BoxSize;
                        for (int k = 0; k < BoxSize; k++)
                        {
                            img[index + k] = box[k + j * BoxSize];
                        }
                    }
                }
                else if (tag == (byte)EEncodeSubboxType.QUAD)
                {
                    // Only the first quarter of box is refilled, and DecodeBox reads just those
                    // (BoxSize/2)² bytes.
                    Array.Copy(data, i + 1, box, 0, BoxSize * BoxSize / 4);
                    var parsed = TEncodeQ4.DecodeBox(box, BoxSize);
                    i += (BoxSize * BoxSize / 4);

                    for (int j = 0; j < BoxSize; j++)
                    {
                        for (int k = 0; k < BoxSize; k++)
                        {
                            int column = currH * BoxSize + k;
                            int index = (currV * BoxSize + j) * width + column;
                            // DecodeBox returns [x, y], so k, the column, comes first.
                            img[index] = parsed[k, j];
                        }
                    }
                }
                else if (tag == (byte)EEncodeSubboxType.R8_GRADIENT)
                {
                    var angle = data[i + 1];
                    var from = data[i + 2];
                    var to = data[i + 3];

                    // Uses the same [column, row] layout as the QUAD branch.
                    var parsed = TCodecR8.CreateImageBoxWidthGradient(BoxSize, angle, from, to);
                    i += 3;

                    for (int j = 0; j < BoxSize; j++)
                    {
                        for (int k = 0; k < BoxSize; k++)
                        {
                            int column = currH * BoxSize + k;
                            int index = (currV * BoxSize + j) * width + column;
                            img[index] = parsed[k, j];
                        }
                    }
                }

                currH++;
                if (currH >= boxHCount)
                {
                    currH = 0;
                    currV++;
                }
            }

            return img;
        }
    }
}
