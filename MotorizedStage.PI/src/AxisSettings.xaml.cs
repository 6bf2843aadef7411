/*
 * A user control for one axis's settings. IsAvailable reads and writes the availability check box,
 * and IsZAxis is a plain flag. Both the Loaded event and a change of combo-box selection call
 * UpdateControls.
 */
using System;
using System.Windows.Controls;
using System.Xml.Serialization;
using PeldaRa.Library;

namespace MotorizedStage.PI
{
    public partial class AxisSettings : UserControl
    {
        /// <summary>
        /// Reading IsChecked.Value throws InvalidOperationException if the check box is in its
        /// indeterminate (null) state.
        /// </summary>
        public Boolean IsAvailable { get { return ctrlAvailable.IsChecked.Value; } set { ctrlAvailable.IsChecked = value; } }
        
        private bool  isZAxis = false;
        public bool IsZAxis
        {
            get { return isZAxis; }
            set { isZAxis = value; }
        }

        public AxisSettings()
        {
            InitializeComponent();
            Loaded += AxisSettings_Loaded;
        }

        private void AxisSettings_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateControls();
        }

        private void UpdateControls()
        {
            
        }

        private void ctrlComboController_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateControls();
        }
    }
}
