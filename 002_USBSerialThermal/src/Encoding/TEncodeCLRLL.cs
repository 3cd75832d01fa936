/*
 * Packs an 8-bit image box by box without loss, choosing a format for each box from its dynamic
 * range (max minus min). EncodeImage first scans all boxes to compute their ranges and an adjusted
 * threshold. It then reads each box again, subtracts the box minimum and writes a tag byte
 * followed by 4-bit or 6-bit packed offsets, or the raw bytes when the range is 64 or more. Boxes
 * are written left to right and top to bottom with no header. DecodeImage must therefore get the
 * same width, height and BoxSize, and it rebuilds the image by reading each tag and advancing by
 * that format's length.
 */
using System;
using System.Text;

namespace USBSerialThermal.Encoding
{
    class TEncodeCLRLL
    {
        /// <summary>
        /// These values double as the tag byte written before each box.
        /// </summary>
        enum EEncodeCLRLLSubEncode : int
        {
            RAW = 0,
            CLR_L2 = 2, // dynamic range less than 16 (represented as 4 bits) -> compress to 50%
            CLR_L3 = 3  // dynamic range less than 64 (represented as 6 bits) -> compress to 75%
        }

        public static void EncodeImage(byte[] rawImage, int BoxSize, out byte[] cmprsImage, out int compLength)
        {
            int imgW = TUSBSerialThermal.Width;
            int imgH = TUSBSerialThermal.Height;

            var delta = 16;

            int boxHCount = imgW / BoxSize;
            int boxVCount = imgH / BoxSize;

            compLength = 0;
            // The worst case is every box stored RAW at BoxSize² + 1 bytes, which is under twice
            // the input size; Array.Resize trims the buffer at the end.
            cmprsImage = new byte[rawImage.Length * 2];

            var boxRaw = new byte[BoxSize*BoxSize];
            var boxSubEncoded = new byte[BoxSize * BoxSize];
            // Holds one dynamic-range entry per box, indexed h + v * boxHCount.
            var diffMap = new byte[boxHCount * boxVCount];

            long diffSum = 0;

            for (int v = 0; v < boxVCount; v++)
            {
                for (int h = 0; h < boxHCount; h++)
                {
                    byte currMin = 255;
                    byte currMax = 0;

                    for (int i = 0; i < BoxSize; i++)
                    {
                        for (int j = 0; j < BoxSize; j++)
                        {
                            int boxOffset = (h * (BoxSize)) + j;
                            int index = ((v * BoxSize) + i) * imgW + boxOffset;
                            var value = rawImage[index];
                            currMin = Math.Min(currMin, value);
                            currMax = Math.Max(currMax, value);
                        }
                    }

                    var box_indx = (h + v * boxHCount);
                    diffMap[box_indx] = (byte)(currMax - currMin);
                    diffSum += (currMax - currMin);
                }
            }


            // This is the average dynamic range over all boxes; above 16, the threshold becomes
            // 1.3 times that average, capped at 64. Example: an average of 30 gives delta 39.
            byte aDiff = (byte)(diffSum / (boxHCount * boxVCount));
            if(aDiff > delta)
            {
                delta = (byte)Math.Min(aDiff * 1.3f, 64f);
            }


            // j1 counts boxes whose range exceeds delta, and the size estimate charges those
            // BoxSize² bytes and the rest a quarter of that. While the estimate is over 20000,
            // delta rises by 8, then 16, then 24, at most three times as counted by j2.
            int j2 = 3;
            int cstep = 1;
            while(true)
            {
                int j1 = 0;
                for (var box_indx = 0; box_indx < (boxHCount * boxVCount); box_indx++)
                {
                    if (diffMap[box_indx] > delta)
                        j1++;
                }

                if (j1 * BoxSize * BoxSize + ((boxHCount * boxVCount - j1) * (BoxSize * BoxSize / 4)) <= 20000 || j2 <= 0) 
                    break;

                delta += (byte)(8 * cstep);
                cstep++;
                j2--;
            }

            for (var v = 0; v < boxVCount; v++)
            {
                for (int h = 0; h < boxHCount; h++)
                {
                    byte currMin = 255;
                    byte currMax = 0;

                    // Index walks the box row by row, so boxRaw holds BoxSize rows of BoxSize
                    // pixels, the order DecodeImage copies back.
                    Int32 Index = 0;
                    for (int i = 0; i < BoxSize; i++)
                    {
                        for (int j = 0; j < BoxSize; j++)
                        {
                            int boxOffset = (h * (BoxSize)) + j;
                            int index = ((v * BoxSize) + i) * imgW + boxOffset;
                            byte value = rawImage[index];
                            boxRaw[Index] = value;
                            currMin = Math.Min(currMin, value);
                            currMax = Math.Max(currMax, value);
                            Index++;
                        }
                    }

                    // A range under 16 lets every offset from the minimum fit in 4 bits, and under
                    // 64 in 6 bits; e.g. values 100 to 110 give range 10 and CLR_L2.
                    var DynRange = (byte)(currMax - currMin);
                    EEncodeCLRLLSubEncode SubEncode;
                    if (DynRange < 16)
                        SubEncode = EEncodeCLRLLSubEncode.CLR_L2;
                    else if (DynRange < 64)
                        SubEncode = EEncodeCLRLLSubEncode.CLR_L3;
                    else
                        SubEncode = EEncodeCLRLLSubEncode.RAW;

                    switch (SubEncode)
                    {
                        //4-bit encode 
                        case EEncodeCLRLLSubEncode.CLR_L2:
                            // Steps two pixels at a time, so BoxSize² must be even; the first
                            // pixel of each pair goes in the high nibble.
                            for (int i = 0; i < BoxSize * BoxSize; i += 2)
                            {
                                byte v1 = (byte)(boxRaw[i] - currMin);
                                byte v2 = (byte)(boxRaw[i+1] - currMin);
                                boxSubEncoded[i / 2] = (byte)((v1 << 4) + v2);
                            }

                            cmprsImage[compLength] = (byte)SubEncode;
                            cmprsImage[compLength + 1] = currMin;
                            Array.Copy(boxSubEncoded, 0, cmprsImage, compLength + 2, BoxSize * BoxSize / 2);
                            // BoxSize 8 gives 2 + 32 = 34 bytes: the tag, the minimum and the
                            // packed offsets.
                            compLength += (BoxSize * BoxSize / 2 + 2);
                            break;

                            //6-bit encode 
                        case EEncodeCLRLLSubEncode.CLR_L3:
                            int idx0 = 0;
                            // Packs four 6-bit offsets into three bytes: v1 with the top 2 bits of
                            // v2, then v2's low 4 bits with v3's top 4, then v3's low 2 bits with
                            // v4. The byte casts drop bits shifted out, and BoxSize² must be
                            // divisible by 4.
                            for (int i = 0; i < BoxSize * BoxSize; i+=4)
                            {
                                byte v1 = (byte)(boxRaw[i] - currMin);
                                byte v2 = (byte)(boxRaw[i + 1] - currMin);
                                byte v3 = (byte)(boxRaw[i + 2] - currMin);
                                byte v4 = (byte)(boxRaw[i + 3] - currMin);
                                boxSubEncoded[idx0] = (byte)((v1 << 2) + (v2 >> 4));
                                boxSubEncoded[idx0 + 1] = (byte)((v2 << 4) + (v3 >> 2));
                                boxSubEncoded[idx0 + 2] = (byte)((v3 << 6) + (v4));
                                idx0 += 3;
                            }

                            cmprsImage[compLength] = (byte)SubEncode;
                            cmprsImage[compLength + 1] = currMin;
                            Array.Copy(boxSubEncoded, 0, cmprsImage, compLength + 2, BoxSize * BoxSize * 3 / 4);
                            // BoxSize 8 gives 2 + 48 = 50 bytes.
                            compLength += (BoxSize * BoxSize * 3 / 4 + 2);
                            break;

                            //raw
                        default:
                            int idx1 = 0;
                            for (int i = 0; i < BoxSize; i++)
                            {
                                for (int j = 0; j < BoxSize; j++)
                                {
                                    // RAW stores no minimum: the pixels start right after the tag,
                                    // making BoxSize² + 1 bytes in all.
                                    cmprsImage[compLength + 1 + idx1] = boxRaw[idx1];
                                    idx1++;
                                }
                            }
                            cmprsImage[compLength] = (byte)SubEncode;
                            compLength += (BoxSize * BoxSize + 1);
                            break;
                    }
                }
            }

            Array.Resize(ref cmprsImage, compLength);
        }

