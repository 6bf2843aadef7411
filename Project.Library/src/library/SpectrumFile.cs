/*
 * Reads and writes one spectrum file of the library. A file starts with a one-byte xUnit. Each
 * spectrum record is a 20-byte header (laser wavelength as a double, then the point count and the
 * first and last wavenumber as 32-bit values) followed by one 16-bit intensity per point. Reading
 * goes through Open, then ReadSpectrum or ReadDocument with an index whose offset comes from the
 * library's index file. Writing goes through CreateFile, then AddToFile for each document, then
 * CloseFile. Header holds the last record read or written, and DataPoints holds the last
 * intensities read.
 */
using System;
using System.Collections.Generic;

using PeldaRa.Document;
using System.IO;
using System.Windows;
using PeldaRa.Library.Math;

namespace Project.library
{
    public class SpectrumFile
    {
        /// <summary>
        /// Supplies the per-spectrum offsets for reading and the x resolution for writing.
        /// </summary>
        Library library;
        public byte xUnit;

        public SpectrumFileHeader Header;

        /// <summary>
        /// Holds the whole file in memory after Open, and every read goes through it.
        /// </summary>
        STJ_Library STJ = new STJ_Library();

        FileStream fs = null;
        BinaryWriter bw = null;

        public SpectrumFile(Library library)
        {
            this.library = library;
        }

        /// <summary>
        /// Returns false when the file cannot be loaded or is too short to hold the leading xUnit
        /// byte.
        /// </summary>
        public bool Open(string filename)
        {
            if (STJ.Open(filename) == true)
            {
                try
                {
                    xUnit = STJ.ReadByte(); 
                }
                catch
                {
                    Close();
                    return false;
                }

                return true;
            }
            return false;
        }

        public void Close()
        {
            STJ.Close();
        }

