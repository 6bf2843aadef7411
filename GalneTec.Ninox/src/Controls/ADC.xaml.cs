/*
 * A settings panel for converter gain that holds the detector and its parent Settings control and
 * passes work to a child gain control. Init stores both references and initialises the gain
 * control only when the detector exists and is open. Update then refreshes that child, so Init
 * with an open detector has to run first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library;
using GalneTec.Ninox.Controls.ADC;

namespace GalneTec.Ninox.Controls
{
    public partial class AnalogToDigitalConversion : UserControl
    {

        public IApplication Application { get { return PeldaRa.Library.Global.application; } }

        public Detector detector = null;
        public Settings parent = null;

        public AnalogToDigitalConversion()
        {
            InitializeComponent();
        }
   
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Both fields are assigned before the open check, so a closed or null detector is still
        /// stored here.
        /// </summary>
        public void Init(Detector detector, Settings parentControl)
        {
            this.detector = detector;
            this.parent = parentControl;

            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlGain.Init(this);
        }

        public void Update()
        {
            ctrlGain.Update();
        }

        public void SaveSettings()
        {            
            if (this.detector == null || !this.detector.IsOpen)
            {
                return;
            }
        }
    }
}
