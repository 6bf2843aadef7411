/*
 * A WPF user control that shows and edits the settings of one spectrometer stage within a hardware
 * setup. Init stores the spectrometer and setup, looks up the matching Stage and its number, and
 * fills the controls through Update. Only after that does it hook the order handler, so loading
 * the stored order does not rescale offsets. SaveSettings copies the control values back into
 * whichever Stage the caller passes. A later change of order rescales the wavelength of every
 * offset in the setup by the ratio of the new order to the old one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.Classes;
using ModeEnum = PeldaRa.Library.Classes.Enumerations.ModeEnum;

namespace PeldaRa.PlugIns.Settings.SystemSetup
{
    /// <summary>
    /// Interaction logic for SettingsSpec.xaml
    /// </summary>
    public partial class SettingsSpec : UserControl
    {
        #region MEMBER VARIABLES
        public bool isChanged = false;
        /// <summary>
        /// Shared by Init, Update and the order handler; it stays null until Init succeeds, and
        /// while it is null Update and the handler return early.
        /// </summary>
        Hardware.Setup.Setup setup = null;
        public string HardwareID = "";
        /// <summary>
        /// Zero-based: Update shows it plus one in the header and treats -1 as a stage that was not
        /// found.
        /// </summary>
        public int StageNumber = 0;
        public Stage Stage = null;
        public Hardware.Spectrometer.Spectrometer spectrometer = null;
        #endregion

        #region REGION CONSTRUCTOR
        /// <summary>
        /// With this constructor the fields stay null, so Update does nothing until Init is called.
        /// </summary>
        public SettingsSpec()
        {
            InitializeComponent();
        }
        public SettingsSpec(Hardware.Spectrometer.Spectrometer spectrometer, Hardware.Setup.Setup setup)
        {
            InitializeComponent();
            Init(spectrometer, setup);
        }
        #endregion

        #region REGION PROPERTIES
        public string Header { get { return ctrlHeader.Text; } set { ctrlHeader.Text = value; } }
        /// <summary>
        /// The index properties pass the combo box selection straight through, where -1 means
        /// nothing is selected.
        /// </summary>
        public int ModeIndex { get { return ctrlMode.SelectedIndex; } set { ctrlMode.SelectedIndex = value; } }
        public int GratingIndex { get { return ctrlGrating.SelectedIndex; } set { ctrlGrating.SelectedIndex = value; } }
        public int OrderIndex { get { return ctrlOrder.SelectedIndex; } set { ctrlOrder.SelectedIndex = value; } }
        public double Offset { get { return (double)ctrlOffset.Value; } set { ctrlOffset.Value = value; } }
        public int FilterIndex { get { return ctrlFilterwheel.SelectedIndex; } set { ctrlFilterwheel.SelectedIndex = value; } }
        public int SlitEntranceFront { get { return (int)ctrlSlitEntranceFront.Value; } set { ctrlSlitEntranceFront.Value = value; } }
        public int SlitEntranceSide { get { return (int)ctrlSlitEntranceSide.Value; } set { ctrlSlitEntranceSide.Value = value; } }
        public int SlitExitFront { get { return (int)ctrlSlitExitFront.Value; } set { ctrlSlitExitFront.Value = value; } }
        public int SlitExitSide { get { return (int)ctrlSlitExitSide.Value; } set { ctrlSlitExitSide.Value = value; } }
        #endregion

        #region REGION PRIVATE METHODS
        public void Init(Hardware.Spectrometer.Spectrometer spectrometer, Hardware.Setup.Setup setup)
        {
            // On missing input it returns before storing anything, so any state from an earlier
            // Init is kept.
            if (setup == null || setup.Stages == null || setup.Stages.Count == 0 || spectrometer == null) return;
            this.spectrometer = spectrometer;
            this.setup = setup;

            //  Before the event gets registered, set the right combobox entries
            Stage = setup.GetStageByID(spectrometer.HardwareID);
            StageNumber = setup.GetStageNumberBySpectrometer(spectrometer);
            HardwareID = spectrometer.HardwareID;

            Update();

            // Removing before adding keeps a single subscription when Init runs more than once.
            // Subscribing after Update means the initial OrderIndex assignment does not rescale
            // offsets.
            ctrlOrder.SelectionChanged -= new SelectionChangedEventHandler(ctrlOrder_SelectionChanged);
            ctrlOrder.SelectionChanged += new SelectionChangedEventHandler(ctrlOrder_SelectionChanged);
        }
        public void Update()
        {
            if (setup == null || setup.Stages == null || setup.Stages.Count == 0 || spectrometer == null) return;
            // A stage that was not found (null Stage or number -1) leaves the controls unfilled.
            if (Stage == null || StageNumber == -1 || string.IsNullOrEmpty(HardwareID)) return;

            // For example, StageNumber 0 gives "Stage 1", or "Excitation Stage 1" when the
            // spectrometer is used as the light source.
            if (spectrometer.UsedAsLightsource) Header = "Excitation Stage " + (StageNumber + 1).ToString();
            else Header = "Stage " + (StageNumber + 1).ToString();

            //  Mode
            if (StageNumber == 1)
            {
                // Only the second stage (StageNumber 1) derives the mode. Light source stages read
                // ExcitationMode and all others read Mode. Either double mode selects index 1,
                // anything else index 0.
                if (spectrometer.UsedAsLightsource)
                {
                    if (setup.ExcitationMode == ModeEnum.Double_Subtractive || setup.ExcitationMode == ModeEnum.Double_Additive)
                        ModeIndex = 1;
                    else
                        ModeIndex = 0;
                }
                else
                {
                    if (setup.Mode == ModeEnum.Double_Subtractive || setup.Mode == ModeEnum.Double_Additive)
                        ModeIndex = 1;
                    else
                        ModeIndex = 0;
                }
                // The mode combo box is shown only for the Normal drive direction, although its
                // row stays visible.
                if(spectrometer.DriveDirection == Hardware.Spectrometer.DriveDirection.Normal)
                    ctrlMode.Visibility = Visibility.Visible;
                else
                    ctrlMode.Visibility = Visibility.Collapsed;

                stackMode.Visibility = Visibility.Visible;
            }
            else stackMode.Visibility = Visibility.Visible;

            //  Grating
            ctrlGrating.Items.Clear();
            // The list is rebuilt on every Update. Each item shows the groove density with the
            // blaze in parentheses, and its Tag holds the grating.
            foreach (Hardware.Spectrometer.Grating grating in spectrometer.Gratings)
            {
                ComboBoxItem gratingItem = new ComboBoxItem();
                gratingItem.Content = grating.GrooveDensity + " (" + grating.Blaze + ")";
                gratingItem.Tag = grating;
                ctrlGrating.Items.Add(gratingItem);
            }

            // A negative stored index falls back to the first grating.
            if (Stage.GratingIndex >= 0)
                ctrlGrating.SelectedIndex = Stage.GratingIndex;
            else
                ctrlGrating.SelectedIndex = 0;

            //  Order
            OrderIndex = Stage.Order;

            //  Offset
            ctrlOffset.Value = Stage.Offset;
            // The offset is loaded for everyone but its row is shown only to admin users.
            if (Global.application.CheckUserLevel(Library.PlugInSystem.UserLevels.Admin, false))
                stackOffset.Visibility = Visibility.Visible;
            else
                stackOffset.Visibility = Visibility.Collapsed;

            //  Slits
            ctrlSlitEntranceFront.Value = Stage.SlitEntranceFrontValue;
            ctrlSlitEntranceSide.Value = Stage.SlitEntranceSideValue;
            ctrlSlitExitFront.Value = Stage.SlitExitFrontValue;
            ctrlSlitExitSide.Value = Stage.SlitExitSideValue;

            // Each slit editor is capped at that slit's maximum width on the spectrometer.
            ctrlSlitEntranceFront.Maximum = spectrometer.SlitEntranceFront.MaxWidth;
            ctrlSlitEntranceSide.Maximum = spectrometer.SlitEntranceSide.MaxWidth;
            ctrlSlitExitFront.Maximum = spectrometer.SlitExitFront.MaxWidth;
            ctrlSlitExitSide.Maximum = spectrometer.SlitExitSide.MaxWidth;

            // Rows of slits that are not motorized are collapsed. Update never makes them visible
            // again.
            if (spectrometer.SlitEntranceFront.State != Hardware.Spectrometer.SlitState.isMotorized)
                stackSlitEntranceFront.Visibility = Visibility.Collapsed;

            if (spectrometer.SlitEntranceSide.State != Hardware.Spectrometer.SlitState.isMotorized)
                stackSlitEntranceSide.Visibility = Visibility.Collapsed;

            if (spectrometer.SlitExitFront.State != Hardware.Spectrometer.SlitState.isMotorized)
                stackSlitExitFront.Visibility = Visibility.Collapsed;

            if (spectrometer.SlitExitSide.State != Hardware.Spectrometer.SlitState.isMotorized)
                stackSlitExitSide.Visibility = Visibility.Collapsed;

            // The whole slit group is hidden only when none of the four slits is motorized.
            if (spectrometer.SlitEntranceFront.State != Hardware.Spectrometer.SlitState.isMotorized && spectrometer.SlitEntranceSide.State != Hardware.Spectrometer.SlitState.isMotorized &&
                spectrometer.SlitExitFront.State != Hardware.Spectrometer.SlitState.isMotorized && spectrometer.SlitExitSide.State != Hardware.Spectrometer.SlitState.isMotorized)
                groupSlits.Visibility = Visibility.Collapsed;

            //  Filters
            ctrlFilterwheel.Items.Clear();
            // "None" takes index 0, so FilterIndex 0 means no filter and an index k means
            // FilterStrings[k-1].
            ctrlFilterwheel.Items.Add("None");
            foreach (string item in spectrometer.FilterWheel.FilterStrings)
                ctrlFilterwheel.Items.Add(item);

            ctrlFilterwheel.SelectedIndex = Stage.FilterIndex;

            // A disabled filter wheel hides its row, but its selection is still loaded and later
            // saved.
            if (spectrometer.FilterWheel.State == Hardware.Spectrometer.FilterWheelState.disabled)
                stackFilterwheel.Visibility = Visibility.Collapsed;

            // Custom Settings
            ctrlCustomFocallength.Value = Stage.CustomFocallength;
            ctrlCustomInclusionAngle.Value = Stage.CustomInclusionAngle;
            ctrlCustomDetectorAngle.Value = Stage.CustomDetectorAngle;

            // Custom geometry values are loaded regardless and only shown when the setup uses
            // custom settings.
            if (setup.UseCustomSettings) stackCustom.Visibility = Visibility.Visible;
            else stackCustom.Visibility = Visibility.Collapsed;

        }
        public void SaveSettings(Stage stage)
        {
            // The target stage comes from the caller and need not be the Stage that Init looked
            // up.
            if (stage == null) return;

            stage.GratingIndex = GratingIndex;
            stage.Order = OrderIndex;
            stage.Offset = Offset;
            // Only the Normal item (index 0) saves Mode.Additive. Any other selection, including none
            // (-1), saves Mode.Subtractive.
            stage.Mode = (ModeIndex == 0) ? Mode.Additive : Mode.Subtractive;

            // The slit widths pass through the int-typed properties before they are stored.
            stage.SlitEntranceFrontValue = SlitEntranceFront;
            stage.SlitEntranceSideValue = SlitEntranceSide;
            stage.SlitExitFrontValue = SlitExitFront;
            stage.SlitExitSideValue = SlitExitSide;

            // The stored value keeps the offset of one added by the leading "None" item.
            stage.FilterIndex = FilterIndex;

            // Custom Settings
            stage.CustomFocallength = ctrlCustomFocallength.Value;
            stage.CustomInclusionAngle = ctrlCustomInclusionAngle.Value;
            stage.CustomDetectorAngle = ctrlCustomDetectorAngle.Value;
        }

        private void ctrlOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Before Init has set the stage and setup, order changes do nothing.
            if (Stage == null || setup == null) return;

            try
            {
                // The old and new orders are parsed from the displayed item text. On the first
                // selection RemovedItems is empty, so indexing throws, the empty catch swallows
                // it, and no offset changes.
                double oldOrder = double.Parse((e.RemovedItems[0] as ComboBoxItem).Content.ToString());
                double newOrder = double.Parse((e.AddedItems[0] as ComboBoxItem).Content.ToString());
                // Every offset in the setup is scaled, not only those of this stage. For example,
                // going from order 1 to order 2 turns a wavelength of 500 into 1000.
                foreach (Offset offset in setup.Offsets)
                {
                    //  It got tricky here:
                    //  The offsets of both stages depend on the exact grating rotation angle calclulated by the wavelength and
                    //  order of the monochromator stage. Changing the order of the second stage triggers an automatic move of the grating
                    //  to the corresping wavelenth position. This lets teh second stage offset change, too. So in order to let the second stage
                    //  behave appropriately, we need to compensate the influence of a grating angle change while changing the order.

                    offset.Wavelength = offset.Wavelength * newOrder / oldOrder;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
