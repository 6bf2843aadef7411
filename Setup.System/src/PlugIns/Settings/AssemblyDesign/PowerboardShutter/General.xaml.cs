/*
 * Shows and edits the name and show-in-tools flag of one power-board shutter. Init reads the motor
 * object's hardware ID, fills the fields and loads the shutter's stored settings. AcceptChanges
 * writes the edited values back to that shutter's settings file and saves the hardware.
 * MotorObject must be set before either call, and the shutter that Init finds is the one
 * AcceptChanges writes to.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Resources;
using PeldaRa.Library.General;

using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;
using Hardware = PeldaRa.Hardware.Hardware;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.PowerboardShutter
{
    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : UserControl
    {
        #region - Member -

        BRARARIO.Hardware.PowerBoard.Devices.Shutter shutter = null;
        public bool isChanged = false;
        public PeldaRa.Designer.Objects.PowerBoardMotorObject MotorObject = null;

        #endregion

        public General()
        {
            InitializeComponent();
        }

        public void Init()
        {
            if (MotorObject == null) return;

            string[] splitted = MotorObject.HardwareID.Split(new char[] { ';' });

            // An ID such as "A12;3" splits into serial "A12" and mirror "3". Any other part count
            // leaves the fields untouched and the shutter unset.
            if (splitted.Length == 2)
            {
                ctrlSerialnumber.Text = splitted[0];
                ctrlMirrorNumber.Text = splitted[1];

                try
                {
                    shutter = Global.Hardware.PowerBoards.GetShutterByCompleteID(MotorObject.HardwareID);

                    if (shutter != null)
                    {
                        shutter.LoadSettingsFromFile();
                        ctrlName.Text = shutter.Name;
                        ctrlShowInTools.IsChecked = shutter.Settings.ShowInTools;
                    }
                }
                catch (Exception ex)
                { }
            }
        }

        public void AcceptChanges()
        {
            if (MotorObject == null) return;

            // If Init found no shutter, only the hardware save runs.
            if (shutter != null)
            {
                shutter.Name = ctrlName.Text;
                shutter.Settings.Name = ctrlName.Text;
                shutter.Settings.ShowInTools = ctrlShowInTools.IsChecked.Value;
                shutter.WriteSettingsToFile();
            }

            PeldaRa.Hardware.Hardware.SaveHardware();
        }
    }
}
