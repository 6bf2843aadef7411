/*
 * Tests the static XML helper. Numbers are written with '.' whatever the thread culture, arrays as
 * a count followed by '|'-separated values, and enums parse ignoring case. The reader helpers step
 * between elements, and legacy data rows read from ASCII, Base64 or hex text. Write runs an action
 * against a string-backed XmlTextWriter and returns the text. Read returns a reader already on the
 * root element. InCulture runs code under a named culture and restores the previous one in
 * finally, even when the code throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using PeldaRa.Document;
using PeldaRa.Library.Tools;
using Xunit;

namespace PeldaRa.Tests.Core.Tools
{
    /// <summary>
    /// PeldaRa.Library.Tools.XML: the text form of numbers, lists and enums in settings and document files.
    /// </summary>
    public class XmlHelperTests
    {
        private static string Write(Action<XmlTextWriter> write)
        {
            StringWriter text = new StringWriter();
            XmlTextWriter xmlOut = new XmlTextWriter(text);
            write(xmlOut);
            // Flush is needed so the buffered output reaches the StringWriter before ToString.
            xmlOut.Flush();
            return text.ToString();
        }

        private static XmlTextReader Read(string xml)
        {
            XmlTextReader xmlIn = new XmlTextReader(new StringReader(xml));
            xmlIn.MoveToContent();
            return xmlIn;
        }

        private static T InCulture<T>(string name, Func<T> action)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { return action(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void PeakSavedUnderGermanCultureReadsBackElsewhere()
        {
            Peak peak = new Peak { PixelPosition = 17, Position = 532.0123456789, Value = -1.5e-7, Caption = "Si" };
            string xml = InCulture("de-DE", () => Write(peak.WriteXml));
            // de-DE uses ',' as its decimal separator, so no comma in the output shows
            // culture-free formatting. Position's ten decimals and Value's exponent check full
            // precision after reading under en-US.
            Assert.DoesNotContain(",", xml);

            Peak read = new Peak();
            InCulture("en-US", () => { read.ReadXml(Read(xml)); return 0; });

            Assert.Equal(17, read.PixelPosition);
            Assert.Equal(peak.Position, read.Position);
            Assert.Equal(peak.Value, read.Value);
            Assert.Equal("Si", read.Caption);
        }

        [Fact]
        public void MissingAttributesGiveTheDefaults()
        {
            Peak read = new Peak { PixelPosition = 3, Position = 1, Caption = "old" };
            read.ReadXml(Read("<Peak Value=\"2.5\" />"));

            // Attributes absent from the element reset the fields to 0, 0.0 and "" instead of
            // keeping the earlier 3, 1 and "old".
            Assert.Equal(0, read.PixelPosition);
            Assert.Equal(0.0, read.Position);
            Assert.Equal(2.5, read.Value);
            Assert.Equal("", read.Caption);
            // An attribute that is present but empty gives "", not the default "x".
            Assert.Equal("", XML.GetAttribute(Read("<A B=\"\" />"), "B", "x"));
        }

        [Fact]
        public void StringToDoubleReadsCommaAndBlanksAndRejectsText()
        {
            // A comma is accepted as the decimal separator, surrounding blanks and an exponent are
            // accepted, and infinity survives DoubleToString. Plain text throws FormatException.
            Assert.Equal(1.5, XML.StringToDouble("1,5"));
            Assert.Equal(-2.25e3, XML.StringToDouble(" -2.25E3 "));
            Assert.Equal(double.PositiveInfinity, XML.StringToDouble(XML.DoubleToString(double.PositiveInfinity)));
            Assert.Throws<FormatException>(() => XML.StringToDouble("abc"));
        }

        [Fact]
        public void ListsCarryTheirCountFirst()
        {
            // The count comes first, so two values give "2|1.5|-3", while the
            // WithoutLengthInformation form drops it.
            Assert.Equal("2|1.5|-3", XML.DoubleArrayToString(new[] { 1.5, -3.0 }));
            Assert.Equal("1.5|-3", XML.DoubleArrayToStringWithoutLengthInformation(new[] { 1.5, -3.0 }));
            Assert.Empty(XML.DoubleArrayFromString("0"));
            // Only as many items as the leading count are read, so "ignored" is dropped. "0" gives
            // an empty array.
            Assert.Equal(new[] { "0", "0.5", "infinite" }, XML.StringArrayFromString("3|0|0.5|infinite|ignored"));
            Assert.Equal(new[] { 0.25f, 4f }, XML.FloatArrayFromString(XML.FloatArrayToString(new[] { 0.25f, 4f })));
        }

        [Fact]
        public void ValuesConvertWithoutCultureAndEnumsIgnoreCase()
        {
            // Under de-DE, 0.1 is still written as "0.1" and read back as 0.1.
            string text = InCulture("de-DE", () => XML.ConvertToString(0.1));
            Assert.Equal("0.1", text);
            Assert.Equal(0.1, InCulture("de-DE", () => (double)XML.ConvertFromString(typeof(double), text)));
            Assert.Equal(EncodingType.Ascii, XML.ConvertFromString(typeof(EncodingType), "ascii"));
            Assert.Equal("Hex", XML.ConvertToString(EncodingType.Hex));
            Assert.Equal(42, XML.ConvertFromString(typeof(int), "42"));
            // "ascii" matches Ascii despite the case, but a name that is not a member throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => XML.ConvertFromString(typeof(EncodingType), "Morse"));
        }

        [Fact]
        public void MovingToTheEndOfAnEmptyElementKeepsTheRest()
        {
            // MoveToNextElement steps from the Hardware root onto Cameras. MoveToEndElement
            // returns true on the self-closing Cameras without passing Stages, so the next step
            // lands on Stages with Count 1. Ending Stages skips its Stage child, after which no
            // element is left and the move returns false.
            XmlTextReader xmlIn = Read("<Hardware><Cameras Count=\"0\" /><Stages Count=\"1\"><Stage /></Stages></Hardware>");

            Assert.True(XML.MoveToNextElement(xmlIn));
            Assert.Equal("Cameras", xmlIn.Name);
            Assert.True(XML.MoveToEndElement(xmlIn, "Cameras"));
            Assert.True(XML.MoveToNextElement(xmlIn));
            Assert.Equal("1", XML.GetAttribute(xmlIn, "Count", "0"));
            Assert.True(XML.MoveToEndElement(xmlIn, "Stages"));
            Assert.False(XML.MoveToNextElement(xmlIn));
        }

        [Fact]
        public void LegacyDataRowsAreReadAsFloats()
        {
            XmlTextReader ascii = Read("<Row>1.5;2 3</Row>");
            // Both ';' and blank split the values. Only three of the four requested are present,
            // so the fourth is 0.
            Assert.Equal(new[] { 1.5, 2, 3, 0 }, XML.ReadStringArrayToFloat(ascii, EncodingType.Ascii, 4));

            // Two 32-bit floats, 4 bytes each in BitConverter's byte order. The Binary row holds
            // them as Base64, the Hex row as hex digits with the dashes removed, and both must
            // decode to 1.5 and -2.
            byte[] bytes = new byte[8];
            BitConverter.GetBytes(1.5f).CopyTo(bytes, 0);
            BitConverter.GetBytes(-2f).CopyTo(bytes, 4);
            XmlTextReader binary = Read("<Row>" + Convert.ToBase64String(bytes) + "</Row>");
            Assert.Equal(new[] { 1.5, -2 }, XML.ReadStringArrayToFloat(binary, EncodingType.Binary, 2));
            XmlTextReader hex = Read("<Row>" + BitConverter.ToString(bytes).Replace("-", "") + "</Row>");
            Assert.Equal(new[] { 1.5, -2 }, XML.ReadStringArrayToFloat(hex, EncodingType.Hex, 2));
        }
    }
}
