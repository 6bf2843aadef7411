namespace GalneTec.Controls
{
    /// <summary>
    /// The readout panel of the Raptor settings.
    /// </summary>
    public partial class ReadoutControl : System.Windows.Controls.UserControl
    {
        public GalneTec.Raptor.Detector detector = null;
        public Settings parent = null;

        public ReadoutControl()
        {
            InitializeComponent();
        }

        public void Init(GalneTec.Raptor.Detector detector, Settings parentControl)
        {
            this.detector = detector;
            parent = parentControl;
            if (this.detector == null || !this.detector.IsOpen)
                return;
            ctrlReadoutControlMode.Init(this);
        }

        /// <summary>The mode can change the region of interest, so the ROI panel follows.</summary>
        public void Update()
        {
            ctrlReadoutControlMode.Update();
            parent?.ctrlROI.Update();
        }

        /// <summary>The mode is stored when it is selected.</summary>
        public void SaveSettings()
        {
        }
    }
}
