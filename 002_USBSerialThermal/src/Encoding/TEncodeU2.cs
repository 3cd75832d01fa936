/*
 * Compresses a 216×152 grayscale frame box by box into a byte stream and decodes such streams back
 * into pixels. EncodeImage first measures each box's minimum and maximum to choose a packing:
 * 4-bit or 6-bit offsets from the box minimum, or raw bytes. It sums a fixed size estimate per box
 * and, while the sum exceeds MaxCompressedSize, moves whole classes of boxes to TEncodeQ4-based
 * packings in three successive stages. It then writes one record per box in row-major box order: a
 * method byte, usually the minimum, then the packed data. DecodeImage reads the records in that
 * same order, expands each into a box and places it with PutBox.
 */
using System;

namespace USBSerialThermal.Encoding
{
    internal class TEncodeU2
    {
        /// <summary>
        /// These values are written as the first byte of every box record, so encoder and decoder
        /// must agree on them; EncodeImage never produces SubBox or LineR8, and of those two only
        /// LineR8 is decoded.
        /// </summary>
        private enum EEncodeU2SubEncode
        {
            RAW = 0,
            SubBox = 1,
            CLR_L2 = 2,
            CLR_L3 = 3,
            Quadratic = 4,
            QuadraticUltra2 = 5,
            QuadraticUltra3 = 6,
            LineR8 = 8,
        }

        /// <summary>
        /// EncodeImage uses this frame geometry instead of taking it as parameters, so rawImage
        /// must hold at least 216*152 bytes laid out row by row.
        /// </summary>
        private const int ImageWidth = 216;
        private const int ImageHeight = 152;
        /// <summary>
        /// The summed per-box size estimate is compared against this budget to decide whether to
        /// move boxes to stronger packings.
        /// </summary>
        private const uint MaxCompressedSize = 22000;

        #region Кодирование

