using System.Collections.Generic;
using System.Linq;
using PeldaRa.Hardware.Detector;

namespace PeldaRa.Controls.Selection
{
    /// <summary>
    /// Combo box of the detectors (one DetectorComboBoxItem each, showing the detector's name) for
    /// the acquisition tool bar.
    /// </summary>
    public class DetectorSelection : PeldaRa.Controls.General.ComboBox
    {
        private List<DetectorBase> detectors = new List<DetectorBase>();

        /// <summary>The detectors listed; setting it rebuilds the list and clears the selection.</summary>
        public new List<DetectorBase> Items
        {
            get { return detectors; }
            set
            {
                detectors = value ?? new List<DetectorBase>();
                base.Items.Clear();
                foreach (DetectorBase detector in detectors)
                    base.Items.Add(new DetectorComboBoxItem { Content = detector.Name, Detector = detector });
            }
        }

        /// <summary>Null when nothing is selected; setting a detector that is not listed clears the selection.</summary>
        public DetectorBase SelectedDetector
        {
            get
            {
                DetectorComboBoxItem item = SelectedItem as DetectorComboBoxItem;
                return item == null ? null : item.Detector;
            }
            set { SelectedItem = base.Items.OfType<DetectorComboBoxItem>().FirstOrDefault(i => i.Detector == value); }
        }
    }
}
