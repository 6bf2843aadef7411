/*
 * Shows the common acquisition values of an open detector in the panel's editors and writes them
 * back. Init keeps the detector and fills the editors from Settings.Common. SaveSettings copies
 * each editor back to the same fields. Both return early when the detector is null or not open, so
 * nothing is read or saved then.
 */
namespace GalneTec.Controls
{
    /// <summary>
    /// The common acquisition panel of the Raptor settings: it shows and saves Settings.Common.
    /// </summary>
    public partial class CommonAcquisitionSettings : System.Windows.Controls.UserControl
    {
        public GalneTec.Raptor.Detector detector = null;

        public CommonAcquisitionSettings()
        {
            InitializeComponent();
        }

        public void Init(GalneTec.Raptor.Detector detector, Settings parentControl)
        {
            this.detector = detector;
            // The detector is kept even when it is closed, so SaveSettings repeats the same check.
            if (this.detector == null || !this.detector.IsOpen)
                return;

            var common = this.detector.Settings.Common;
            // The exposure editor gets the panel itself rather than a value, unlike the other
            // editors.
            ctrlExposureTime.Init(this);
            ctrlNumberOfAccumulations.Value = common.NumberOfAccumulations;
            ctrlAccumulationsBackground.IsChecked = common.AccumulationsInBackground;
            ctrlAccumulationsAverage.IsChecked = common.AccumulationsCalcAverage;
            ctrlNumberOfFrames.Value = common.NumberOfFrames;
            ctrlFramesBackground.IsChecked = common.FramesInBackground;
            ctrlNumberOfFramesDelay.ValueInMilliseconds = common.NumberOfFramesDelay;
            ctrlNumberOfFramesDelay.Unit = common.NumberOfFramesDelayUnit;
        }

        public void Update()
        {
            ctrlExposureTime.Update();
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            var common = detector.Settings.Common;
            common.ExposureTimeMilliseconds = ctrlExposureTime.ValueInMilliseconds;
            common.ExposureTimeUnit = ctrlExposureTime.Unit;
            common.NumberOfAccumulations = ctrlNumberOfAccumulations.Value;
            // IsChecked is nullable, so == true stores false for an unchecked or indeterminate
            // box.
            common.AccumulationsInBackground = ctrlAccumulationsBackground.IsChecked == true;
            common.AccumulationsCalcAverage = ctrlAccumulationsAverage.IsChecked == true;
            common.NumberOfFrames = ctrlNumberOfFrames.Value;
            common.FramesInBackground = ctrlFramesBackground.IsChecked == true;
            common.NumberOfFramesDelay = ctrlNumberOfFramesDelay.ValueInMilliseconds;
            common.NumberOfFramesDelayUnit = ctrlNumberOfFramesDelay.Unit;
        }
    }
}