        public bool ReadSpectrum(int index)
        {
            try
            {
                // An index out of range, or data that ends before the header and all points are
                // read, throws here or below, and the catch turns it into false.
                uint position = library.IndexFile.pointersSpectrum[index];
                STJ.SetFilePosition(position);

                // read header
                Header = ReadHeader();

                // read intensities
                ReadIntensities();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the record cannot be read. The spectrum is first loaded at full length
        /// so that a calibration array covering every point can be built. The data is then trimmed
        /// to the span between the first and last non-zero points, and the calibration is
        /// re-anchored to the values at the two cut ends. Afterwards DataPoints holds the trimmed
        /// values.
        /// </summary>
        public PeldaRa.Document.Document ReadDocument(int index)
        {
            if (ReadSpectrum(index) == true)
            {
                PeldaRa.Document.Document doc = new PeldaRa.Document.Document();

                // Find proper range of data
                int firstNonZero = 0;
                // firstNonZero ends up as the first non-zero index, and lastNonZero as the last
                // one. If every point is zero, both stay 0 and only point 0 is kept.
                for (int i = 0; i < DataPoints.Count; i++)
                {
                    if (DataPoints[i] != 0)
                    {
                        firstNonZero = i;
                        break;
                    }
                }

                int lastNonZero = 0;
                for (int i = DataPoints.Count - 1; i >= 0; i--)
                {
                    if (DataPoints[i] != 0)
                    {
                        lastNonZero = i;
                        break;
                    }
                }

                List<double> cutData = new List<double>();
                for (int i = firstNonZero; i <= lastNonZero; i++)
                    cutData.Add(DataPoints[i]);

                // Real data
                doc.GenerateFrames(DataPoints.Count, 1, 1);
                for (int i = 0; i < DataPoints.Count; i++)
                    doc.Frames[0].SetValueAt(i, 0, DataPoints[i]);

                // The first and last points are tied to the stored wavenumber range, and
                // GetCalibrationArray expands that into one value per point of the full data.
                doc.xCalibration = new xCalibration(doc, PeldaRa.Document.CalibType.Polynomial, PeldaRa.Library.Math.Unit.absWavenumber);
                doc.xCalibration.DisplayUnit = PeldaRa.Library.Math.Unit.absWavenumber;
                doc.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, Header.FromWavenumbers));
                doc.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(Header.NoOfDataPoints, Header.ToWavenumbers));
                doc.xCalibration.Unit = Unit.absWavenumber;
                doc.xCalibration.LaserWave = Header.LaserWavelength;
                // ValueArray must be built before DataPoints is replaced, because firstNonZero and
                // lastNonZero index into the full-length array.
                doc.xCalibration.ValueArray = doc.GetCalibrationArray();

                doc.xCalibration.Type = CalibType.spline;
                doc.xCalibration.Unit = Unit.Pixel;

                // Cut data
                DataPoints = cutData;
        
                // The frames are regenerated at the trimmed length, replacing the full-length
                // frame.
                doc.GenerateFrames(DataPoints.Count, 1, 1);
                for (int i = 0; i < DataPoints.Count; i++)
                    doc.Frames[0].SetValueAt(i, 0, DataPoints[i]);

                doc.xCalibration.InterpolationPointArray.Clear();
                // With firstNonZero 10 and lastNonZero 989, the cut keeps 980 points. Point 1 gets
                // ValueArray[10] and point 980 gets ValueArray[989].
                doc.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, doc.xCalibration.ValueArray[firstNonZero]));
                doc.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(DataPoints.Count, doc.xCalibration.ValueArray[lastNonZero]));

                return doc;

            }

            return null;
        }

        /// <summary>
        /// The field order matches WriteHeader: an 8-byte double, then three 4-byte unsigned
        /// values, 20 bytes in all.
        /// </summary>
        private SpectrumFileHeader ReadHeader()
        {
            SpectrumFileHeader header = new SpectrumFileHeader();
            header.LaserWavelength = STJ.ReadDouble();
            header.NoOfDataPoints = STJ.ReadLong();
            header.FromWavenumbers = STJ.ReadLong();
            header.ToWavenumbers = STJ.ReadLong();

            return header;
        }

        public List<double> DataPoints = new List<double>();
        /// <summary>
        /// Reads NoOfDataPoints 16-bit values. Running out of data makes ReadWord throw, and
        /// ReadSpectrum reports that as false.
        /// </summary>
        private bool ReadIntensities()
        {
            DataPoints.Clear();
            for (uint i = 0; i < Header.NoOfDataPoints; i++)
            {
                DataPoints.Add(STJ.ReadWord());
            }

            return true;
        }

        /// <summary>
        /// Creates or overwrites the file and writes the leading xUnit byte, fixed at 1, which Open
        /// reads back. It must run before AddToFile, which writes through the same writer.
        /// </summary>
        public bool CreateFile(string filename)
        {
            fs = new FileStream(filename, FileMode.Create);
            bw = new BinaryWriter(fs);

            if (bw == null)
                return false;

            // Write xUnit
            bw.Write((byte)1);
            return true;
        }

        /// <summary>
        /// Appends one spectrum record and returns its size in bytes, or returns 0 with nothing
        /// written when linearization fails.
        /// </summary>
        public int AddToFile(PeldaRa.Document.Document document)
        {
            // Interpolate frame
            Frame linearFrame = document.Frames[0].Clone();
            double[] wavenumbers = document.GetCalibrationArray(Unit.absWavenumber, false, false);

            bool result = linearFrame.Linearize(wavenumbers, library.LibraryFile.xResolution, false);
            if (result == false)
                return 0;

            // Scaling to 0..65535 keeps each value inside UInt16 range for the 16-bit write below.
            linearFrame.Normalize(0, 65535);

            Header.NoOfDataPoints = (uint)linearFrame.xDim;
            Header.LaserWavelength = document.xCalibration.LaserWave;
            // The range comes from the ends of the source calibration and is truncated to whole
            // wavenumbers, so 150.7 is stored as 150.
            Header.FromWavenumbers = (uint)wavenumbers[0];
            Header.ToWavenumbers = (uint)wavenumbers[wavenumbers.Length - 1];

            // Header
            WriteHeader(bw);

            // Data points
            for (int i = 0; i < (int)Header.NoOfDataPoints; i++)
            {
                double v = linearFrame.GetValueAt(i, 0, Double.NaN);

                // The cast drops the fraction, so 1234.9 is written as 1234.
                bw.Write((UInt16)v);
            }

            // The size is 20 header bytes plus 2 bytes per point, so 1000 points give 2020 bytes.
            return 20 + linearFrame.xDim * 2;
        }

        /// <summary>
        /// The writer is closed before the stream underneath it.
        /// </summary>
        public void CloseFile()
        {
            bw.Close();
            fs.Close();
        }

        /// <summary>
        /// The field order must match ReadHeader for written records to read back.
        /// </summary>
        private void WriteHeader(BinaryWriter bw)
        {
            bw.Write(Header.LaserWavelength);
            bw.Write(Header.NoOfDataPoints);
            bw.Write(Header.FromWavenumbers);
            bw.Write(Header.ToWavenumbers);
        }

        private bool WriteIntensities()
        {
            if (DataPoints == null || DataPoints.Count == 0 || Header.NoOfDataPoints != DataPoints.Count)
                return false;

            for (int i = 0; i < Header.NoOfDataPoints; i++)
            {
                double tmp = DataPoints[i];
                bw.Write((UInt16)tmp);
            }

            return true;
        }
    }
}
