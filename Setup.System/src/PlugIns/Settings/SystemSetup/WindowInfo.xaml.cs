/*
 * A tool window that shows figures derived from an optical setup. When the window loads, it seeds
 * the center-wavelength box from the setup. Update then recomputes and displays the detector
 * width, dispersion, focal-plane coverage and wavelength range. Update runs again when the calc
 * button is clicked or when the wavelength is confirmed with Return. Before the display reads any
 * results, Update copies the box's value into the setup's WavelengthCalculation.
 */
using System;
using System.Windows;

using System.Windows.Controls.Primitives;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls;
using PeldaRa.Library;
using PeldaRa.Controls.General.Windows;
using PeldaRa.Controls.General.Editors;

namespace PeldaRa.PlugIns.Settings.SystemSetup
{
    /// <summary>
    /// Interaction logic for WindowInfo.xaml
    /// </summary>
    public partial class WindowInfo : ToolWindow
    {
        public PeldaRa.Library.PlugInSystem.IApplication application = null;
        public Setup _setup = null;

        public WindowInfo(PeldaRa.Library.PlugInSystem.IApplication app, Setup setup)
        {
            application = app;
            _setup = setup;

            InitializeComponent();

            // Seeding waits for Loaded because Update reads ActualWidth, which stays zero until
            // layout has run.
            this.Loaded += OnLoaded;

            this.ctrlCenterWavelength.ValueChangedByReturnKey += new DoubleValueChangedEventHandler(ctrlCenterWavelength_ValueChangedByReturnKey);
        }

        void ctrlCenterWavelength_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            this.Update(_setup);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_setup == null)
                return;

            // A wavelength of exactly 0.0 counts as unset, so the laser wavelength is shown
            // instead; for example, Wavelength 0 and LaserWavelength 532 put 532 in the box.
            if (_setup.Wavelength == 0.0)
                this.ctrlCenterWavelength.Value = _setup.LaserWavelength;
            else
                this.ctrlCenterWavelength.Value = _setup.Wavelength;

            this.Update(_setup);
        }

        public void Update(Setup setup)
        {
            // The detector is looked up by name through the global application, not through the
            // application passed to the constructor.
            DetectorBase detector = PeldaRa.Library.Global.application.Hardware.GetDetectorByName(setup.DetectorName);

            if (detector == null)
            {
                this.ctrlInfo.Content = "No calculation because of missing detector!";
            }
            else
            {
                setup.InitCalculation();

                // This writes through _setup, not the setup argument; every call in this class
                // passes _setup, so the two are the same object.
                this._setup.WavelengthCalculation = this.ctrlCenterWavelength.Value;

                // For example, 1024 pixels times a pixel width of 26.0, divided by 1000, gives
                // 26.624.
                double ccdWidth = (detector.Size.Width * setup.PixelWidth) / 1000.0;

                this.ccdResolution.Text = detector.Size.Width.ToString("#0");
                this.ccdPixelWidth.Text = setup.PixelWidth.ToString("#0.0");
                this.ctrlCCDWidth.Text = ccdWidth.ToString("#0.000");
                this.ctrlDispersionTotal.Text = setup.Dispersion.ToString("#0.000");
                this.ctrlFocalPlaneCoverageMillimeter.Text = setup.FocalPlaneCoverageAsMillimeter.ToString("#0.000");
                this.ctrlFocalPlaneCoverageNanometer.Text = setup.FocalPlaneCoverageAsNanometer.ToString("#0.000");
                this.ctrlLowWavelength.Text = setup.LowWavelength.ToString("#0.000");
                this.ctrlHighWavelength.Text = setup.HighWavelength.ToString("#0.000");

                // The image width is the coverage percent of the host width; for example, a host
                // 400 wide at 50% gives 200. Math.Max keeps a negative percent from producing a
                // negative width, which WPF rejects.
                this.ctrlFocalPlaneCoverageImage.Width = Math.Max(0.0, this.ctrlFocalPlaneCoverageImageHost.ActualWidth * setup.FocalPlaneCoverageAsPercent / 100.0);
                // Scrolling by half the overflow centers the image. ActualWidth still holds the
                // width from the last layout pass, because the new Width has not been laid out
                // yet.
                this.ctrlFocalPlaneCoverageImageHost.ScrollToHorizontalOffset((this.ctrlFocalPlaneCoverageImage.ActualWidth - this.ctrlFocalPlaneCoverageImageHost.ActualWidth) / 2.0);
                this.ctrlFocalPlaneCoveragePercent.Content = setup.FocalPlaneCoverageAsPercent.ToString("#0.0") + "%";
            }
        }

        private void btnCalc_Click(object sender, RoutedEventArgs e)
        {
            Update(_setup);
        }
    }
}
