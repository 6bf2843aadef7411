namespace PeldaRa.Library.Math
{
    /// <summary>
    /// Name of <see cref="General.Rect"/> in another version of the program.
    /// </summary>
    public class MyRect : General.Rect
    {
    }
}