        /// <summary>
        /// Boxes are placed by a running column and row counter, not by any position stored in the
        /// stream.
        /// </summary>
        public static byte[] DecodeImage(byte[] data, int width, int height, int BoxSize)
        {
            byte[] img = new byte[width * height];
            int currH = 0;
            int currV = 0;
            int boxHCount = width / BoxSize;

            var image = new byte[BoxSize * BoxSize];
            var img_sep = new byte[BoxSize * BoxSize];

            // The loop's own increment steps over the tag byte, and each case adds the rest of its
            // box's length.
            for (int i = 0; i < data.Length; i++)
            {
                var SubEncode = (EEncodeCLRLLSubEncode)data[i];

                switch (SubEncode)
                {
                    case EEncodeCLRLLSubEncode.RAW:
                        Array.Copy(data, i + 1, image, 0, BoxSize * BoxSize);
                        // Skips the pixel bytes; together with the loop increment, the box takes
                        // BoxSize² + 1 bytes.
                        i += BoxSize * BoxSize;

                        for (int j = 0; j < BoxSize; j++)
                        {
                            int index = (currV * BoxSize + j) * width + currH * BoxSize;
                            Array.Copy(image, j * BoxSize, img, index, BoxSize);
                        }
                        break;

                    case EEncodeCLRLLSubEncode.CLR_L2:
                        Array.Copy(data, i + 2, image, 0, BoxSize * BoxSize / 2);
                        byte z = data[i + 1];
                        for (int j = 0; j < BoxSize * BoxSize / 2; j++)
                        {
                            var bv = image[j];
                            img_sep[j * 2]      = (byte)((bv >> 4) + z);                  // high 4 bit
                            // Shifting left by 4 and casting to byte drops the high nibble, so the
                            // right shift recovers just the low 4 bits.
                            img_sep[j * 2 + 1]  = (byte)(((byte)(bv << 4) >> 4) + z);     // low 4 bit
                        }

                        for (int j = 0; j < BoxSize; j++)
                        {
                            int index = (currV * BoxSize + j) * width + currH * BoxSize;
                            Array.Copy(img_sep, j * BoxSize, img, index, BoxSize);
                        }

                        // The +1 and the loop increment together cover the tag and minimum bytes
                        // ahead of the BoxSize²/2 packed bytes.
                        i += ((BoxSize * BoxSize) / 2) + 1;
                        break;

                    case EEncodeCLRLLSubEncode.CLR_L3:
                        Array.Copy(data, i + 2, image, 0, BoxSize * BoxSize * 3 / 4);
                        byte x = data[i + 1];
                        int idx0 = 0;
                        for (int j = 0; j < BoxSize * BoxSize * 3 / 4; j+=3)
                        {
                            byte byte1 = image[j];
                            byte byte2 = image[j+1];
                            byte byte3 = image[j+2];

                            // Reverses the 6-bit packing: each output value reassembles its 6 bits
                            // from the byte pieces and then adds back the minimum x.
                            img_sep[idx0 + 0] = (byte)( (byte1 >> 2)                    + x);      // 6 bit +
                            img_sep[idx0 + 1] = (byte)(((byte)(byte1 << 6) >> 2) + (byte2 >> 4) + x);       // 8 bits +
                            img_sep[idx0 + 2] = (byte)(((byte)(byte2 << 4) >> 2) + (byte3 >> 6) + x);       // 8 bits +
                            img_sep[idx0 + 3] = (byte)(((byte)(byte3 << 2) >> 2)                + x);       // 6 bit + 2 bit

                            idx0 += 4;
                        }

                        for (int j = 0; j < BoxSize; j++)
                        {
                            int index = (currV * BoxSize + j) * width + currH * BoxSize;
                            Array.Copy(img_sep, j * BoxSize, img, index, BoxSize);
                        }

                        i += ((BoxSize * BoxSize * 3 / 4) + 1);
                        break;

                    // An unrecognised tag consumes only its own byte, but the position below still
                    // moves on by one box.
                    default:
                        break;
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
