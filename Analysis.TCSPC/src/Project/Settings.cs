/*
 * Has no properties, so serializing it through Global stores no values.
 */
namespace Project
{
    public class Settings
    {
        public Settings()
        {
        }
    }
}
