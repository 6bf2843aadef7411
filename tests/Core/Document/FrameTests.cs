/*
 * Round-trip tests for Frame. Each test builds a frame, stores it in one form, reads it back and
 * compares it field by field. The forms are a binary file, a hand-built version 1 binary record,
 * and an XML element inside a wrapper. A last test runs peak search on a synthetic spectrum. The
 * constructor creates a unique temporary folder for each test-class instance and Dispose deletes
 * it recursively. MakeFrame and AssertSame are shared by the tests. AssertSame also checks that
 * the angle and number values, which MakeFrame never sets, come back null.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using PeldaRa.Document;
using Xunit;

namespace PeldaRa.Tests.Core.DocumentFiles
{
    /// <summary>
    /// The frame records that the document files hold: the binary record of .tvb files and
    /// frame files, the XML element of .tvf/.tvc files, and the peak search on a frame.
    /// (Document itself carries WPF fields and cannot be loaded on Linux.)
    /// </summary>
    public class FrameTests : IDisposable
    {
        /// <summary>
        /// Guid "N" format gives 32 hex digits with no hyphens. xUnit makes one instance per test,
        /// so every test gets its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "frames-" + Guid.NewGuid().ToString("N"));

        public FrameTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        private static Frame MakeFrame()
        {
            // TimeStamp is stored as the long from DateTime.ToBinary. The loop below fills Data
            // with i * 1.25 - 3, that is -3, -1.75, -0.5, 0.75 and so on, so negative and
            // fractional values must survive the round trip.
            Frame frame = new Frame(4, 3) { TimeStamp = new DateTime(2024, 5, 6, 7, 8, 9).ToBinary(), Type = FrameType.Temperature, ValueTemperature = -12.5, ValueWavelength = 532.1, ValueCustom = 3.3, UnitCustom = "Volts" };
            for (int i = 0; i < frame.Data.Length; i++) frame.Data[i] = i * 1.25 - 3;
            return frame;
        }

        /// <summary>
        /// Assert.Equal on the Data arrays compares them element by element, so the length and
        /// every value must match exactly.
        /// </summary>
        private static void AssertSame(Frame expected, Frame actual)
        {
            Assert.Equal(expected.xDim, actual.xDim);
            Assert.Equal(expected.yDim, actual.yDim);
            Assert.Equal(expected.Data, actual.Data);
            Assert.Equal(expected.TimeStamp, actual.TimeStamp);
            Assert.Equal(expected.Type, actual.Type);
            Assert.Equal(expected.ValueTemperature, actual.ValueTemperature);
            Assert.Equal(expected.ValueWavelength, actual.ValueWavelength);
            Assert.Equal(expected.ValueCustom, actual.ValueCustom);
            Assert.Equal(expected.UnitCustom, actual.UnitCustom);
            // The reader must leave optional values that were never set as null rather than zero.
            Assert.Null(actual.ValueAngle);
            Assert.Null(actual.ValueNumber);
        }

        [Fact]
        public void BinaryFrameFileComesBackEqual()
        {
            Frame frame = MakeFrame();
            string file = Path.Combine(dir, "doc_0001.bin");
            // WriteBinaryFile reports success as a bool.
            Assert.True(frame.WriteBinaryFile(file));
            AssertSame(frame, Frame.FromBinaryFile(file));
        }

        [Fact]
        public void MissingOrDamagedFrameFileGivesNull()
        {
            string file = Path.Combine(dir, "cut.bin");
            // Reading a path that does not exist yet gives null instead of throwing.
            Assert.Null(Frame.FromBinaryFile(file));
            MakeFrame().WriteBinaryFile(file);
            byte[] bytes = File.ReadAllBytes(file);
            // Dropping 8 bytes removes exactly one double. The header still parses but the data is
            // short, and the reader must return null.
            File.WriteAllBytes(file, bytes.Take(bytes.Length - 8).ToArray());   // last value cut off
            Assert.Null(Frame.FromBinaryFile(file));
            // bytes still holds the full-length record, so this case changes only the first byte.
            // It writes the record back with that byte set to 9, which must not be accepted as a
            // header version.
            bytes[0] = 9;                                                        // unknown header version
            File.WriteAllBytes(file, bytes);
            Assert.Null(Frame.FromBinaryFile(file));
        }

        [Fact]
        public void LegacyVersion1FrameIsRead()
        {
            // This builds a version 1 stream by hand: a UInt16 version 1, the marshalled header
            // struct, then 2 doubles, one for each pixel of the 2 by 1 frame. IsValueNumberValid
            // marks ValueNumber as present.
            FrameHeaderVersion1 header = new FrameHeaderVersion1 { xDim = 2, yDim = 1, TimeStamp = 42, Type = (int)FrameType.Number, IsValueNumberValid = true, ValueNumber = 7 };
            // Marshal.SizeOf gives the unmanaged size of the struct, so raw has exactly the room
            // StructureToPtr writes into.
            byte[] raw = new byte[Marshal.SizeOf(typeof(FrameHeaderVersion1))];
            // Pinning stops the array from moving while StructureToPtr writes through its address.
            // The handle is freed as soon as the copy is done.
            GCHandle handle = GCHandle.Alloc(raw, GCHandleType.Pinned);
            Marshal.StructureToPtr(header, handle.AddrOfPinnedObject(), false);
            handle.Free();
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            // BinaryWriter writes little-endian: 2 version bytes, the header bytes, then 8 bytes
            // for each value.
            bw.Write((UInt16)1); bw.Write(raw); bw.Write(1.5); bw.Write(-2.5);
            stream.Position = 0;

            Frame frame = Frame.FromBinaryReader(new BinaryReader(stream));

            Assert.Equal(new[] { 1.5, -2.5 }, frame.Data);
            Assert.Equal(7, frame.ValueNumber);
            Assert.Equal(FrameType.Number, frame.Type);
            Assert.Equal(42, frame.TimeStamp);
            // The header carries no wavelength, so the reader must leave ValueWavelength null.
            Assert.Null(frame.ValueWavelength);
        }

        [Fact]
        public void XmlFrameElementComesBackEqual()
        {
            Frame frame = MakeFrame();
            MemoryStream stream = new MemoryStream();
            // The frame's XML is written inside an outer Data element so the stream has one root.
            // ReadToFollowing("Frame") then skips the wrapper, which only works because WriteXml
            // emits an element named Frame.
            XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
            writer.WriteStartElement("Data");
            frame.WriteXml(writer);
            writer.WriteEndElement();
            // Flush pushes the buffered XML into the stream before it is rewound and read.
            writer.Flush();
            stream.Position = 0;
            XmlTextReader reader = new XmlTextReader(stream);
            reader.ReadToFollowing("Frame");

            // ReadXml fills a frame made with the parameterless constructor, so sizes and data
            // come only from the XML.
            Frame read = new Frame();
            read.ReadXml(reader);

            AssertSame(frame, read);
        }

        [Fact]
        public void PeakSearchFindsThePeaksOfASpectrum()
        {
            // baseline with a slope, three Gaussian peaks and a little deterministic noise
            int[] centres = { 100, 250, 400 };
            // Peaks at pixels 100, 250 and 400 with heights 500, 1200 and 800 sit on a baseline
            // rising from 100 to about 125.6 at pixel 511. Each peak falls to e^-1 ≈ 0.37 of its
            // height 4 pixels from its centre. Random seed 3 makes the 0–4 noise the same on every
            // run.
            double[] heights = { 500, 1200, 800 };
            Frame frame = new Frame(512, 1);
            Random random = new Random(3);
            for (int x = 0; x < 512; x++)
            {
                double value = 100 + 0.05 * x + random.NextDouble() * 4;
                for (int p = 0; p < 3; p++) value += heights[p] * Math.Exp(-Math.Pow((x - centres[p]) / 4.0, 2));
                frame.Data[x] = value;
            }

            // With -1 as the second argument the search returns all three peaks here, in pixel
            // order, each within one pixel of its centre.
            var all = frame.SearchPeaksAutomatic(0, -1);
            Assert.Equal(3, all.Count);
            for (int p = 0; p < 3; p++) Assert.InRange(all[p].PixelPosition, centres[p] - 1, centres[p] + 1);
            // A peak's Value is the raw data value at its pixel, not a fitted height.
            Assert.Equal(frame.Data[all[1].PixelPosition], all[1].Value);

            // the two highest, in pixel order
            var two = frame.SearchPeaksAutomatic(0, 2);
            // Asking for 2 keeps the two highest peaks, 1200 at 250 and 800 at 400, and drops the
            // 500 peak at 100. The result is still in pixel order.
            Assert.Equal(2, two.Count);
            Assert.InRange(two[0].PixelPosition, 249, 251);
            Assert.InRange(two[1].PixelPosition, 399, 401);
            // a threshold above every peak finds none
            Assert.Empty(frame.SearchPeaks(0, 1e6, false, 0, 0));
        }
    }
}
