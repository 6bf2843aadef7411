/*
 * Base WPF control for a calibration plug-in's UI; Init reports success and Exit does nothing
 * unless overridden.
 */
using System.Windows.Controls;

namespace PeldaRa.Library.PlugInSystem
{
    public class CalibrationUIBase : UserControl
    {
        public IApplication Application { get { return Global.application; } }

        public virtual bool Init(CalibrationBase calibrationBase)
        {
            return true;
        }
        public virtual void Exit()
        {
        }
    }
}
