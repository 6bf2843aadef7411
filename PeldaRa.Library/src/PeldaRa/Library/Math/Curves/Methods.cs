namespace PeldaRa.Library.Math.Curves
{
    /// <summary>
    /// Value of one peak at x, width the full width at half maximum: a Gauss curve for Gauss, else the
    /// default form (Lorentz).
    /// </summary>
    public static class Methods
    {
        public static double GetValue(double x, double center, double width, double height, CurveType type)
        {
            if (type == CurveType.Gauss) return new GaussCurve(0, center, width, height).ValueAt(x);
            return LorentzCurve.GetValue(x, center, width, height);
        }
    }
}
