/*
 * Holds thermal sensor settings with defaults and converts them to and from two formats. The
 * binary format is a version byte of 13 followed by eleven 16-bit values. The hex string is two
 * hex digits of version followed by four per value. Both readers reject any version other than 13
 * and return false instead of throwing. Serialize, Deserialize_V13, ToString and FromString must
 * all keep the same field order.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace USBSerialThermal.Structs
{
    public class SThermalConfig
	{
        public SThermalConfig()
        {
        }

        /// <summary>
        /// The bool from FromString is discarded, so a bad string leaves the defaults or a partly
        /// parsed object.
        /// </summary>
        public SThermalConfig(string data)
        {
            this.FromString(data);
        }
        public ushort ENABLE_MINMAX { get; set; } = 1;

        public ushort TPD_PROP_DISTANCE { get; set; } = 32;

        public ushort TPD_PROP_TU { get; set; } = 300;

        public ushort TPD_PROP_TA { get; set; } = 300;

        /// <summary>
        /// Declared as UInt32, but both readers take these as 16 bits and Serialize casts them to
        /// UInt16; 16384 is 0x4000.
        /// </summary>
        public UInt32 TPD_PROP_EMS { get; set; } = 16384;

        public UInt32 TPD_PROP_TAU { get; set; } = 16384;

        public UInt16 TPD_PROP_GAIN_SEL { get; set; } = 1;

        public UInt16 SHUTTER_PROP_SWITCH { get; set; } = 1;

        public UInt16 SHUTTER_PROP_MIN_INTERVAL { get; set; } = 5;

        public UInt16 SHUTTER_PROP_MAX_INTERVAL { get; set; } = 90;

        public UInt16 SHUTTER_PROP_TEMP_THRESHOLD_B { get; set; } = 5;

        /// <summary>
        /// Layout: one version byte (13), then each property in declaration order as a little-endian
        /// UInt16, as BinaryWriter writes it. Deserialize_V13 must read the fields in this same order.
        /// </summary>
        public byte[] Serialize()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter bwrite = new BinaryWriter(stream))
                {
                    byte vers = 13; // 1 byte
                    bwrite.Write(vers);

                    bwrite.Write(ENABLE_MINMAX);
                    bwrite.Write(TPD_PROP_DISTANCE); 
                    bwrite.Write(TPD_PROP_TU);
                    bwrite.Write(TPD_PROP_TA);
                    // The cast keeps only the low 16 bits of the UInt32 value.
                    bwrite.Write((UInt16)TPD_PROP_EMS);
                    bwrite.Write((UInt16)TPD_PROP_TAU);
                    bwrite.Write(TPD_PROP_GAIN_SEL);
                    bwrite.Write(SHUTTER_PROP_SWITCH);
                    bwrite.Write(SHUTTER_PROP_MIN_INTERVAL);
                    bwrite.Write(SHUTTER_PROP_MAX_INTERVAL);
                    bwrite.Write(SHUTTER_PROP_TEMP_THRESHOLD_B);
                }

                // The result is 1 + 11 × 2 = 23 bytes; MemoryStream.ToArray still works after the
                // writer has closed the stream.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Needs at least 46 characters, with field n at fixed offset 2 + 4 × n. Fields are
        /// assigned one at a time, so those parsed before a failure keep their new values.
        /// </summary>
        public bool FromString(string data)
        {
            try {
                byte vers = byte.Parse(data.Substring(0, 2), NumberStyles.HexNumber);
                if (vers != 13) return false;

                ENABLE_MINMAX = UInt16.Parse(data.Substring(2, 4), NumberStyles.HexNumber);
                TPD_PROP_DISTANCE = UInt16.Parse(data.Substring(6, 4), NumberStyles.HexNumber);
                TPD_PROP_TU = UInt16.Parse(data.Substring(10, 4), NumberStyles.HexNumber);
                TPD_PROP_TA = UInt16.Parse(data.Substring(14, 4), NumberStyles.HexNumber);
                TPD_PROP_EMS = UInt16.Parse(data.Substring(18, 4), NumberStyles.HexNumber);
                TPD_PROP_TAU = UInt16.Parse(data.Substring(22, 4), NumberStyles.HexNumber);
                TPD_PROP_GAIN_SEL = UInt16.Parse(data.Substring(26, 4), NumberStyles.HexNumber);
                SHUTTER_PROP_SWITCH = UInt16.Parse(data.Substring(30, 4), NumberStyles.HexNumber);
                SHUTTER_PROP_MIN_INTERVAL = UInt16.Parse(data.Substring(34, 4), NumberStyles.HexNumber);
                SHUTTER_PROP_MAX_INTERVAL = UInt16.Parse(data.Substring(38, 4), NumberStyles.HexNumber);
                SHUTTER_PROP_TEMP_THRESHOLD_B = UInt16.Parse(data.Substring(42, 4), NumberStyles.HexNumber);

                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// With the defaults this yields 0D00010020012C012C40004000000100010005005A0005, where 0x0D
        /// is the version 13 that FromString checks.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            byte version = 0x0D;
            sb.Append(version.ToString("X2"));
            sb.Append(ENABLE_MINMAX.ToString("X4"));
            sb.Append(TPD_PROP_DISTANCE.ToString("X4"));
            sb.Append(TPD_PROP_TU.ToString("X4"));
            sb.Append(TPD_PROP_TA.ToString("X4"));
            sb.Append(TPD_PROP_EMS.ToString("X4"));
            sb.Append(TPD_PROP_TAU.ToString("X4"));
            sb.Append(TPD_PROP_GAIN_SEL.ToString("X4"));
            sb.Append(SHUTTER_PROP_SWITCH.ToString("X4"));
            sb.Append(SHUTTER_PROP_MIN_INTERVAL.ToString("X4"));
            sb.Append(SHUTTER_PROP_MAX_INTERVAL.ToString("X4"));
            sb.Append(SHUTTER_PROP_TEMP_THRESHOLD_B.ToString("X4"));
            return sb.ToString();
        }

        /// <summary>
        /// Returns false for a wrong version or, through the catch, for a stream too short for all
        /// eleven values; values read before the end keep their new values.
        /// </summary>
        public bool Deserialize(byte[] data)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    using (BinaryReader breader = new BinaryReader(stream))
                    {
                        byte vers = breader.ReadByte(); // 1 byte
                        if (vers == 13)
                        {
                            this.Deserialize_V13(breader);
                            return true;
                        }
                        else return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads in the order Serialize writes, and EMS and TAU widen back from 16 bits.
        /// </summary>
        private void Deserialize_V13(BinaryReader breader) {
                ENABLE_MINMAX = breader.ReadUInt16();
                TPD_PROP_DISTANCE = breader.ReadUInt16();
                TPD_PROP_TU = breader.ReadUInt16();
                TPD_PROP_TA = breader.ReadUInt16();
                TPD_PROP_EMS = breader.ReadUInt16();
                TPD_PROP_TAU = breader.ReadUInt16();
                TPD_PROP_GAIN_SEL = breader.ReadUInt16();
                SHUTTER_PROP_SWITCH = breader.ReadUInt16();
                SHUTTER_PROP_MIN_INTERVAL = breader.ReadUInt16();
                SHUTTER_PROP_MAX_INTERVAL = breader.ReadUInt16();
                SHUTTER_PROP_TEMP_THRESHOLD_B = breader.ReadUInt16();
		}
	}
}
