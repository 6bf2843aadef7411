/*
 * Holds the plugin's stored window size, 800 by 600 by default, and the name of the last selected
 * detector.
 */
using System.Windows.Controls;
using System.Windows;
using PeldaRa.Library.Tools;

namespace DetectorIdsPeak
{
    public class Settings
    {
        public Size WindowSize = new Size(800,600);
        public string LastSelectedDetector = "";

        public Settings()
        {
             
        }
    }
}
