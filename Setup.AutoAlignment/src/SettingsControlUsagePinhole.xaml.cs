/*
 * Shows a SettingsAlignPinhole object as six pinhole check boxes plus rough and fine scan values,
 * and writes the choices back. Init reads only the Ranges array, while Exit rebuilds both Ranges
 * and PinholeIndices from the check boxes, so the two arrays always have the same length and
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Setup.AutoAlignment
{
    /// <summary>
    /// Interaction logic for SettingsControlUsagePinhole.xaml
    /// </summary>
    public partial class SettingsControlUsagePinhole : UserControl
    {
        #region Construction

        public SettingsControlUsagePinhole()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        internal void Init(SettingsAlignPinhole settings)
        {
            // Ranges must not be null, since Contains is called on it directly; values other than
            // these six are ignored here and dropped by the next Exit.
            this.ctrlPinhole2mm.IsChecked = settings.Ranges.Contains(2000);
            this.ctrlPinhole1mm.IsChecked = settings.Ranges.Contains(1000);
            this.ctrlPinhole300um.IsChecked = settings.Ranges.Contains(300);
            this.ctrlPinhole200um.IsChecked = settings.Ranges.Contains(200);
            this.ctrlPinhole100um.IsChecked = settings.Ranges.Contains(100);
            this.ctrlPinhole50um.IsChecked = settings.Ranges.Contains(50);

            this.ctrlRoughRange.Value = settings.RangeRough;
            this.ctrlRoughSteps.Value = settings.StepsRough;

            this.ctrlFineIsEnabled.IsChecked = settings.FineIsEnabled;
            this.ctrlFineRange.Value = settings.RangeFine;
            this.ctrlFineSteps.Value = settings.StepsFine;
        }

        internal void Exit(SettingsAlignPinhole settings)
        {
            // Both lists grow in step, so position i of one pairs with position i of the other.
            List<int> inds = new List<int>();
            List<int> ranges = new List<int>();

            // GetValueOrDefault treats a null state as unchecked. Boxes are tested from 2mm down,
            // so with 1mm and 100um checked the result is PinholeIndices {14, 10} and Ranges
            // {1000, 100}.
            if (this.ctrlPinhole2mm.IsChecked.GetValueOrDefault())
            {
                inds.Add(15);
                ranges.Add(2000);
            }
            if (this.ctrlPinhole1mm.IsChecked.GetValueOrDefault())
            {
                inds.Add(14);
                ranges.Add(1000);
            }
            if (this.ctrlPinhole300um.IsChecked.GetValueOrDefault())
            {
                inds.Add(13);
                ranges.Add(300);
            }
            if (this.ctrlPinhole200um.IsChecked.GetValueOrDefault())
            {
                inds.Add(12);
                ranges.Add(200);
            }
            if (this.ctrlPinhole100um.IsChecked.GetValueOrDefault())
            {
                inds.Add(10);
                ranges.Add(100);
            }
            if (this.ctrlPinhole50um.IsChecked.GetValueOrDefault())
            {
                inds.Add(5);
                ranges.Add(50);
            }

            settings.PinholeIndices = inds.ToArray();
            settings.Ranges = ranges.ToArray();

            settings.RangeRough = this.ctrlRoughRange.Value;
            settings.StepsRough = this.ctrlRoughSteps.Value;

            // Unlike the pinhole boxes, the fine check box is read with IsChecked.Value, which
            // throws if its state is null.
            settings.FineIsEnabled = this.ctrlFineIsEnabled.IsChecked.Value;
            settings.RangeFine = this.ctrlFineRange.Value;
            settings.StepsFine = this.ctrlFineSteps.Value;
        }

        #endregion
    }
}
