using System.Collections.Generic;
using System.Linq;

using System.Windows.Media;

using PeldaRa.Document;

namespace PeldaRa.Controls.Classes
{
    public class SettingsColorFilter
    {
        /// <summary>
        /// The name of the filter. This name is human readable, and used in the colorFilter combobox.
        /// </summary>
        public string Name = "filter";

        /// <summary>
        /// The list of Color used when drawing the image to convert data value into Color. This list is also used in the Color Filter ComboBox to set the 
        /// default values when entering this list.
        /// </summary>
        public List<Color> Colors = new List<Color>();

        /// <summary>
        /// If set to false, colors can't be modified within the ColorFilter combobox. The edit button is not visible anymore once the color filter is selected.
        /// </summary>
        public bool CanEdit = true;

        /// <summary>
        /// Create the ColorFilter from the current settings
        /// </summary>
        /// <returns>An instance of PeldaRa.Document.ColorFilter corresponding to the current settings</returns>
        public ColorFilter GetColorFilter()
        {
            // A colour table needs at least two entries to interpolate between.
            ColorFilter filter = new ColorFilter();

            // An empty list falls back to black to white. A single colour is doubled, so every
            // value maps to that colour.
            if (Colors.Count == 0) 
                filter.ColorTable = new Color[] { System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White };
            else if (Colors.Count == 1)
                filter.ColorTable = new Color[] { Colors[0], Colors[0] };
            else
                filter.ColorTable = Colors.ToArray();

            // Precomputes 4096 colour steps across the table, so data values map to colours by
            // lookup.
            filter.GenerateLookupTable(filter.ColorTable, 4096);

            return filter;
        }
    }
}
