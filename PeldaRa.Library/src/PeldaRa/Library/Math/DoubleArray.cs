namespace PeldaRa.Library.Math
{
    /// <summary>
    /// A double array passed as one object.
    /// </summary>
    public class DoubleArray
    {
        public double[] Value;

        public DoubleArray(int length)
        {
            Value = new double[length];
        }
    }
}
