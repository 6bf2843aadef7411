using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Newtonsoft.Json;
using PeldaRa.Library.Tools;
using Unit = PeldaRa.Library.Math.Unit;

namespace PeldaRa.Document
{
    /// <summary>
    /// The calibration of one document axis: turns pixel positions into values. ValueArray holds
    /// one value per pixel in Unit; Linear and Polynomial calibrations derive the values from the
    /// InterpolationPointArray (X = pixel, Y = value). Values are shown in DisplayUnit.
    /// </summary>
    [Serializable]
    public class Calibration
    {
        [JsonIgnore]
        public Document document = null;

        public CalibType Type = CalibType.Counts;
        public Unit Unit = Unit.Manual;
        public Unit DisplayUnit = Unit.Manual;
        public double LaserWave = 0.0;
        public string Label = "";
        public bool UseAutoLabel = true;
        public bool IsReversed = false;
        public bool ShowReversed = false;
        public double[] ValueArray = null;
        public double[] DisplayArray = null;
        public List<Point> InterpolationPointArray = new List<Point>();

        public Calibration() { }

        public Calibration(CalibType type, Unit unit)
        {
            Type = type;
            Unit = unit;
            DisplayUnit = unit;
        }

        /// <summary>Copies all settings of the source; the arrays are copied too.</summary>
        public Calibration(Calibration source)
        {
            if (source == null) return;
            document = source.document;
            Type = source.Type;
            Unit = source.Unit;
            DisplayUnit = source.DisplayUnit;
            LaserWave = source.LaserWave;
            Label = source.Label;
            UseAutoLabel = source.UseAutoLabel;
            IsReversed = source.IsReversed;
            ShowReversed = source.ShowReversed;
            ValueArray = source.ValueArray == null ? null : (double[])source.ValueArray.Clone();
            DisplayArray = source.DisplayArray == null ? null : (double[])source.DisplayArray.Clone();
            InterpolationPointArray = source.InterpolationPointArray == null ? new List<Point>() : new List<Point>(source.InterpolationPointArray);
        }

        /// <summary>Back to an uncalibrated pixel axis; the document link stays.</summary>
        public void Reset()
        {
            Type = CalibType.Counts;
            ValueArray = null;
            DisplayArray = null;
            InterpolationPointArray = new List<Point>();
        }

        /// <summary>Number of pixels: the document's x-dimension, else the value array's length.</summary>
        private int Length
        {
            get
            {
                if (document != null && document.xDim > 0) return document.xDim;
                return ValueArray == null ? 0 : ValueArray.Length;
            }
        }

        private double ToDisplay(double value)
        {
            if (Unit == DisplayUnit) return value;
            return PeldaRa.Library.Math.Conversion.ChangeUnit(value, Unit, DisplayUnit, LaserWave);
        }

        /// <summary>Values in Unit when raw, else in DisplayUnit.</summary>
        private double[] Convert(double[] values, bool raw)
        {
            if (values == null || raw) return values;
            return values.Select(ToDisplay).ToArray();
        }

        #region Arrays
        /// <summary>
        /// The calibrated value of each pixel, in Unit (useNanometer) or DisplayUnit: from the
        /// interpolation points for Linear and Polynomial, else the value array (pixel numbers 1..n
        /// when there is none).
        /// </summary>
        public double[] GetArray(bool useNanometer, int binning = 1, int offset = 0, bool isReversed = false)
        {
            double[] values;
            switch (Type)
            {
                case CalibType.Linear: values = GetLinearArray(true); break;
                case CalibType.Polynomial: values = GetPolynomialArray(true); break;
                default: values = ValueArray == null ? GetCountArray(false) : (double[])ValueArray.Clone(); break;
            }
            if (binning > 1 || offset > 0)
            {
                if (binning < 1) binning = 1;
                int count = System.Math.Max(0, (values.Length - offset) / binning);
                double[] binned = new double[count];
                for (int i = 0; i < count; i++)
                    binned[i] = values.Skip(offset + i * binning).Take(binning).Average();
                values = binned;
            }
            if (isReversed) Array.Reverse(values);
            return Convert(values, useNanometer);
        }

        public double[] GetArray(Unit unit)
        {
            return GetArray(true).Select(v => PeldaRa.Library.Math.Conversion.ChangeUnit(v, Unit, unit, LaserWave)).ToArray();
        }

        /// <summary>The value array in Unit (raw) or DisplayUnit; null when there is none.</summary>
        public double[] GetArrayByValueArray(bool raw = false)
        {
            return ValueArray == null ? null : Convert((double[])ValueArray.Clone(), raw);
        }

