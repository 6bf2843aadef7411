/*
 * Parses the semicolon-separated text form of a mirror and of a slit with their type converters,
 * then checks each field in turn: the name, the state, and the position, which is a side for a
 * mirror and a number for a slit.
 */
using System.Globalization;
using PeldaRa.Hardware.Spectrometer;
using Xunit;

namespace PeldaRa.Tests.Core.Hardware
{
    /// <summary>
    /// The text form of a spectrometer's mirrors and slits (MirrorTypeConverter, SlitTypeConverter).
    /// </summary>
    public class SpectrometerPartConverterTests
    {
        [Fact]
        public void MirrorIsConvertedFromText()
        {
            // No type descriptor context is passed, so ConvertFrom gets only the invariant culture
            // and the text.
            Mirror mirror = (Mirror)new MirrorTypeConverter().ConvertFrom(null, CultureInfo.InvariantCulture, "M1; isMotorized; Side");

            Assert.Equal("M1", mirror.Name);
            Assert.Equal(MirrorState.isMotorized, mirror.State);
            Assert.Equal(MirrorPosition.Side, mirror.Position);
        }

        [Fact]
        public void SlitIsConvertedFromText()
        {
            Slit slit = (Slit)new SlitTypeConverter().ConvertFrom(null, CultureInfo.InvariantCulture, "S1; isMotorized; 250");

            Assert.Equal("S1", slit.Name);
            Assert.Equal(SlitState.isMotorized, slit.State);
            Assert.Equal(250, slit.Position);
        }
    }
}
