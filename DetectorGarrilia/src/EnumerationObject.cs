/*
 * Pairs a name string with an integer value, defaulting to empty and zero.
 */
namespace DetectorGarrilia
{
    public class EnumerationObject
    {
        public string Name = "";
        public int Value = 0;
    }
}
