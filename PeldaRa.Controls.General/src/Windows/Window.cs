/*
 * Ribbon window that opens centered on its owner; its name hides System.Windows.Window in this
 * namespace, which is why other windows here write that base type in full.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using System.Windows;

namespace PeldaRa.Controls.General.Windows
{
    /// <summary>
    /// Window Class
    /// </summary>
    public class Window : RibbonWindow
    {
        #region Public Constructors

        public Window()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        #endregion Public Constructors
    }
}
