/*
 * Edits one mirror designer object in a settings panel. Init copies the object's hardware ID, type
 * and set-each-time flag into the controls, plus the matching output-inversion flag from the
 * Arduino mirror controller, and AcceptChanges writes them all back. The hardware ID is split on
 * ';' into a serial number and a mirror number. That mirror number picks which of the controller's
 * Mirror0 to Mirror11 inversion flags is read or written. MirrorObject must be set before either
 * call, and AcceptChanges then reinitializes the object and saves the hardware configuration.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Designer.Objects;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Hardware;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Mirror
{
    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : UserControl
    {
        #region Properties

        public bool isChanged = false;
        /// <summary>
        /// Object being edited; the owning SettingsControl assigns it before calling Init, and both
        /// Init and AcceptChanges return at once while it is null.
        /// </summary>
        public PeldaRa.Designer.Objects.MirrorObject MirrorObject = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="General"/> class.
        /// </summary>
        public General()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public void Init()
        {
            if( this.MirrorObject == null ) return;

            //Parse hardwareId
            string[] strs = this.MirrorObject.HardwareID.Split(';');
            // Exactly two parts are required, e.g. "A1B2;3" gives serial "A1B2" and mirror number
            // "3". Any other count returns before the type, set-each-time and inversion controls
            // are loaded, leaving them untouched.
            if (strs.Length != 2) return;

            this.ctrlSerialnumber.Text      = strs[0];
            this.ctrlMirrorNumber.Text      = strs[1];

            // The Type-to-index mapping must stay the reverse of the one in AcceptChanges; a Type
            // not listed here leaves the selection as it is.
            switch (this.MirrorObject.Type)
            {
                case MirrorType.Extern_1in2Out:
                    this.ctrlType.SelectedIndex = 0;
                    break;

                case MirrorType.Extern_2in1Out:
                    this.ctrlType.SelectedIndex = 1;
                    break;

                case MirrorType.Extern_2in2Out:
                    this.ctrlType.SelectedIndex = 2;
                    break;
            }

            this.ctrlSetEachTime.IsChecked      = this.MirrorObject.SetPositionEachTime;

            // The inversion setting is read from the controller found by the full hardware ID, not
            // from the mirror object. If no controller is found, the checkbox keeps its current
            // state.
            MirrorControl mc = ArduinoHardware.GetMirrorControlByHardwareID(this.MirrorObject.HardwareID);
            if (mc != null)
            {
                // The mirror number text selects the flag, so "3" reads Mirror3_Inverted; text
                // outside "0" to "11" matches no case and changes nothing.
                switch (this.ctrlMirrorNumber.Text)
                {
                    case "0":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror0_Inverted;
                        break;

                    case "1":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror1_Inverted;
                        break;

                    case "2":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror2_Inverted;
                        break;

                    case "3":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror3_Inverted;
                        break;

                    case "4":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror4_Inverted;
                        break;

                    case "5":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror5_Inverted;
                        break;

                    case "6":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror6_Inverted;
                        break;

                    case "7":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror7_Inverted;
                        break;

                    case "8":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror8_Inverted;
                        break;

                    case "9":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror9_Inverted;
                        break;

                    case "10":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror10_Inverted;
                        break;

                    case "11":
                        this.ctrlInvertOutput.IsChecked = mc.Mirror11_Inverted;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the controls back to MirrorObject and the controller. Init should have run first,
        /// because the mirror number used below comes from the text box Init filled rather than
        /// from HardwareID.
        /// </summary>
        public void AcceptChanges()
        {
            if (this.MirrorObject == null) return;

            // Indexes 0, 1 and 2 map back to the three types; index -1 (nothing selected) leaves
            // Type unchanged.
            switch (this.ctrlType.SelectedIndex)
            {
                case 0:
                    this.MirrorObject.Type = MirrorType.Extern_1in2Out;
                    break;

                case 1:
                    this.MirrorObject.Type = MirrorType.Extern_2in1Out;
                    break;

                case 2:
                    this.MirrorObject.Type = MirrorType.Extern_2in2Out;
                    break;
            }
            
            this.MirrorObject.SetPositionEachTime   = this.ctrlSetEachTime.IsChecked.Value;

            // The inversion flag is stored on the mirror object here and on the controller's
            // per-mirror flag below, so both get the same value.
            this.MirrorObject.InvertOutput = this.ctrlInvertOutput.IsChecked.Value;

            MirrorControl mc = ArduinoHardware.GetMirrorControlByHardwareID(this.MirrorObject.HardwareID);
            if (mc != null)
            {
                // Same number-to-flag mapping as in Init, e.g. "7" writes Mirror7_Inverted. Edits
                // to the serial or mirror number boxes are never written back into HardwareID.
                switch (this.ctrlMirrorNumber.Text)
                {
                    case "0":
                        mc.Mirror0_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "1":
                        mc.Mirror1_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "2":
                        mc.Mirror2_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "3":
                        mc.Mirror3_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "4":
                        mc.Mirror4_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "5":
                        mc.Mirror5_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "6":
                        mc.Mirror6_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "7":
                        mc.Mirror7_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "8":
                        mc.Mirror8_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "9":
                        mc.Mirror9_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "10":
                        mc.Mirror10_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;

                    case "11":
                        mc.Mirror11_Inverted = this.ctrlInvertOutput.IsChecked.Value;
                        break;
                }
            }


            // These three calls come only after every field above has been assigned, so they work
            // from the updated settings.
            this.MirrorObject.Disconnect();
            this.MirrorObject.Init();
            this.MirrorObject.CreateConnectorList();


            // Saves the hardware configuration after the controller flag has been changed.
            Hardware.Hardware.SaveHardware();
        }

        #endregion 

    }
}
