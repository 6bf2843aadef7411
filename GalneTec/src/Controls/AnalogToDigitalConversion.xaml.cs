namespace GalneTec.Controls
{
    /// <summary>
    /// The analog-to-digital conversion panel of the Raptor settings.
    /// </summary>
    public partial class AnalogToDigitalConversion : System.Windows.Controls.UserControl
    {
        public GalneTec.Raptor.Detector detector = null;

        public AnalogToDigitalConversion()
        {
            InitializeComponent();
        }

        public void Init(GalneTec.Raptor.Detector detector, Settings parentControl)
        {
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;
            ctrlGain.Init(this);
        }

        public void Update()
        {
            ctrlGain.Update();
        }

        /// <summary>The gain is stored when it is selected.</summary>
        public void SaveSettings()
        {
        }
    }
}