        /// <summary>
        /// Record sizes divide BoxSize*BoxSize by 2, 4, 8 and 16, so BoxSize is expected to be a
        /// multiple of 4. Pixels right of or below the last whole box are not encoded; e.g. BoxSize
        /// 16 gives 13×9 boxes covering 208×144 pixels.
        /// </summary>
        public static void EncodeImage(byte[] rawImage, int BoxSize, out byte[] cmprsImage, out int compLength)
        {
            int boxesX = ImageWidth / BoxSize;
            int boxesY = ImageHeight / BoxSize;
            compLength = 0;
            // Twice the raw size leaves room for the largest output, raw pixels plus one header
            // byte per box (33345 bytes for BoxSize 8); the array is trimmed to compLength at the
            // end.
            cmprsImage = new byte[rawImage.Length * 2];
            byte[] box = new byte[BoxSize * BoxSize];
            byte[] compressedBox = new byte[BoxSize * BoxSize];
            // Both arrays are filled in the first pass and read in the second, so each box's
            // minimum is found once while its method may still change in between.
            EEncodeU2SubEncode[] methods = new EEncodeU2SubEncode[boxesX * boxesY];
            byte[] mins = new byte[boxesX * boxesY];
            uint totalSize = 0;

            // Выбор метода сжатия для каждого блока по разбросу значений
            for (int boxY = 0; boxY < boxesY; boxY++)
            {
                for (int boxX = 0; boxX < boxesX; boxX++)
                {
                    byte min = byte.MaxValue;
                    byte max = 0;
                    for (int y = 0; y < BoxSize; y++)
                    {
                        for (int x = 0; x < BoxSize; x++)
                        {
                            // Maps pixel (x, y) of box (boxX, boxY) to its row-major frame index;
                            // e.g. BoxSize 8, box (2, 1), pixel (3, 4): (8 + 4) * 216 + 16 + 3 =
                            // 2611.
                            int pos = (boxY * BoxSize + y) * ImageWidth + boxX * BoxSize + x;
                            byte val = rawImage[pos];
                            min = Math.Min(min, val);
                            max = Math.Max(max, val);
                        }
                    }
                    // Since max >= min the byte subtraction cannot wrap; a range under 16 lets
                    // every offset from min fit in 4 bits, and a range under 64 in 6 bits.
                    byte range = (byte)(max - min);
                    int index = boxX + boxY * boxesX;
                    mins[index] = min;
                    if (range < 16)
                    {
                        methods[index] = EEncodeU2SubEncode.CLR_L2;
                        // The added sizes are fixed numbers that do not depend on BoxSize; with
                        // BoxSize 8, 513 boxes that are all RAW sum to 33345, over budget, while
                        // all CLR_L2 sum to 16929, under it.
                        totalSize += 33;
                    }
                    else if (range < 64)
                    {
                        methods[index] = EEncodeU2SubEncode.CLR_L3;
                        totalSize += 49;
                    }
                    else
                    {
                        methods[index] = EEncodeU2SubEncode.RAW;
                        totalSize += 65;
                    }
                }
            }

            // Если результат слишком велик, переходим на более сильное сжатие
            if (totalSize > MaxCompressedSize)
            {
                for (int i = 0; i < boxesX * boxesY; i++)
                {
                    if (methods[i] == EEncodeU2SubEncode.CLR_L2)
                    {
                        methods[i] = EEncodeU2SubEncode.QuadraticUltra2;
                        totalSize = totalSize - 33 + 10;
                    }
                }
            }
            if (totalSize > MaxCompressedSize)
            {
                for (int i = 0; i < boxesX * boxesY; i++)
                {
                    if (methods[i] == EEncodeU2SubEncode.CLR_L3)
                    {
                        methods[i] = EEncodeU2SubEncode.QuadraticUltra3;
                        totalSize = totalSize - 49 + 14;
                    }
                }
            }
            if (totalSize > MaxCompressedSize)
            {
                for (int i = 0; i < boxesX * boxesY; i++)
                {
                    if (methods[i] == EEncodeU2SubEncode.RAW)
                    {
                        methods[i] = EEncodeU2SubEncode.Quadratic;
                        totalSize = totalSize - 65 + 14;
                    }
                }
            }

            // The second pass gathers each box into the shared box buffer in row-major order and
            // appends its record; this box order must match the way DecodeImage advances boxX and
            // boxY.
            for (int boxY = 0; boxY < boxesY; boxY++)
            {
                for (int boxX = 0; boxX < boxesX; boxX++)
                {
                    int n = 0;
                    for (int y = 0; y < BoxSize; y++)
                    {
                        for (int x = 0; x < BoxSize; x++)
                        {
                            int pos = (boxY * BoxSize + y) * ImageWidth + boxX * BoxSize + x;
                            box[n] = rawImage[pos];
                            n++;
                        }
                    }
                    int index = boxX + boxY * boxesX;
                    byte min = mins[index];
                    switch (methods[index])
                    {
                        case EEncodeU2SubEncode.CLR_L2:
                            EncodeBox_CLR_L2(ref box, ref compressedBox, ref cmprsImage, ref compLength, BoxSize, min);
                            break;
                        case EEncodeU2SubEncode.CLR_L3:
                            EncodeBox_CLR_L3(ref box, ref compressedBox, ref cmprsImage, ref compLength, BoxSize, min);
                            break;
                        case EEncodeU2SubEncode.Quadratic:
                            EncodeBox_Quadratic(ref box, ref compressedBox, ref cmprsImage, ref compLength, BoxSize, min);
                            break;
                        case EEncodeU2SubEncode.QuadraticUltra2:
                            EncodeBox_QuadraticUltra2(ref box, ref compressedBox, ref cmprsImage, ref compLength, BoxSize, min);
                            break;
                        case EEncodeU2SubEncode.QuadraticUltra3:
                            EncodeBox_QuadraticUltra3(ref box, ref compressedBox, ref cmprsImage, ref compLength, BoxSize, min);
                            break;
                        default:
                            EncodeBox_RAW(ref box, ref compressedBox, ref cmprsImage, ref compLength, BoxSize, min);
                            break;
                    }
                }
            }
            // Trims the buffer to the bytes actually written, so the returned array's length
            // equals compLength.
            Array.Resize(ref cmprsImage, compLength);
        }

        /// <summary>
        /// Each output byte holds two offsets from min, the first in the high nibble; e.g. min 100
        /// with pixels 103 and 110 gives 0x3A. The record is the method byte, min, then
        /// BoxSize*BoxSize/2 packed bytes, and compLength moves past it for the next box.
        /// </summary>
        private static void EncodeBox_CLR_L2(ref byte[] box, ref byte[] compressed_box, ref byte[] cmprsImage, ref int compLength, int BoxSize, byte min)
        {
            for (int i = 0; i < BoxSize * BoxSize; i += 2)
            {
                byte first = (byte)(box[i] - min);
                byte second = (byte)(box[i + 1] - min);
                compressed_box[i / 2] = (byte)((first << 4) + second);
            }
            cmprsImage[compLength] = (byte)EEncodeU2SubEncode.CLR_L2;
            cmprsImage[compLength + 1] = min;
            Array.Copy(compressed_box, 0, cmprsImage, compLength + 2, BoxSize * BoxSize / 2);
            compLength += BoxSize * BoxSize / 2 + 2;
        }

