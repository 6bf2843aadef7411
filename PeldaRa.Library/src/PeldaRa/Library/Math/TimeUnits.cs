/*
 * Time units ordered from smallest to largest, each with an explicit number.
 */
namespace PeldaRa.Library.Math
{
    public enum TimeUnits
    {
        microSecond = 0,
        milliSecond = 1,
        second = 2, 
        minute =3, 
        hour = 4
    }
}
