/*
 * Fills a combo box with the position names from a linear stage motor's settings and reads or
 * selects one of them by name. Each item carries the name as both its content and its Tag, and the
 * property works only through the Tag, so Init must run before a stored name can be selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace Setup.AutoAlignment
{
    /// <summary>
    /// Interaction logic for LinStagePositionSelection.xaml
    /// </summary>
    public partial class LinStagePositionSelection : UserControl
    {
        #region Construction

        public LinStagePositionSelection()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public string SelectedPosition
        {
            get
            {
                // Returns null when the combo box field is unset or no item is selected.
                if (this.ctrlSelection == null || this.ctrlSelection.SelectedIndex < 0)
                    return null;

                return (string)((ComboBoxItem)this.ctrlSelection.SelectedItem).Tag;
            }

            set
            {
                // The first item whose Tag equals value is selected; a null or unmatched value
                // keeps the current selection.
                foreach (ComboBoxItem item in this.ctrlSelection.Items)
                {
                    string name = (string)item.Tag;

                    if (name != null && name == value)
                    {
                        this.ctrlSelection.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Methods

        public void Init(BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage motor)
        {
            this.ctrlSelection.Items.Clear();

            if (motor == null)
                return;

            foreach (string name in motor.Settings.Names)
            {
                ComboBoxItem item = new ComboBoxItem()
                {
                    Content = name,
                    Tag = name,
                };
                this.ctrlSelection.Items.Add(item);
            }
        }

        #endregion
    }
}