        /// <summary>
        /// Packs four 6-bit offsets into three bytes, high bits first. The int results are
        /// truncated to byte, so v1&lt;&lt;4 and v2&lt;&lt;6 keep only the low bits of v1 and v2;
        /// e.g. offsets 5, 40, 17, 63 become 22, 132, 127.
        /// </summary>
        private static void EncodeBox_CLR_L3(ref byte[] box, ref byte[] compressed_box, ref byte[] cmprsImage, ref int compLength, int BoxSize, byte min)
        {
            int outPos = 0;
            for (int i = 0; i < BoxSize * BoxSize; i += 4)
            {
                byte v0 = (byte)(box[i] - min);
                byte v1 = (byte)(box[i + 1] - min);
                byte v2 = (byte)(box[i + 2] - min);
                byte v3 = (byte)(box[i + 3] - min);
                compressed_box[outPos] = (byte)((v0 << 2) + (v1 >> 4));
                compressed_box[outPos + 1] = (byte)((v1 << 4) + (v2 >> 2));
                compressed_box[outPos + 2] = (byte)((v2 << 6) + v3);
                outPos += 3;
            }
            cmprsImage[compLength] = (byte)EEncodeU2SubEncode.CLR_L3;
            cmprsImage[compLength + 1] = min;
            Array.Copy(compressed_box, 0, cmprsImage, compLength + 2, BoxSize * BoxSize * 3 / 4);
            compLength += BoxSize * BoxSize * 3 / 4 + 2;
        }

        /// <summary>
        /// Relies on TEncodeQ4.EncodeBox leaving BoxSize*BoxSize/4 bytes in compressed_box; the
        /// record has no min byte, so its header is one byte.
        /// </summary>
        private static void EncodeBox_Quadratic(ref byte[] box, ref byte[] compressed_box, ref byte[] cmprsImage, ref int compLength, int BoxSize, byte min)
        {
            TEncodeQ4.EncodeBox(ref box, ref compressed_box, BoxSize);
            cmprsImage[compLength] = (byte)EEncodeU2SubEncode.Quadratic;
            Array.Copy(compressed_box, 0, cmprsImage, compLength + 1, BoxSize * BoxSize / 4);
            compLength += BoxSize * BoxSize / 4 + 1;
        }

        /// <summary>
        /// Packs the TEncodeQ4 output, not the pixels, as 4-bit offsets from the pixel minimum. The
        /// loop writes index i/2 only after reading i and i+1, so packing in place never overwrites
        /// a byte not yet read.
        /// </summary>
        private static void EncodeBox_QuadraticUltra2(ref byte[] box, ref byte[] compressed_box, ref byte[] cmprsImage, ref int compLength, int BoxSize, byte min)
        {
            TEncodeQ4.EncodeBox(ref box, ref compressed_box, BoxSize);
            for (int i = 0; i < BoxSize * BoxSize / 4; i += 2)
            {
                byte first = (byte)(compressed_box[i] - min);
                byte second = (byte)(compressed_box[i + 1] - min);
                compressed_box[i / 2] = (byte)((first << 4) + second);
            }
            cmprsImage[compLength] = (byte)EEncodeU2SubEncode.QuadraticUltra2;
            cmprsImage[compLength + 1] = min;
            Array.Copy(compressed_box, 0, cmprsImage, compLength + 2, BoxSize * BoxSize / 8);
            compLength += BoxSize * BoxSize / 8 + 2;
        }

        /// <summary>
        /// Uses the same 6-bit packing as CLR_L3 but over the quarter-size TEncodeQ4 output, giving
        /// BoxSize*BoxSize*3/16 bytes (12 for BoxSize 8). outPos stays at three quarters of i,
        /// behind the reads, so the in-place packing holds.
        /// </summary>
        private static void EncodeBox_QuadraticUltra3(ref byte[] box, ref byte[] compressed_box, ref byte[] cmprsImage, ref int compLength, int BoxSize, byte min)
        {
            TEncodeQ4.EncodeBox(ref box, ref compressed_box, BoxSize);
            int outPos = 0;
            for (int i = 0; i < BoxSize * BoxSize / 4; i += 4)
            {
                byte v0 = (byte)(compressed_box[i] - min);
                byte v1 = (byte)(compressed_box[i + 1] - min);
                byte v2 = (byte)(compressed_box[i + 2] - min);
                byte v3 = (byte)(compressed_box[i + 3] - min);
                compressed_box[outPos] = (byte)((v0 << 2) + (v1 >> 4));
                compressed_box[outPos + 1] = (byte)((v1 << 4) + (v2 >> 2));
                compressed_box[outPos + 2] = (byte)((v2 << 6) + v3);
                outPos += 3;
            }
            cmprsImage[compLength] = (byte)EEncodeU2SubEncode.QuadraticUltra3;
            cmprsImage[compLength + 1] = min;
            Array.Copy(compressed_box, 0, cmprsImage, compLength + 2, BoxSize * BoxSize * 3 / 16);
            compLength += BoxSize * BoxSize * 3 / 16 + 2;
        }

