using System;
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Controls.Docking;

namespace PeldaRa.Controls.Acquisition
{
    /// <summary>
    /// Acquisition floating window
    /// </summary>
    public class AcquisitionWindow : PeldaRa.Controls.Docking.ContentWindow
    {
        /// <summary>
        /// Acquisition control
        /// </summary>
        public AcquisitionControl AcquisitionControl;
 
        /// <summary>
        /// Show acquisition window
        /// </summary>
        /// <param name="dockSite">Dock site, where pane is shown</param>
        public AcquisitionWindow(DockSite dockSite)
            : base(dockSite)
        {
            // The pane may float in its own window and be closed by the user.
            this.CanRaft = true;
            this.CanClose = true;
            this.AcquisitionControl = new AcquisitionControl();
            this.Content = this.AcquisitionControl;
            this.Title   = "Acquisition";
            // Loaded and Unloaded fire whenever the pane enters or leaves the visual tree, not
            // only on first show and close, so Opened and Closing may run more than once.
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded +=new RoutedEventHandler(OnUnloaded);
  
        }
        /// <summary>
        /// Window is opened
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            Opened();
        }

        /// <summary>
        /// Window is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            Closing();
        }

        /// <summary>
        /// Override. Window became active
        /// </summary>
        public override void Activated()
        {
            // Activation changes go straight to the hosted control created in the constructor.
            AcquisitionControl.Activated();
        }

        /// <summary>
        /// Override. Windows became inactive
        /// </summary>
        public override void Deactivated()
        {
            AcquisitionControl.Deactivated();
        }

        /// <summary>
        /// Override. Before window is closed
        /// </summary>
        public override void Closing()
        {

        }
    }
}
