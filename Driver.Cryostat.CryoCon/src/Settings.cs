using System.Collections.Generic;

namespace Cryostat.CryoCon
{
    /// <summary>
    /// Globale Einstellungsdatei für Cryostaten von CryoCon
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Liste der Cryostaten
        /// </summary>
        public List<CryostatSettings> Cryostats = new List<CryostatSettings>();
    }
}
