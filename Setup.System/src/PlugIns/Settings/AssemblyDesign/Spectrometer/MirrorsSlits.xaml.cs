/*
 * Edits the mirrors and slits of the spectrometer currently chosen in the assembly design. Init
 * caches Global.AssemblyDesign.spectrometer and copies into the controls the entrance and exit
 * mirror names and states, plus the names, states and type of four slits. AcceptChanges writes the
 * same fields back to that cached spectrometer, so Init must run first. Slit type is stored as a
 * maximum width of 3000 or 12000 and shown as combo box index 0 or 1. ComboBoxMirror, below, maps
 * a MirrorState to a fixed or motorized entry the way ComboBoxSlit does for slits.
 */
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Media;
using ActiproSoftware.Windows.Shapes;
using PeldaRa.Hardware.Spectrometer;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Spectrometer
{
    /// <summary>
    /// Interaction logic for MirrorsSlits.xaml
    /// </summary>
    public partial class MirrorsSlits : UserControl
    {
        #region Properties

        /// <summary>
        /// Spectrometer cached by Init; AcceptChanges writes to this instance even if the global
        /// selection changes in between.
        /// </summary>
        private PeldaRa.Hardware.Spectrometer.Spectrometer spec = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MirrorsSlits"/> class.
        /// </summary>
        public MirrorsSlits()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods
        public void Init()
        {
            this.spec = Global.AssemblyDesign.spectrometer;
            // With no spectrometer selected, the controls are left as they are and spec stays
            // null, which makes AcceptChanges return at once.
            if (this.spec == null) return;

            this.ctrlMirrorEntranceName.Text    = this.spec.MirrorEntrance.Name;
            this.ctrlMirrorEntranceState.Value  = this.spec.MirrorEntrance.State;
            this.ctrlMirrorExitName.Text        = this.spec.MirrorExit.Name;
            this.ctrlMirrorExitState.Value      = this.spec.MirrorExit.State;

            this.ctrlSlitEntranceFrontName.Text     = this.spec.SlitEntranceFront.Name;
            this.ctrlSlitEntranceFrontState.Value   = this.spec.SlitEntranceFront.State;
            // Width to type index: 3000 gives index 0 and 12000 gives index 1; any other width
            // leaves the selection untouched. The same mapping repeats for each slit below.
            switch (this.spec.SlitEntranceFront.MaxWidth)
            {
                case 3000:
                    this.ctrlSlitEntranceFrontType.SelectedIndex = 0;
                    break;

                case 12000:
                    this.ctrlSlitEntranceFrontType.SelectedIndex = 1;
                    break;
            }

            this.ctrlSlitEntranceSideName.Text  = this.spec.SlitEntranceSide.Name;
            this.ctrlSlitEntranceSideState.Value= this.spec.SlitEntranceSide.State;
            switch (this.spec.SlitEntranceSide.MaxWidth)
            {
                case 3000:
                    this.ctrlSlitEntranceSideType.SelectedIndex = 0;
                    break;

                case 12000:
                    this.ctrlSlitEntranceSideType.SelectedIndex = 1;
                    break;
            }


            this.ctrlSlitExitFrontName.Text     = this.spec.SlitExitFront.Name;
            this.ctrlSlitExitFrontState.Value   = this.spec.SlitExitFront.State;
            switch (this.spec.SlitExitFront.MaxWidth)
            {
                case 3000:
                    this.ctrlSlitExitFrontType.SelectedIndex = 0;
                    break;

                case 12000:
                    this.ctrlSlitExitFrontType.SelectedIndex = 1;
                    break;
            }

            this.ctrlSlitExitSideName.Text  = this.spec.SlitExitSide.Name;
            this.ctrlSlitExitSideState.Value= this.spec.SlitExitSide.State;
            switch (this.spec.SlitExitSide.MaxWidth)
            {
                case 3000:
                    this.ctrlSlitExitSideType.SelectedIndex = 0;
                    break;

                case 12000:
                    this.ctrlSlitExitSideType.SelectedIndex = 1;
                    break;
            }
        }


        public void AcceptChanges()
        {
            // Null when Init found no spectrometer or has not run yet.
            if (this.spec == null) return;
            
            this.spec.MirrorEntrance.Name    = this.ctrlMirrorEntranceName.Text;
            this.spec.MirrorEntrance.State   = this.ctrlMirrorEntranceState.Value;
            this.spec.MirrorExit.Name        = this.ctrlMirrorExitName.Text;
            this.spec.MirrorExit.State       = this.ctrlMirrorExitState.Value;

            this.spec.SlitEntranceFront.Name  = this.ctrlSlitEntranceFrontName.Text;
            this.spec.SlitEntranceFront.State = this.ctrlSlitEntranceFrontState.Value;
            // Reverse of the Init mapping. With no type selected (index -1), MaxWidth keeps its
            // value, so a slit holding 5000 still holds 5000 after accepting.
            switch (this.ctrlSlitEntranceFrontType.SelectedIndex)
            {
                case 0:
                    this.spec.SlitEntranceFront.MaxWidth = 3000;
                    break;

                case 1:
                    this.spec.SlitEntranceFront.MaxWidth = 12000;
                    break;
            }

            this.spec.SlitEntranceSide.Name  = this.ctrlSlitEntranceSideName.Text;
            this.spec.SlitEntranceSide.State = this.ctrlSlitEntranceSideState.Value;
            // Same index-to-width mapping for the side entrance slit.
            switch (this.ctrlSlitEntranceSideType.SelectedIndex)
            {
                case 0:
                    this.spec.SlitEntranceSide.MaxWidth = 3000;
                    break;

                case 1:
                    this.spec.SlitEntranceSide.MaxWidth = 12000;
                    break;
            }


            this.spec.SlitExitFront.Name    = this.ctrlSlitExitFrontName.Text;
            this.spec.SlitExitFront.State   = this.ctrlSlitExitFrontState.Value;
            // Same mapping for the front exit slit.
            switch (this.ctrlSlitExitFrontType.SelectedIndex)
            {
                case 0:
                    this.spec.SlitExitFront.MaxWidth = 3000;
                    break;

                case 1:
                    this.spec.SlitExitFront.MaxWidth = 12000;
                    break;
            }

            this.spec.SlitExitSide.Name  = this.ctrlSlitExitSideName.Text;
            this.spec.SlitExitSide.State = this.ctrlSlitExitSideState.Value;
            // Same mapping for the side exit slit.
            switch (this.ctrlSlitExitSideType.SelectedIndex)
            {
                case 0:
                    this.spec.SlitExitSide.MaxWidth = 3000;
                    break;

                case 1:
                    this.spec.SlitExitSide.MaxWidth = 12000;
                    break;
            }
        }

        #endregion
    }


    /// <summary>
    /// Two-entry counterpart of ComboBoxSlit for MirrorState: index 0 is fixed, and every other
    /// index, including -1, counts as motorized.
    /// </summary>
    public class ComboBoxMirror : ComboBox
    {
        /// <summary>
        /// Defaults to fixed, matching entry 0.
        /// </summary>
        private MirrorState state = MirrorState.isFixed;

        public ComboBoxMirror()
        {
            // Apply Default ComboBoxStyle
            Style comboBoxStyle = Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ComboBoxStyleKey) as Style;
            if (comboBoxStyle != null)
            {
                this.Style = comboBoxStyle;
                this.VerticalAlignment = VerticalAlignment.Center;
                this.VerticalContentAlignment = VerticalAlignment.Center;
            }


            this.Items.Clear();
            this.Items.Add("Fixed");
            this.Items.Add("Motorized");
        }

        public MirrorState Value
        {
            get { return this.state; }
            set
            {
                this.state = value;
                // Any state other than isFixed selects the Motorized entry.
                if (this.state == MirrorState.isFixed)
                    this.SelectedIndex = 0;
                else
                    this.SelectedIndex = 1;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // A cleared selection (index -1) falls into the else branch, so the state becomes
            // motorized.
            if (this.SelectedIndex == 0)
                this.state = MirrorState.isFixed;
            else
                this.state = MirrorState.isMotorized;


            // Called after state is updated, so SelectionChanged handlers read the new Value.
            base.OnSelectionChanged(e);
        }
    }
}
