/*
 * Round-trip tests for the text and binary forms of SThermalConfig. Each form is written from one
 * sample and read into a fresh config, and refused input is checked to return false.
 */
using USBSerialThermal.Structs;
using Xunit;

namespace USBSerialThermal.Tests
{
    public class SThermalConfigTests
    {
        /// <summary>
        /// Sample sets each field to a value picked by the test, so a field that fails to
        /// round-trip shows up as a mismatch.
        /// </summary>
        private static SThermalConfig Sample() => new SThermalConfig
        {
            ENABLE_MINMAX = 0, TPD_PROP_DISTANCE = 120, TPD_PROP_TU = 301, TPD_PROP_TA = 302,
            TPD_PROP_EMS = 15000, TPD_PROP_TAU = 14000, TPD_PROP_GAIN_SEL = 2, SHUTTER_PROP_SWITCH = 0,
            SHUTTER_PROP_MIN_INTERVAL = 7, SHUTTER_PROP_MAX_INTERVAL = 60, SHUTTER_PROP_TEMP_THRESHOLD_B = 9,
        };

        /// <summary>
        /// Compares two configs by their text forms, so equality covers every field that ToString
        /// writes.
        /// </summary>
        private static void AssertSame(SThermalConfig a, SThermalConfig b) => Assert.Equal(a.ToString(), b.ToString());

        [Fact]
        public void TextForm_ReadsBackEveryField()
        {
            var text = Sample().ToString();
            // The 46 characters are twice the 23 bytes of the binary form checked below.
            Assert.Equal(46, text.Length);
            var back = new SThermalConfig();
            Assert.True(back.FromString(text));
            Assert.Equal((ushort)120, back.TPD_PROP_DISTANCE);
            Assert.Equal(14000u, back.TPD_PROP_TAU);
            AssertSame(Sample(), back);
        }

        [Fact]
        public void BinaryForm_ReadsBackEveryField()
        {
            var bytes = Sample().Serialize();
            Assert.Equal(23, bytes.Length);
            var back = new SThermalConfig();
            Assert.True(back.Deserialize(bytes));
            AssertSame(Sample(), back);
            // With the first byte changed to 12, Deserialize must return false.
            bytes[0] = 12;
            Assert.False(new SThermalConfig().Deserialize(bytes));
        }

        [Fact]
        public void TextForm_OtherVersionOrShortString_IsRefused()
        {
            var config = new SThermalConfig();
            // Only the first two characters are replaced. The distance still reads 32, not the
            // sample's 120, so the refused string did not write it.
            Assert.False(config.FromString("0C" + Sample().ToString().Substring(2)));
            Assert.Equal((ushort)32, config.TPD_PROP_DISTANCE);
            // A string far shorter than the 46-character form is refused too.
            Assert.False(config.FromString("0D0001"));
        }
    }
}
