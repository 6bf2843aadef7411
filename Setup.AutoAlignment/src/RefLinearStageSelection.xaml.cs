/*
 * Offers the motors of type Linearstage from the global power boards in a combo box and reports
 * the chosen motor by name. Each item holds its Motor in the Tag and the name as content, and both
 * accessors read the name through that Tag.
 */
using System.Windows;
using System.Windows.Controls;
using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.Library;

namespace Setup.AutoAlignment
{
    /// <summary>
    /// Interaction logic for RefLinearStageSelection.xaml
    /// </summary>
    public partial class RefLinearStageSelection : UserControl
    {
        #region Construction

        public RefLinearStageSelection()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public string SelectedMotorName
        {
            get
            {
                // Null when the combo box field is unset or no item is selected.
                if (this.ctrlSelection == null || this.ctrlSelection.SelectedIndex < 0)
                    return null;                    

                return ((ComboBoxItem)this.ctrlSelection.SelectedItem).Tag is Motor motor ? motor.Name : null;
            }

            set
            {
                // Matching stops at the first motor with this name; with no match the old
                // selection stays.
                foreach (ComboBoxItem item in this.ctrlSelection.Items)
                {
                    Motor motor = item.Tag as Motor;

                    if (motor != null && motor.Name == value)
                    {
                        this.ctrlSelection.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Methods

        public void Init()
        {
            this.ctrlSelection.Items.Clear();

            // Without power boards, or when the lookup returns null, the list stays empty after
            // the Clear above, so SelectedMotorName yields null.
            if (PeldaRa.Library.Global.Hardware.PowerBoards == null)
                return;

            var motors = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorsByType(BRARARIO.Hardware.PowerBoard.Classes.MotorType.Linearstage);
            if (motors == null)
                return;

            foreach (Motor motor in motors)
            {
                ComboBoxItem item = new ComboBoxItem()
                {
                    Content = motor.Name,
                    Tag = motor,
                };
                this.ctrlSelection.Items.Add(item);
            }
        }

        #endregion
    }
}