        /// <summary>Pixel numbers 1..n; raw gives the pixel indices 0..n-1.</summary>
        public double[] GetCountArray(bool raw = false)
        {
            double[] values = new double[Length];
            for (int i = 0; i < values.Length; i++) values[i] = raw ? i : i + 1;
            return values;
        }

        /// <summary>
        /// Straight line through the first and last interpolation point, evaluated at the pixels
        /// 1..n, n being the last point's pixel. Without two points the pixel numbers are returned.
        /// </summary>
        public double[] GetLinearArray(bool useNanometer = false)
        {
            if (InterpolationPointArray == null || InterpolationPointArray.Count < 2) return Convert(GetCountArray(false), useNanometer);
            return Convert(GetLinearArray((int)System.Math.Round(InterpolationPointArray.Last().X)), useNanometer);
        }

        /// <summary>The line through the first and last interpolation point at the pixels 1..count.</summary>
        public double[] GetLinearArray(int count)
        {
            Point first = InterpolationPointArray.First();
            Point last = InterpolationPointArray.Last();
            double slope = last.X == first.X ? 0 : (last.Y - first.Y) / (last.X - first.X);
            double[] values = new double[System.Math.Max(0, count)];
            for (int i = 0; i < values.Length; i++) values[i] = first.Y + (i + 1 - first.X) * slope;
            return values;
        }

        /// <summary>count values evenly spaced from 'from' to 'to'.</summary>
        public double[] GetLinearArray(double from, double to, int count)
        {
            double[] values = new double[System.Math.Max(0, count)];
            for (int i = 0; i < values.Length; i++) values[i] = count == 1 ? from : from + i * (to - from) / (count - 1);
            return values;
        }

        /// <summary>
        /// Least-squares polynomial through the interpolation points (order = points - 1, at most 3),
        /// evaluated at the pixel indices 0..n-1.
        /// </summary>
        public double[] GetPolynomialArray(bool useNanometer)
        {
            if (InterpolationPointArray == null || InterpolationPointArray.Count < 2) return Convert(GetCountArray(false), useNanometer);
            int order = System.Math.Min(3, InterpolationPointArray.Count - 1);
            double[] coeff = MathNet.Numerics.Fit.Polynomial(InterpolationPointArray.Select(p => p.X).ToArray(), InterpolationPointArray.Select(p => p.Y).ToArray(), order);
            double[] values = new double[Length];
            for (int i = 0; i < values.Length; i++) values[i] = MathNet.Numerics.Polynomial.Evaluate(i, coeff);
            return Convert(values, useNanometer);
        }
        #endregion

        #region Single values
        /// <summary>The value at the pixel in Unit, or null outside the axis.</summary>
        public double? GetValueAtPosition(int position)
        {
            double[] values = GetArray(true);
            if (position < 0 || position >= values.Length) return null;
            return values[position];
        }

        public double? GetValueAtPositionInNanometer(int position)
        {
            return GetValueAtPosition(position);
        }

        public double? GetValueAtPositionInDisplayUnit(int position)
        {
            double? value = GetValueAtPosition(position);
            return value.HasValue ? ToDisplay(value.Value) : (double?)null;
        }

        /// <summary>
        /// The 1-based pixel whose value in the array lies nearest to the value; the value is given
        /// in 'unit' and converted into the calibration's Unit first. 0 for an empty array.
        /// </summary>
        public double GetPixelPositionFromValue(double[] array, double value, Unit unit = Unit.Nanometer)
        {
            if (array == null || array.Length == 0) return 0;
            if (unit != Unit) value = PeldaRa.Library.Math.Conversion.ChangeUnit(value, unit, Unit, LaserWave);
            int best = 0;
            for (int i = 1; i < array.Length; i++)
                if (System.Math.Abs(array[i] - value) < System.Math.Abs(array[best] - value)) best = i;
            return best + 1;
        }

