/*
 * XML root object holding the saved settings of every known controller.
 */
using System.Collections.Generic;
namespace Cryostat
{
    public class Settings
    {
        public List<CryostatSettings> Cryostats = new List<CryostatSettings>();
    }
}
