/*
 * Hosts the acquisition-modes section of the PiCam settings panel. Init stores the detector and
 * the owning Settings control, then stops early when the detector is missing or not open.
 * SaveSettings applies the same open check before returning.
 */
using System.Windows;
using System.Windows.Controls;


using static DetectorPiCam.PiCam;

using PeldaRa.Library.PlugInSystem;

using PeldaRa.Hardware.Detector;

using PeldaRa.Library;

namespace DetectorPiCam.Controls
{
    /// <summary>
    /// Interaction logic for acqmodes.xaml
    /// </summary>
    public partial class AcqModes : UserControl
    {
        #region Constructor/Destructor
        public AcqModes()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns our application reference
        /// </summary>
        public IApplication Application
        {
            // Every section reads the same shared Global.application, so all of them see one
            // application instance.
            get
            {
                return Global.application;
            }
        }
        #endregion

        #region Member Variables
        public global::DetectorPiCam.Detector detector = null;
        public global::DetectorPiCam.Controls.Settings parent = null;
        #endregion

        #region Methods
        /// <summary>
        /// Both references are stored before the open check, so later calls can test them even when
        /// Init returned early.
        /// </summary>
        public void Init(global::DetectorPiCam.Detector detector, global::DetectorPiCam.Controls.Settings parentControl)
        {
            this.detector = detector;
            this.parent = parentControl;

            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

        }

        public void Update()
        {
        }

        /// <summary>
        /// This does nothing unless Init has supplied a detector that is currently open.
        /// </summary>
        public void SaveSettings()
        {
            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

        }
        #endregion
    }
}
