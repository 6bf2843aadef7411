/*
 * Mirrors the detector's image correction flags (horizontal flip, vertical flip, rotate) in three
 * check boxes and writes them back to the detector settings. On load it finds the enclosing
 * SettingsControl, whose detector field holds the settings, copies the flags into the boxes, and
 * only then attaches the flip handlers. Toggling either flip box in either direction runs Exit at
 * once. The rotate box has no handler here, so its state is written when the parent's SaveSettings
 * calls Exit.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Library;
using PeldaRa.Library.Tools;

namespace DetectorSYSALIO.Controls
{
    /// <summary>
    /// Interaction logic for Corrections.xaml
    /// </summary>
    public partial class Corrections : UserControl
    {
        #region Constructors

        public PeldaRa.Library.PlugInSystem.IApplication Application { get { return PeldaRa.Library.Global.application; } }

        /// <summary>
        /// Enclosing settings panel, found by walking up the visual tree on load. It stays null
        /// when the control is not hosted inside a SettingsControl, and then Init and Exit do
        /// nothing.
        /// </summary>
        internal SettingsControl parentControl = null;
        public Corrections()
        {
            InitializeComponent();
            this.Loaded += Control_Loaded;
        }


        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // The handlers are detached while Init sets IsChecked, because each assignment would
            // otherwise raise Checked or Unchecked and run Exit, writing box values back before
            // all three are loaded. Detaching first also keeps a repeated Loaded event from
            // attaching them twice.
            ctrlImageFlipHorizontal.Checked -= ctrlImageFlipHorizontal_Checked;
            ctrlImageFlipVertical.Checked -= ctrlImageFlipVertical_Checked;
            ctrlImageFlipHorizontal.Unchecked -= ctrlImageFlipHorizontal_Checked;
            ctrlImageFlipVertical.Unchecked -= ctrlImageFlipVertical_Checked;
            parentControl = Visuals.SearchUIElement<SettingsControl>(this);
            Init();
            ctrlImageFlipHorizontal.Checked += ctrlImageFlipHorizontal_Checked;
            ctrlImageFlipVertical.Checked += ctrlImageFlipVertical_Checked;
            ctrlImageFlipHorizontal.Unchecked += ctrlImageFlipHorizontal_Checked;
            ctrlImageFlipVertical.Unchecked += ctrlImageFlipVertical_Checked;
        }

        #endregion
        #region Save and Load Settings, SetValues

        public void Init()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            ctrlImageFlipHorizontal.IsChecked = parentControl.detector.Settings.Image.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = parentControl.detector.Settings.Image.FlipVertical;
            ctrlImageRotate.IsChecked = parentControl.detector.Settings.Image.Rotate;
        }


        public void Exit()
        {
            // Values are written only while the detector is open; with a closed detector the box
            // states are dropped.
            if (parentControl == null || parentControl.detector == null) return;
            if (!parentControl.detector.IsOpen) return;
            parentControl.detector.Settings.Image.FlipHorizontal = ctrlImageFlipHorizontal.IsChecked.Value;
            parentControl.detector.Settings.Image.FlipVertical = ctrlImageFlipVertical.IsChecked.Value;
            parentControl.detector.Settings.Image.Rotate = ctrlImageRotate.IsChecked.Value;
        }


        private void ctrlImageFlipHorizontal_Checked(object sender, RoutedEventArgs e)
        {
            Exit();
        }

        private void ctrlImageFlipVertical_Checked(object sender, RoutedEventArgs e)
        {
            Exit();
        }
        #endregion
    }
}
