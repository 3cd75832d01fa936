using System;

namespace USBSerialThermal
{
    /// <summary>
    /// Numeric values are sent to the device, so they must not be renumbered.
    /// </summary>
    public enum EThermalCompressionMethod
    {
        None = 0,
        LineR1 = 1,
        Quadratic = 4,
        LineR7 = 7,
        /// <summary>Более не поддерживается</summary>
        [Obsolete("Более не поддерживается")]
        LineR8 = 8,
        TileU1 = 10,
        TileU2 = 20,
        CLR_LL = 100,
        /// <summary>
        /// Chosen by the app's performance quality (1 and 0). The device command for them is not
        /// known, so SET_COMPRESSION_METHOD sends nothing.
        /// </summary>
        ULAW = 1001,
        AGC = 1002,
    }
}
