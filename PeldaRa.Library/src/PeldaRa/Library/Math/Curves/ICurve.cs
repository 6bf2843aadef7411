/*
 * Curve described by four parameters (offset, location, width, height); Init takes those same four
 * values at once, and ValueAt evaluates the curve at one x.
 */
namespace PeldaRa.Library.Math.Curves
{
    public interface ICurve
    {
        double Offset { get; set; }
        double Location { get; set; }
        double Width { get; set; }
        double Height { get; set; }
    
        void Init(double offset, double location, double width, double height);
        
        double ValueAt(double x);
    }
}
