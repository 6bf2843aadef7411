/*
 * Registers the Andor detector driver with the host plug-in system by passing one new Driver to
 * RegisterDriverDetectorPlugIn.
 */
using System.Windows;
using System.Xaml;
using System.Windows.Controls;
using System.Windows.Media.Effects;

using PeldaRa;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using ATMCD64CS;

namespace DetectorAndor
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