        /// <summary>
        /// The header byte is written before compLength moves, so the record is still the method
        /// byte followed by BoxSize*BoxSize raw values; min is not stored.
        /// </summary>
        private static void EncodeBox_RAW(ref byte[] box, ref byte[] compressed_box, ref byte[] cmprsImage, ref int compLength, int BoxSize, byte min)
        {
            for (int i = 0; i < BoxSize * BoxSize; i++)
            {
                cmprsImage[compLength + 1 + i] = box[i];
            }
            cmprsImage[compLength] = (byte)EEncodeU2SubEncode.RAW;
            compLength += BoxSize * BoxSize + 1;
        }

        #endregion

        #region Декодирование

        /// <summary>
        /// Walks the stream record by record. At the end of each case pos points at the record's
        /// last byte, so the loop's pos++ lands on the next method byte. Rows hold width/BoxSize
        /// boxes, height only sizes the output, and areas not covered by whole boxes stay 0.
        /// </summary>
        public static byte[] DecodeImage(byte[] data, int width, int height, int BoxSize)
        {
            byte[] image = new byte[width * height];
            int boxX = 0;
            int boxY = 0;
            int boxesX = width / BoxSize;
            byte[] source = new byte[BoxSize * BoxSize];
            byte[] result = new byte[BoxSize * BoxSize];

            for (int pos = 0; pos < data.Length; pos++)
            {
                EEncodeU2SubEncode method = (EEncodeU2SubEncode)data[pos];
                switch (method)
                {
                    case EEncodeU2SubEncode.RAW:
                        {
                            Array.Copy(data, pos + 1, source, 0, BoxSize * BoxSize);
                            // E.g. with BoxSize 8 the header is at pos and the pixels at
                            // pos+1..pos+64, so pos becomes pos+64.
                            pos += BoxSize * BoxSize;
                            PutBox(source, image, width, boxX, boxY, BoxSize);
                            break;
                        }
                    case EEncodeU2SubEncode.CLR_L2:
                        {
                            Array.Copy(data, pos + 2, source, 0, BoxSize * BoxSize / 2);
                            byte min = data[pos + 1];
                            for (int i = 0; i < BoxSize * BoxSize / 2; i++)
                            {
                                byte packed = source[i];
                                result[i * 2] = (byte)((packed >> 4) + min);
                                // Casting packed<<4 back to byte drops the high nibble, so
                                // shifting right by 4 gives the low nibble, which is the second
                                // pixel's offset.
                                result[i * 2 + 1] = (byte)(((byte)(packed << 4) >> 4) + min);
                            }
                            PutBox(result, image, width, boxX, boxY, BoxSize);
                            pos += BoxSize * BoxSize / 2 + 1;
                            break;
                        }
                    case EEncodeU2SubEncode.CLR_L3:
                        {
                            Array.Copy(data, pos + 2, source, 0, BoxSize * BoxSize * 3 / 4);
                            byte min = data[pos + 1];
                            int outPos = 0;
                            for (int i = 0; i < BoxSize * BoxSize * 3 / 4; i += 3)
                            {
                                byte b0 = source[i];
                                byte b1 = source[i + 1];
                                byte b2 = source[i + 2];
                                result[outPos] = (byte)((b0 >> 2) + min);
                                // Rebuilds the 6-bit values the encoder split across byte
                                // boundaries: the low 2 bits of b0 become bits 4–5 of the second
                                // value, and the low nibble of b1 becomes bits 2–5 of the third.
                                // Bytes 22, 132, 127 with min 0 give 5, 40, 17, 63.
                                result[outPos + 1] = (byte)(((byte)(b0 << 6) >> 2) + (b1 >> 4) + min);
                                result[outPos + 2] = (byte)(((byte)(b1 << 4) >> 2) + (b2 >> 6) + min);
                                result[outPos + 3] = (byte)(((byte)(b2 << 2) >> 2) + min);
                                outPos += 4;
                            }
                            PutBox(result, image, width, boxX, boxY, BoxSize);
                            pos += BoxSize * BoxSize * 3 / 4 + 1;
                            break;
                        }
                    case EEncodeU2SubEncode.Quadratic:
                        {
                            // Quadratic records have no min byte, so data starts at pos+1 and pos
                            // moves by the data length alone.
                            Array.Copy(data, pos + 1, source, 0, BoxSize * BoxSize / 4);
                            TEncodeQ4.DecodeBoxStraight(source, ref result, BoxSize, true);
                            pos += BoxSize * BoxSize / 4;
                            PutBox(result, image, width, boxX, boxY, BoxSize);
                            break;
                        }
                    case EEncodeU2SubEncode.QuadraticUltra2:
                        {
                            byte min = data[pos + 1];
                            // result holds the packed bytes only for a moment: the unpacked values
                            // go into source, and DecodeBoxStraight then overwrites result with
                            // the box pixels.
                            Array.Copy(data, pos + 2, result, 0, BoxSize * BoxSize / 8);
                            for (int i = 0; i < BoxSize * BoxSize / 8; i++)
                            {
                                byte packed = result[i];
                                source[i * 2] = (byte)((packed >> 4) + min);
                                source[i * 2 + 1] = (byte)(((byte)(packed << 4) >> 4) + min);
                            }
                            TEncodeQ4.DecodeBoxStraight(source, ref result, BoxSize, true);
                            pos += BoxSize * BoxSize / 8 + 1;
                            PutBox(result, image, width, boxX, boxY, BoxSize);
                            break;
                        }
                    case EEncodeU2SubEncode.QuadraticUltra3:
                        {
                            byte min = data[pos + 1];
                            Array.Copy(data, pos + 2, result, 0, BoxSize * BoxSize * 3 / 16);
                            int outPos = 0;
                            for (int i = 0; i < BoxSize * BoxSize * 3 / 16; i += 3)
                            {
                                byte b0 = result[i];
                                byte b1 = result[i + 1];
                                byte b2 = result[i + 2];
                                source[outPos] = (byte)((b0 >> 2) + min);
                                source[outPos + 1] = (byte)(((byte)(b0 << 6) >> 2) + (b1 >> 4) + min);
                                source[outPos + 2] = (byte)(((byte)(b1 << 4) >> 2) + (b2 >> 6) + min);
                                source[outPos + 3] = (byte)(((byte)(b2 << 2) >> 2) + min);
                                outPos += 4;
                            }
                            TEncodeQ4.DecodeBoxStraight(source, ref result, BoxSize, true);
                            pos += BoxSize * BoxSize * 3 / 16 + 1;
                            PutBox(result, image, width, boxX, boxY, BoxSize);
                            break;
                        }
                    case EEncodeU2SubEncode.LineR8:
                        {
                            byte p1 = data[pos + 1];
                            byte p2 = data[pos + 2];
                            byte p3 = data[pos + 3];
                            // Three parameter bytes follow the header. The returned array is
                            // indexed [x, y], so it is copied pixel by pixel instead of through
                            // PutBox.
                            byte[,] gradient = TCodecR8.CreateImageBoxWidthGradient(BoxSize, p1, p2, p3);
                            pos += 3;
                            for (int y = 0; y < BoxSize; y++)
                            {
                                for (int x = 0; x < BoxSize; x++)
                                {
                                    int target = (boxY * BoxSize + y) * width + boxX * BoxSize + x;
                                    image[target] = gradient[x, y];
                                }
                            }
                            break;
                        }
                    default:
                        // Any unknown method byte, including SubBox, stops decoding, because the
                        // length of the record cannot be known.
                        throw new NotSupportedException();
                }
                // Moves to the next box after every record; wrapping at boxesX mirrors the
                // encoder's inner boxX loop.
                boxX++;
                if (boxX >= boxesX)
                {
                    boxX = 0;
                    boxY++;
                }
            }
            return image;
        }

        /// <summary>
        /// Copies the row-major box into the frame one row at a time, starting at the box's
        /// top-left pixel.
        /// </summary>
        private static void PutBox(byte[] box, byte[] image, int width, int boxX, int boxY, int BoxSize)
        {
            for (int y = 0; y < BoxSize; y++)
            {
                int target = (boxY * BoxSize + y) * width + boxX * BoxSize;
                Array.Copy(box, y * BoxSize, image, target, BoxSize);
            }
        }

        #endregion
    }
}
