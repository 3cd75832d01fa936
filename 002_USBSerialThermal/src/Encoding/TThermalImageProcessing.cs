/*
 * Decodes two run-based formats into 8-bit grayscale frames, smooths a frame while keeping its
 * edges, and converts, rotates or mirrors frames. Every method takes a row-major buffer of one
 * byte per pixel and returns a new array, except the BGRA overload that fills a caller's buffer.
 */
using System;

namespace USBSerialThermal.Encoding
{
    internal class TThermalImageProcessing
    {
        #region Декомпрессия

        /// <summary>
        /// Data is a series of (value, count) byte pairs expanded in order; e.g. 50,3,200,2 gives
        /// 50,50,50,200,200. The runs must not add up to more than width*height.
        /// </summary>
        public static byte[] DecompressImage_LineR1(byte[] data, int width, int height)
        {
            byte[] frame = new byte[width * height];

            int j = 0;
            for (int i = 0; i < data.Length; i += 2)
            {
                byte Val = data[i];
                int Count = data[i + 1];
                for (int n = 0; n < Count; n++)
                {
                    frame[j] = Val;
                    j++;
                }
            }
            return frame;
        }

        public static byte[] DecompressImage_LineR7(byte[] data, int width, int height)
        {
            return Decode_GrayImage_L1(data, width, height);
        }

        #endregion

        #region Обработка

        private static byte[] Decode_GrayImage_L1(byte[] Data, int Width, int Height)
        {
            byte[] Frame = new byte[Width * Height];
            int id = 0;
            // Byte 0 is skipped. Each following 4-byte record holds a run length, a signed 16-bit
            // slope in hundredths per pixel in the machine's byte order, and a base intensity.
            int FirstRecord = 1;
            for (int ii = FirstRecord; ii < Data.Length; ii += 4)
            {
                int RunLength = Data[ii];
                short Slope = BitConverter.ToInt16(Data, ii + 1);
                float BaseIntens = Data[ii + 3];
                float Scale = Slope / 100f;
                for (int jj = 0; jj < RunLength && id < Frame.Length; id++, jj++)
                {
                    // Each pixel is a linear ramp value, clamped and truncated; e.g. run 4, slope
                    // 250, base 10 gives 10, 12, 15, 17.
                    float Val = Scale * jj + BaseIntens;
                    Frame[id] = (byte)Math.Max(0, Math.Min(255, Val));
                }
            }
            return Frame;
        }

        public static byte[] AI_Smooth_GrayImage(byte[] Data, int Width, int Height, int Border = 15)
        {
            int BlockSize = 6; // Величина окна осреднения
            byte[] Frame = new byte[Width * Height];
            for (int ii = 0; ii < Data.Length; ii++)
            {
                // Pixels within BlockSize rows plus BlockSize pixels of either end are copied
                // unchanged, which keeps the 13×13 window inside the array; near the left and
                // right edges the window runs into the adjacent rows.
                if (ii > BlockSize * Width + BlockSize && ii < Data.Length - BlockSize * Width - BlockSize)
                {
                    float cnt = 0;
                    float vsum = 0;
                    bool isEdge = false;
                    int RR = BlockSize;
                    for (int jj = -(RR); jj <= RR && !isEdge; jj++)
                    {
                        for (int kk = -(RR); kk <= RR; kk++)
                        {
                            float val = Data[ii + kk * Width + jj];
                            vsum += val;
                            cnt++;
                            // One sample that differs from the centre by more than Border marks an
                            // edge, keeps the original pixel and ends both loops early.
                            if (Math.Abs(val - Data[ii]) > Border)
                            {
                                isEdge = true;
                                break;
                            }
                        }
                    }
                    if (isEdge)
                    {
                        Frame[ii] = Data[ii];
                    }
                    else
                    {
                        // A pixel with no edge becomes the truncated mean of all 169 samples.
                        vsum /= cnt;
                        Frame[ii] = (byte)vsum;
                    }
                }
                else
                {
                    Frame[ii] = Data[ii];
                }
            }

            return Frame;
        }

        #endregion

        #region Копирование/Конвертация

        public static byte[] ConvertGrayscaleToBGRA(byte[] Data, int Width, int Heigth)
        {
            try
            {
                byte[] BgraFrame = new byte[4 * Width * Heigth];
                for (int ii = 0; ii < 4 * Width * Heigth; ii += 4)
                {
                    // The gray value goes into blue, green and red with full alpha; any exception,
                    // such as Data being shorter than Width*Heigth, returns null.
                    BgraFrame[ii] = Data[ii / 4];
                    BgraFrame[ii + 1] = Data[ii / 4];
                    BgraFrame[ii + 2] = Data[ii / 4];
                    BgraFrame[ii + 3] = byte.MaxValue;
                }

                return BgraFrame;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// OutFrame must hold at least 4*Width*Heigth bytes.
        /// </summary>
        public static void ConvertGrayscaleToBGRA(byte[] InFrame, byte[] OutFrame, int Width, int Heigth)
        {
            for (int ii = 0; ii < Width * Heigth; ii++)
            {
                byte data = InFrame[ii];
                OutFrame[ii * 4] = data;
                OutFrame[ii * 4 + 1] = data;
                OutFrame[ii * 4 + 2] = data;
                OutFrame[ii * 4 + 3] = byte.MaxValue;
            }
        }

        public static byte[] RotateImage90R(byte[] Data, int Width, int Heigth)
        {
            byte[] temp = new byte[Width * Heigth];
            for (int y = 0; y < Heigth; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Source (x, y) goes to column Heigth-1-y of row x in a Heigth-wide result, a
                    // clockwise quarter turn; e.g. the top-left pixel of a 3×2 image lands at
                    // index 1, the top-right of the 2×3 result.
                    temp[(Heigth - 1 - y) + x * Heigth] = Data[x + (y * Width)];
                }
            }
            return temp;
        }

        public static byte[] MirrorImageH(byte[] Data, int Width, int Heigth)
        {
            byte[] temp = new byte[Width * Heigth];
            for (int y = 0; y < Heigth; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    temp[x + (y * Width)] = Data[((y + 1) * Width) - 1 - x];
                }
            }
            return temp;
        }

        #endregion
    }
}
