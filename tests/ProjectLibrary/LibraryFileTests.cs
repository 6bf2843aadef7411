/*
 * Writes Project.library files into the temp folder and reads them back: an index header whose
 * description is too long, a one-peak entry that still scores a match, the scaling of a single
 * peak value, and a string longer than one read chunk. Each test deletes its file in a finally
 * block, so a failed assertion leaves no file behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Project.library;
using Xunit;

namespace PeldaRa.Tests.ProjectLibrary
{
    /// <summary>The library files of Project.Library (.sii index, .sip peaks) that the search reads.</summary>
    public class LibraryFileTests
    {
        [Fact]
        public void LongHeaderTextKeepsTheIndexReadable()
        {
            string name = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sii");
            IndexFile index = new IndexFile(null);
            index.Header = new IndexFileHeader { libraryVersion = 1, manufacturer = "m", description = new string('d', 100), copyright = "c", isEditable = 1, numberOfSpectra = 1, yUnit = 2, yresolution = 2 };
            // One pointer in each list matches numberOfSpectra = 1.
            index.pointersSpectrum.Add(1);
            index.pointersTextInformation.Add(0);
            index.pointersPeaks.Add(0);
            try
            {
                index.WriteFile(name);
                IndexFile read = new IndexFile(null);
                Assert.True(read.ReadFile(name));
                Assert.Equal(new string('d', 80), read.Header.description);
                Assert.Equal("c", read.Header.copyright);
                Assert.Equal(1u, read.Header.numberOfSpectra);
                Assert.Equal(new List<uint> { 1 }, read.pointersSpectrum);
            }
            finally
            {
                File.Delete(name);
            }
        }

        [Fact]
        public void EntryWithOnePeakStillMatches()
        {
            string name = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sip");
            Project.library.Library library = new Project.library.Library();
            // PeakFile looks up entries through the library's IndexFile, so the index needs the
            // peak pointer for entry 0 that ReadPeaks(0) asks for.
            library.IndexFile = new IndexFile(library);
            library.IndexFile.pointersPeaks.Add(0);
            PeakFile writer = new PeakFile(library);
            writer.CreateFile(name);
            writer.AddToFile(new List<Peak> { new Peak { PositionInWavenumbers = 1332, Value = 80 } });
            writer.CloseFile();
            try
            {
                PeakFile peaks = new PeakFile(library);
                Assert.True(peaks.Open(name));
                Assert.True(peaks.ReadPeaks(0));
                // The query peak has value 1 against the stored 80, yet the score is 100, so the
                // match in this case depends on position, not on height.
                double score = peaks.ComparePeaks(new List<Peak> { new Peak { PositionInWavenumbers = 1332, Value = 1 } }, 5, 0.1, out int valid, out List<Peak> found);
                Assert.Equal(100, score);
            }
            finally
            {
                File.Delete(name);
            }
        }

        [Fact]
        public void SinglePeakIsStoredAtFullScale()
        {
            string name = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sip");
            // Writing needs no library, so null is passed.
            PeakFile writer = new PeakFile(null);
            writer.CreateFile(name);
            writer.AddToFile(new List<Peak> { new Peak { PositionInWavenumbers = 1332, Value = 80 } });
            writer.CloseFile();
            try
            {
                // Header byte (peak count), then the uint position and the ushort value.
                byte[] bytes = File.ReadAllBytes(name);
                Assert.Equal(1332u, BitConverter.ToUInt32(bytes, 1));
                // The only peak is also the largest, so its value 80 is stored as 65535, the
                // ushort maximum.
                Assert.Equal(65535, BitConverter.ToUInt16(bytes, 5));
            }
            finally
            {
                File.Delete(name);
            }
        }

        [Fact]
        public void StringLongerThanOneChunkIsReadWhole()
        {
            string name = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sit");
            string text = new string('x', 200);
            // 200 UTF-16 characters take 400 bytes, followed by 100 NUL characters.
            File.WriteAllBytes(name, Encoding.Unicode.GetBytes(text + new string('\0', 100)));
            try
            {
                // Open and ReadString are internal.
                STJ_Library stj = new STJ_Library();
                // Open and ReadString are not public, so they are reached by reflection with
                // BindingFlags.NonPublic; Open returns a bool.
                Assert.True((bool)typeof(STJ_Library).GetMethod("Open", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(stj, new object[] { name }));
                // Type.EmptyTypes picks the ReadString overload with no parameters.
                MethodInfo readString = typeof(STJ_Library).GetMethod("ReadString", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                Assert.Equal(text, (string)readString.Invoke(stj, null));
            }
            finally
            {
                File.Delete(name);
            }
        }
    }
}
