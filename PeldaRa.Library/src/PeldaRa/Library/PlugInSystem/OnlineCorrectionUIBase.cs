/*
 * Base WPF control for an online-correction plug-in's UI; Init reports success and Exit does
 * nothing unless overridden.
 */
using System.Windows.Controls;

namespace PeldaRa.Library.PlugInSystem
{
    public class OnlineCorrectionUIBase : UserControl
    {
        public IApplication Application { get { return Global.application; } }

        public virtual bool Init(OnlineCorrectionBase onlineCorrectionBase)
        {
            return true;
        }
        public virtual void Exit()
        {
        }
    }
}
