/*
 * Lists the motors of type AlignX from the global power boards in a combo box and exposes the
 * choice as a motor name. Each item shows the name and keeps the Motor object in its Tag, and both
 * accessors go through that Tag, so a stored name can only be selected after Init has filled the
 * list.
 */
using System.Windows;
using System.Windows.Controls;
using BRARARIO.Hardware.PowerBoard.Classes;
using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.Library;

namespace Setup.AutoAlignment
{
    /// <summary>
    /// Interaction logic for MirrorSelection.xaml
    /// </summary>
    public partial class MirrorSelection : UserControl
    {
        #region Construction

        public MirrorSelection()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public string SelectedMotorName
        {
            get
            {
                if (this.ctrlSelection == null || this.ctrlSelection.SelectedIndex < 0)
                    return null;

                return ((ComboBoxItem)this.ctrlSelection.SelectedItem).Tag is Motor motor ? motor.Name : null;
            }

            set
            {
                // The first item whose motor name equals value is selected; with no match,
                // including a null value against named motors, the previous selection stays.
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
            // Clearing first makes a repeated Init replace the list instead of appending to it,
            // and drops any current selection.
            this.ctrlSelection.Items.Clear();

            if (PeldaRa.Library.Global.Hardware.PowerBoards == null)
                return;

            var motors = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorsByType(MotorType.AlignX);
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
