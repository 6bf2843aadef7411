/*
 * Hosts the trigger settings for a detector, made of one trigger-response selector. Init stores
 * detector and parent and, only when the detector is open, gives the selector this control as its
 * parent; Update forwards to the selector, which does nothing until initialised. SaveSettings
 * writes nothing, as the selector stores its index in the settings on every selection change.
 */
using GalneTec.Raptor.Classes;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;

namespace GalneTec.Controls
{
    public partial class Trigger : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        ///<summary>
        /// Global access to the application.
        ///</summary>
        public PeldaRa.Library.PlugInSystem.IApplication Application => PeldaRa.Library.Global.application;

        public GalneTec.Raptor.Detector detector = null;

        public GalneTec.Controls.Settings parent = null;

        public Trigger()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(GalneTec.Raptor.Detector detector, GalneTec.Controls.Settings parentControl)
        {
            this.parent = parentControl;
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;
            this.ctrlTriggerResponse.Init(this);
        }

        public void Update()
        {
            this.ctrlTriggerResponse.Update();
        }

        public void SaveSettings()
        {
            if (this.detector == null || !this.detector.IsOpen)
                return;
        }
    }
}