        /// <summary>The label, or with UseAutoLabel the display unit's short name when it has one.</summary>
        public string GetAutoLabel()
        {
            if (!UseAutoLabel || DisplayUnit == Unit.Manual) return Label;
            var field = typeof(Unit).GetField(DisplayUnit.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description == null ? DisplayUnit.ToString() : description.Description;
        }
        #endregion

        #region Files
        public void WriteXml(XmlTextWriter xmlOut, EncodingType encoding = EncodingType.Ascii)
        {
            xmlOut.WriteStartElement("Calibration");
            xmlOut.WriteAttributeString("Type", Type.ToString());
            xmlOut.WriteAttributeString("Unit", Unit.ToString());
            xmlOut.WriteAttributeString("DisplayUnit", DisplayUnit.ToString());
            xmlOut.WriteAttributeString("LaserWave", LaserWave.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            xmlOut.WriteAttributeString("Label", Label ?? "");
            xmlOut.WriteAttributeString("UseAutoLabel", UseAutoLabel.ToString());
            xmlOut.WriteAttributeString("IsReversed", IsReversed.ToString());
            xmlOut.WriteAttributeString("Points", Frame.ToBase64(InterpolationPointArray.SelectMany(p => new[] { p.X, p.Y }).ToArray()));
            if (ValueArray != null) xmlOut.WriteAttributeString("ValueArray", Frame.ToBase64(ValueArray));
            xmlOut.WriteEndElement();
        }

        /// <summary>Reads the attributes of the current "Calibration" element.</summary>
        public void ReadXml(XmlTextReader xmlIn, EncodingType encoding = EncodingType.Ascii)
        {
            Type = (CalibType)Enum.Parse(typeof(CalibType), xmlIn.GetAttribute("Type") ?? "Counts");
            Unit = (Unit)Enum.Parse(typeof(Unit), xmlIn.GetAttribute("Unit") ?? "Manual");
            DisplayUnit = (Unit)Enum.Parse(typeof(Unit), xmlIn.GetAttribute("DisplayUnit") ?? Unit.ToString());
            LaserWave = double.Parse(xmlIn.GetAttribute("LaserWave") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
            Label = xmlIn.GetAttribute("Label") ?? "";
            UseAutoLabel = bool.Parse(xmlIn.GetAttribute("UseAutoLabel") ?? "True");
            IsReversed = bool.Parse(xmlIn.GetAttribute("IsReversed") ?? "False");
            InterpolationPointArray = new List<Point>();
            double[] xy = Frame.FromBase64(xmlIn.GetAttribute("Points") ?? "");
            for (int i = 0; i + 1 < xy.Length; i += 2) InterpolationPointArray.Add(new Point(xy[i], xy[i + 1]));
            string values = xmlIn.GetAttribute("ValueArray");
            ValueArray = values == null ? null : Frame.FromBase64(values);
        }

        public void WriteToBinaryWriter(BinaryWriter bw)
        {
            bw.Write((UInt16)Type);
            bw.Write((UInt16)Unit);
            bw.Write((UInt16)DisplayUnit);
            bw.Write(LaserWave);
            bw.Write(Label ?? "");
            bw.Write(UseAutoLabel);
            bw.Write(InterpolationPointArray.Count);
            foreach (Point p in InterpolationPointArray) { bw.Write(p.X); bw.Write(p.Y); }
            bw.Write(ValueArray == null ? -1 : ValueArray.Length);
            if (ValueArray != null) foreach (double v in ValueArray) bw.Write(v);
        }

        public static Calibration FromBinaryReader(Document doc, BinaryReader br)
        {
            Calibration calib = new Calibration();
            calib.document = doc;
            calib.Type = (CalibType)br.ReadUInt16();
            calib.Unit = (Unit)br.ReadUInt16();
            calib.DisplayUnit = (Unit)br.ReadUInt16();
            calib.LaserWave = br.ReadDouble();
            calib.Label = br.ReadString();
            calib.UseAutoLabel = br.ReadBoolean();
            int points = br.ReadInt32();
            for (int i = 0; i < points; i++) calib.InterpolationPointArray.Add(new Point(br.ReadDouble(), br.ReadDouble()));
            int length = br.ReadInt32();
            if (length >= 0)
            {
                calib.ValueArray = new double[length];
                for (int i = 0; i < length; i++) calib.ValueArray[i] = br.ReadDouble();
            }
            return calib;
        }
        #endregion
    }

    /// <summary>The calibration of the x-axis (the spectral axis of a spectrum).</summary>
    [Serializable]
    public class xCalibration : Calibration
    {
        public xCalibration() { }

        public xCalibration(Document doc)
        {
            document = doc;
        }

        public xCalibration(Document doc, Calibration source) : base(source)
        {
            document = doc;
        }

        public xCalibration(Document doc, CalibType type, Unit unit) : base(type, unit)
        {
            document = doc;
        }

        public xCalibration Clone()
        {
            return new xCalibration(document, this);
        }
    }
}
