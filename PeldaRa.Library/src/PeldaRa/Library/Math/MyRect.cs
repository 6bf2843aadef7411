namespace PeldaRa.Library.Math
{
    /// <summary>
    /// A pixel region (<see cref="General.Rect"/>) under the name that Setup and Document import.
    /// </summary>
    public class MyRect : General.Rect
    {
    }
}
