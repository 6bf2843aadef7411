/*
 * A combo box that shows a slit state as one of three fixed entries and keeps a SlitState value in
 * step with the selection in both directions. Setting Value moves the selection. Any selection
 * change, whether from the user or from Value, rewrites the stored state before the base class
 * raises SelectionChanged.
 */
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Media;
using ActiproSoftware.Windows.Shapes;
using PeldaRa.Hardware.Spectrometer;


namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Spectrometer
{
    public class ComboBoxSlit : ComboBox
    {
        /// <summary>
        /// Starts as disabled, matching entry 0, until Value is set or an entry is picked.
        /// </summary>
        private SlitState state = SlitState.disabled;

        public ComboBoxSlit()
        {
            // Apply Default ComboBoxStyle
            Style comboBoxStyle = Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ComboBoxStyleKey) as Style;
            // The Actipro theme style and the vertical centering are applied only if the style
            // resource is found.
            if (comboBoxStyle != null)
            {
                this.Style = comboBoxStyle;
                this.VerticalAlignment = VerticalAlignment.Center;
                this.VerticalContentAlignment = VerticalAlignment.Center;
            }

            // Entry order is what both switches rely on: indexes 0, 1 and 2 stand for disabled,
            // manual and motorized.
            this.Items.Clear();
            this.Items.Add("Disabled");
            this.Items.Add("Manual");
            this.Items.Add("Motorized");
        }

        public SlitState Value
        {
            get { return this.state; }
            set
            {
                this.state = value;
                // Setting SelectedIndex triggers OnSelectionChanged, which stores the same state
                // again.
                switch (this.state)
                {
                    case SlitState.disabled:
                        this.SelectedIndex = 0;
                        break;

                    case SlitState.manual:
                        this.SelectedIndex = 1;
                        break;

                    case SlitState.isMotorized:
                        this.SelectedIndex = 2;
                        break;
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Index -1 (a cleared selection) matches no case, so the last state is kept.
            switch (this.SelectedIndex)
            {
                case 0:
                    this.state = SlitState.disabled;
                    break;

                case 1:
                    this.state = SlitState.manual;
                    break;

                case 2:
                    this.state = SlitState.isMotorized;
                    break;
            }

            base.OnSelectionChanged(e);
        }
    }
}
