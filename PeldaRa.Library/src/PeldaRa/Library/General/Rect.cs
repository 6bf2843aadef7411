namespace PeldaRa.Library.General
{
    /// <summary>
    /// A pixel region given by its edges; a class, so that null means "no region".
    /// </summary>
    public class Rect
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public double Width { get { return Right - Left; } }
    }
}
