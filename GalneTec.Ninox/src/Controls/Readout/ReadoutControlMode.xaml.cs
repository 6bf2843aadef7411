/*
 * Binds a readout mode selector list to Settings.Readout.ModeIndex of the parent ReadoutControl's
 * detector. Init copies the saved index into the list, and each new selection is written back
 * before the parent's Update is called. Init must run first, since the handler dereferences
 * parentControl.
 */
using System.Windows;
using System.Windows.Controls;
namespace GalneTec.Ninox.Controls.Readout
{
    public partial class ReadoutControlMode : UserControl
    {
        #region Init
        public ReadoutControlMode()
		{
			this.InitializeComponent();
        }
        #endregion

        #region helper
        internal ReadoutControl parentControl = null;
        public int SettingsValueReadoutControlMode
        {
            get { return parentControl.detector.Settings.Readout.ModeIndex; }
            set { parentControl.detector.Settings.Readout.ModeIndex = value; }
        }
        public int SelectedValueReadoutControlMode
        {
            get { return ctrlMode.SelectedIndex; }
            set { ctrlMode.SelectedIndex = value; }
        }
        #endregion
        
        #region Methods
        public void Init(ReadoutControl parentControl)
        { 
            this.parentControl = parentControl;

            // If this changes the index, SelectionChanged writes it straight back and calls
            // parentControl.Update. That works because parentControl was assigned just above.
            ctrlMode.SelectedIndex = SettingsValueReadoutControlMode;
        }
        public void Update()
        {
            if (parentControl == null)
                return;
        }
        #endregion

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingsValueReadoutControlMode = ctrlMode.SelectedIndex;

            parentControl.Update();
        }
    }
}
