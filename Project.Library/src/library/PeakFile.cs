/*
 * Stores and compares the peak list of each library spectrum. During export, AddToFile scales peak
 * heights to 0..65535 and appends to the .sip file a count byte followed by a 32-bit wavenumber
 * and a 16-bit height per peak. It returns the bytes written so the caller can advance its offset.
 * For lookup, ReadPeaks seeks to the offset the index holds for an entry, reads that record into
 * Peaks and rescales heights to 0..1. CompareHighestPeak and ComparePeaks then score Peaks against
 * another list by matching positions and heights within given tolerances, giving a percentage.
 */
using System.Collections.Generic;

namespace Project.library
{
    public class PeakFile
    {
        Library library;

        public PeakFileHeader Header;
        STJ_Library STJ = new STJ_Library();

        System.IO.FileStream fs = null;
        System.IO.BinaryWriter bw = null;

        public List<Peak> Peaks = new List<Peak>();


        public PeakFile(Library library)
        {
            this.library = library;
        }

        public bool Open(string filename)
        {
            if (STJ.Open(filename))
            {
                return true;
            }
            return false;
        }
        public void Close()
        {
            STJ.Close();
        }
        /// <summary>
        /// Needs library.IndexFile loaded and this file opened with Open; returns false on a bad
        /// index or read error, and on success Peaks holds only this entry's list.
        /// </summary>
        public bool ReadPeaks(int index, double? laserwave = null)
        {
            try
            {

                uint p = library.IndexFile.pointersPeaks[index];
                STJ.SetFilePosition(p);
                Header = this.ReadHeader();
                ReadPeaks();
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The record starts with a single count byte, so at most 255 peaks are stored per
        /// spectrum.
        /// </summary>
        PeakFileHeader ReadHeader()
        {
            PeakFileHeader Header = new PeakFileHeader();
            Header.NoOfPeaks = STJ.ReadByte();

            return Header;
        }

        bool ReadPeaks()
        {
            Peaks.Clear();

            for (int i = 0; i < Header.NoOfPeaks; i++)
            {
                Peak p = new Peak();
                // Read as stored: a whole-number wavenumber and a 0..65535 height, the counterpart
                // of the uint and ushort that AddToFile writes.
                p.PositionInWavenumbers = STJ.ReadLong();
                p.Value = STJ.ReadWord();
                Peaks.Add(p);
            }
            // For stored heights 0, 32767 and 65535 the rescale below gives 0, about 0.5 and 1.
            double min = double.MaxValue;
            double max = double.MinValue;

            foreach (Peak p in Peaks)
            {
                min = System.Math.Min(p.Value, min);
                max = System.Math.Max(p.Value, max);
            }

            // Values are rescaled to 0..1. If all values are equal, dif is 0 and every value is
            // set to 1.
            double dif = max - min;

            for (int i = 0; i < Peaks.Count; i++)
            {
                Peaks[i].Value = dif == 0 ? 1 : (Peaks[i].Value - min) / dif;
            }
            return true;
        }

        public bool CreateFile(string filename)
        {
            fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
            bw = new System.IO.BinaryWriter(fs);
            if (bw == null) return false;
            return true;
        }
        /// <summary>
        /// Changes the Value of the caller's Peak objects in place; all peaks are rescaled, but
        /// only the first 255 are written.
        /// </summary>
        public int AddToFile(List<Peak> Peaks)
        {

            Header.NoOfPeaks = (byte)System.Math.Min(Peaks.Count, 255);

            //scaling
            //0-65535
            double min = double.MaxValue;
            double max = double.MinValue;

            foreach (Peak p in Peaks)
            {
                min = System.Math.Min(p.Value, min);
                max = System.Math.Max(p.Value, max);
            }

            // A single peak or equal values give dif 0; every value is then stored as 65535, which
            // ReadPeaks reads back as 1.
            double dif = max - min;



            for (int i = 0; i < Peaks.Count; i++)
            {
                //limit to 65535
                Peaks[i].Value = dif == 0 ? 1 : (Peaks[i].Value - min) / dif;
                // For heights 10, 20 and 30 this gives 0, 0.5 and 1, stored as 0, 32767 and 65535.
                Peaks[i].Value = (int)(Peaks[i].Value * 65535);
            }
            WriteHeader(bw);
            for (int i = 0; i < Header.NoOfPeaks; i++)
            {
                // The cast drops the fraction, so a position of 1085.7 is stored as 1085.
                bw.Write((uint)Peaks[i].PositionInWavenumbers);
                bw.Write((ushort)Peaks[i].Value);
            }

            // Byte size of the record: one count byte plus four bytes of position and two of
            // height per peak.
            return 1 + (6 * Header.NoOfPeaks);
        }
        public void CloseFile()
        {
            bw.Close();
            fs.Close();
        }


        //write as binary
        void WriteHeader(System.IO.BinaryWriter bw)
        {
            bw.Write(Header.NoOfPeaks);
        }


        //For comparing
        public double CompareHighestPeak(Peak peakDoc, double maxDiffWavenumbers, double maxDiffValue, out int numValidPoints, out List<Peak> FoundPeaks)
        {
            // Scores 100 when the tallest stored peak lies within both tolerances of peakDoc, else
            // 0; heights are compared directly, so peakDoc.Value must be on the 0..1 scale
            // ReadPeaks produces.
            FoundPeaks = new List<Peak>();

            if (Peaks.Count == 0 || peakDoc == null)
            {
                numValidPoints = 0;
                return 0;
            }

            double re = 0;

            double min = double.MaxValue;
            double max = double.MinValue;

            //sort ascending
            Peaks.Sort(CompareByPeakPositionInWavenumbers);

            int valid = 0;


            //find highest peak of peaks
            Peak highestPeak = new Peak();
            // The search starts from a zero-height peak at position 0, so if no stored peak is
            // above 0 that default is the one compared.
            foreach (Peak p in Peaks)
                if (p.Value > highestPeak.Value) highestPeak = p;

            //compare
            double dX = System.Math.Abs(peakDoc.PositionInWavenumbers - highestPeak.PositionInWavenumbers);
            double dY = System.Math.Abs(peakDoc.Value - highestPeak.Value);

            if (dX <= maxDiffWavenumbers && dY <= maxDiffValue)
            {
                numValidPoints = 1;
                return 100;
            }
            else
            {
                numValidPoints = 0;
                return 0;
            }
        }
        /// <summary>
        /// Returns the number of stored peaks matched in PeaksCompare divided by the smaller list
        /// size, times 100, with numValidPoints the count of stored peaks inside the shared range;
        /// both lists are sorted in place, so the caller's list order changes.
        /// </summary>
        public double ComparePeaks(List<Peak> PeaksCompare, double maxDiffWavenumbers, double maxDiffValue, out int numValidPoints, out List<Peak> FoundPeaks, bool highestValueFirst = true)
        {
            FoundPeaks = new List<Peak>();

            if (Peaks.Count == 0 || PeaksCompare.Count == 0)
            {
                numValidPoints = 0;
                return 0;
            }

            double re = 0;

            double min = double.MaxValue;
            double max = double.MinValue;

            //sort ascending
            Peaks.Sort(CompareByPeakPositionInWavenumbers);
            PeaksCompare.Sort(CompareByPeakPositionInWavenumbers);

            //get found peaks in range +-maxDiffWavenumbers and summarize difference

            if (highestValueFirst)
            {
                //find highest peak of peaks
                Peak highestPeak = new Peak();
                foreach (Peak p in Peaks)
                    if (p.Value > highestPeak.Value) highestPeak = p;

                //find highest peak of peaks to compare
                Peak highestPeakCompare = new Peak();
                foreach (Peak p in PeaksCompare)
                    if (p.Value > highestPeakCompare.Value) highestPeakCompare = p;

                //compare
                double dX = System.Math.Abs(highestPeakCompare.PositionInWavenumbers - highestPeak.PositionInWavenumbers);
                double dY = System.Math.Abs(highestPeakCompare.Value - highestPeak.Value);

                // With highestValueFirst, the tallest peaks of both lists must match within the
                // tolerances or the score is 0.
                if (!(dX <= maxDiffWavenumbers && dY <= maxDiffValue))
                {
                    numValidPoints = 0;
                    return 0;
                }
            }

            // min and max now bound the wavenumber range both lists cover; stored peaks further
            // outside it than the tolerance are ignored below.
            min = System.Math.Max(Peaks[0].PositionInWavenumbers, PeaksCompare[0].PositionInWavenumbers);
            max = System.Math.Min(Peaks[Peaks.Count - 1].PositionInWavenumbers, PeaksCompare[PeaksCompare.Count - 1].PositionInWavenumbers);

            //count found data points
            int num = 0;

            //the peak counts must not differ by more than half
            if ((double)System.Math.Min(Peaks.Count, PeaksCompare.Count) / System.Math.Max(Peaks.Count, PeaksCompare.Count) < 0.5)
            {
                // For example 4 stored peaks against 10 gives 0.4, below 0.5, so the score is 0.
                numValidPoints = 0;
                return 0;
            }

            // A stored peak of height 0, which after ReadPeaks is the lowest one, is never counted
            // or matched.
            foreach (Peak p in Peaks)
            {
                if (p.PositionInWavenumbers >= min - maxDiffWavenumbers && p.PositionInWavenumbers <= max + maxDiffWavenumbers &&
                    p.Value != 0)
                {
                    //only count if between A and B

                    //those are valid data points
                    num++;

                    //find same (-+x position -+y value) in the comparing list
                    foreach (Peak pc in PeaksCompare)
                    {
                        double difPos = System.Math.Abs(pc.PositionInWavenumbers - p.PositionInWavenumbers);
                        double difValue = System.Math.Abs(pc.Value - p.Value);

                        //compare deviation
                        if (difPos <= maxDiffWavenumbers && difValue <= maxDiffValue)
                        {
                            // Only the first compare peak within both tolerances counts, so each
                            // stored peak adds at most one match.
                            FoundPeaks.Add(p);
                            re++;
                            break;
                        }
                    }
                }
            }


            //rescale
            re = re / System.Math.Min(Peaks.Count, PeaksCompare.Count) ;
            // For 6 stored and 8 compare peaks with 5 matches, the score is 5 / 6 × 100, about
            // 83.3.
            numValidPoints = num;
            return re*100;
        }

        /// <summary>
        /// Ascending order by wavenumber for List.Sort; equal positions compare as 0.
        /// </summary>
        static int CompareByPeakPositionInWavenumbers(Peak x, Peak y)
        {
            if (x.PositionInWavenumbers == y.PositionInWavenumbers)
                return 0;
            if (x.PositionInWavenumbers > y.PositionInWavenumbers)
                return 1;
            else return -1;
        }
    }

    /// <summary>
    /// Position in wavenumbers and height; heights are 0..1 after ReadPeaks and 0..65535 just
    /// before AddToFile writes them.
    /// </summary>
    public class Peak
    {
        public double PositionInWavenumbers;
        public double Value;

        public override string ToString()
        {
            // Formats with the current culture, one decimal for position and three for height,
            // e.g. "1085.7;0.500".
            return PositionInWavenumbers.ToString("#0.0") + ";" + Value.ToString("#0.000");
        }
    }
}
