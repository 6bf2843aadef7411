/*
 * Holds one named palette for graph and image views as public fields. The parameterless
 * constructor keeps the field defaults: two-entry background arrays of mid-gray then black, lime
 * crosshairs, an orange primary document colour and eight red child colours. The theme constructor
 * starts from those defaults and overwrites them in place for Light or Dark.
 */
using System.Windows.Media;

namespace PeldaRa
{
    public class ApplicationColorSet
    {
        /// <summary>
        /// Stays empty unless the theme constructor matches Light or Dark.
        /// </summary>
        public string Name = "";

        /// <summary>
        /// Field initializers run per instance, so each object gets its own arrays and the theme
        /// constructor's writes never reach another set.
        /// </summary>
        public Color[] GraphChartBackground = { Color.FromArgb(255, 128, 128, 128), Color.FromArgb(255, 0, 0, 0) };
        public Color[] GraphBackground = { Color.FromArgb(255, 128, 128, 128), Color.FromArgb(255, 0, 0, 0) };
        public Color GraphCrosshair = Colors.Lime;
        public Color GraphPrimaryDocument = Colors.Orange;
        /// <summary>
        /// Eight slots; both themes fill all eight with the same colours in the same order, so each
        /// index keeps its colour across themes.
        /// </summary>
        public Color[] GraphChildren = { Colors.Red, Colors.Red, Colors.Red, Colors.Red, Colors.Red, Colors.Red, Colors.Red, Colors.Red };

        public Color[] ImageChartBackground = { Color.FromArgb(255, 128, 128, 128), Color.FromArgb(255, 0, 0, 0) };
        public Color[] ImageBackground = { Color.FromArgb(255, 128, 128, 128), Color.FromArgb(255, 0, 0, 0) };
        public Color ImageCrosshair = Colors.Lime;

        public ApplicationColorSet()
        {
        }

        /// <summary>
        /// A theme value other than Light or Dark matches no case, leaving every field at its
        /// default and Name empty.
        /// </summary>
        public ApplicationColorSet(Themes theme)
        {
            // http://www.w3schools.com/colors/colors_names.asp

            switch (theme)
            {
                case Themes.Light:
                    {
                        Name = "Light";

                        // Both entries get the same white, so this two-entry background becomes
                        // one solid colour.
                        GraphChartBackground[0] = Color.FromArgb(255, 255, 255, 255);
                        GraphChartBackground[1] = Color.FromArgb(255, 255, 255, 255);
                        GraphBackground[0] = Color.FromArgb(255, 255, 255, 255);
                        GraphBackground[1] = Color.FromArgb(255, 255, 255, 255);
                        GraphCrosshair = Colors.Black;
                        GraphPrimaryDocument = Colors.DarkBlue;
                        GraphChildren[0] = Colors.Red;
                        GraphChildren[1] = Colors.Magenta;
                        GraphChildren[2] = Colors.Blue;
                        GraphChildren[3] = Colors.Brown;
                        GraphChildren[4] = Colors.YellowGreen;
                        GraphChildren[5] = Colors.PowderBlue;
                        GraphChildren[6] = Colors.Green;
                        GraphChildren[7] = Colors.Yellow;
                        // Copies the values just written, so the image chart background matches
                        // the graph chart background; Color is a struct, so later changes to one
                        // array leave the other alone.
                        ImageChartBackground[0] = GraphChartBackground[0];
                        ImageChartBackground[1] = GraphChartBackground[1];
                        ImageBackground[0] = Color.FromArgb(255, 255, 255, 255);
                        ImageBackground[1] = Color.FromArgb(255, 255, 255, 255);
                        ImageCrosshair = Colors.Black;
                        break;
                    }

                case Themes.Dark:
                    {
                        Name = "Dark";

                        // Dark differs from Light only in backgrounds, crosshairs and the primary
                        // document colour; the child colours are identical.
                        GraphChartBackground[0] = Color.FromArgb(255, 0, 0, 0);
                        GraphChartBackground[1] = Color.FromArgb(255, 0, 0, 0);
                        GraphBackground[0] = Color.FromArgb(255, 0, 0, 0);
                        GraphBackground[1] = Color.FromArgb(255, 0, 0, 0);
                        GraphCrosshair = Colors.Lime;
                        GraphPrimaryDocument = Colors.Orange;
                        GraphChildren[0] = Colors.Red;
                        GraphChildren[1] = Colors.Magenta;
                        GraphChildren[2] = Colors.Blue;
                        GraphChildren[3] = Colors.Brown;
                        GraphChildren[4] = Colors.YellowGreen;
                        GraphChildren[5] = Colors.PowderBlue;
                        GraphChildren[6] = Colors.Green;
                        GraphChildren[7] = Colors.Yellow;
                        ImageChartBackground[0] = GraphChartBackground[0];
                        ImageChartBackground[1] = GraphChartBackground[1];
                        ImageBackground[0] = Color.FromArgb(255, 0, 0, 0);
                        ImageBackground[1] = Color.FromArgb(255, 0, 0, 0);
                        ImageCrosshair = Colors.Lime;
                        break;
                    }
            }
        }
    }
}
