/*
 * Shows the given power meter devices in a combo box by serial number and exposes the choice as
 * that serial number. The Device object sits in each item's Tag, and both accessors compare serial
 * numbers through it, so Init(devices) must come before a stored serial can be selected.
 */
using System.Windows;
using System.Windows.Controls;
using PM101U;

namespace Setup.AutoAlignment
{
    /// <summary>
    /// Interaction logic for PowermeterSelection.xaml
    /// </summary>
    public partial class PowermeterSelection : UserControl
    {
        #region Construction

        public PowermeterSelection()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public string SelectedDeviceSerialnumber
        {
            get
            {
                if (this.ctrlSelection == null || this.ctrlSelection.SelectedIndex < 0)
                    return null;

                return ((ComboBoxItem)this.ctrlSelection.SelectedItem).Tag is Device device ? device.Serialnumber : null;
            }

            set
            {
                // Duplicate serial numbers resolve to the first matching item; an unknown serial
                // leaves the selection unchanged.
                foreach (ComboBoxItem item in this.ctrlSelection.Items)
                {
                    Device dev = item.Tag as Device;

                    if (dev != null && dev.Serialnumber == value)
                    {
                        this.ctrlSelection.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Methods

        public void Init(Device[] devices)
        {
            // With a null array the list stays empty, so the getter then returns null.
            this.ctrlSelection.Items.Clear();

            if (devices == null)
                return;

            foreach (Device device in devices)
            {
                ComboBoxItem item = new ComboBoxItem()
                {
                    Content = device.Serialnumber,
                    Tag = device,
                };
                this.ctrlSelection.Items.Add(item);
            }
        }

        #endregion
    }
}
