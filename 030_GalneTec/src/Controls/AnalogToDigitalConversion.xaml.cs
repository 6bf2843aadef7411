// The ADC panel that 030's Settings.xaml and AnalogGain name (missing from the part), written from their callers.
namespace GalneTec.Controls
{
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
