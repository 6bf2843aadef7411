/*
 * Split wrappers that return null for null input instead of throwing; the string-separator form
 * keeps empty entries.
 */
namespace PeldaRa.Library.Tools
{
	public class Strings
	{
        public static string[] Split(string str, char splitChar)
        {
            if (str == null)
                return null;
            return str.Split(splitChar);
        }

        public static string[] Split(string str, string splitString)
        {
            if (str == null)
                return null;
            return str.Split(new string[] { splitString }, System.StringSplitOptions.None);
        }
    }
}
