namespace PeldaRa.Library.Math.Curves
{
    /// <summary>
    /// Gaussian peak curve with the same parameters as <see cref="LorentzCurve"/>: Height at Location, half of it at
    /// Location ± Width / 2 (Width is the full width at half maximum). Like the Lorentzian, ValueAt leaves Offset out.
    /// </summary>
    public class GaussCurve : ICurve
    {
        public double Offset { get; set; }
        public double Location { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public GaussCurve(double offset, double location, double width, double height)
        {
            Init(offset, location, width, height);
        }

        public void Init(double offset, double location, double width, double height)
        {
            Offset = offset;
            Location = location;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Zero width gives a flat zero curve, as for the Lorentzian.
        /// </summary>
        public double ValueAt(double x)
        {
            if (Width == 0) return 0;
            double d = (x - Location) / Width;
            return Height * System.Math.Exp(-4 * System.Math.Log(2) * d * d);
        }
    }
}
