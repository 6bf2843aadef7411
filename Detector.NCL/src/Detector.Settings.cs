/*
 * Empty driver-wide settings type that Global loads and saves as XML.
 */
namespace Detector
{
    public class Settings 
    {
        public Settings() { }
    }
}
