namespace TorleTo.Calibrate
{
    #region Namespace Imports

    using System;

    #endregion

    /// <summary>
    /// The EventArgs object that is used in Intellical Calibration processes.
    /// </summary>
    public class MonoCalibrateEventsArgs : EventArgs
    {
        #region Public Properties

        /// <summary>
        /// The current state.
        /// </summary>
        public IntellicalStates State { get; private set; }

        /// <summary>
        /// The focal length in mm.
        /// </summary>
        public double FocalLength { get; private set; }

        /// <summary>
        /// The Gamma value.
        /// </summary>
        public double Gamma { get; private set; }

        /// <summary>
        /// The Eta value.
        /// </summary>
        public double Eta { get; private set; }

        /// <summary>
        /// The angle in degrees.
        /// </summary>
        public double DetectorAngle { get; private set; }

        /// <summary>
        /// The ith data point.
        /// </summary>
        public double[] Waves { get; private set; }

        /// <summary>
        /// The ith intensity value.
        /// </summary>
        public double[] Intensities { get; private set; }

        /// <summary>
        /// Data points.
        /// </summary>
        public double[] Data { get; private set; }

        /// <summary>
        /// The center wavelength.
        /// </summary>
        public double CenterWave { get; private set; }

        /// <summary>
        /// The match percentage between the instrument's calibration and
        /// the reference values.
        /// </summary>
        public double MatchPercent { get; private set; }

        /// <summary>
        /// The target being sought.
        /// </summary>
        public double Target { get; private set; }

        /// <summary>
        /// The calibration condition.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// The error of the calibration in pixel space for each
        /// calibration reference wavelength.
        /// </summary>
        public double[] PixelErrors { get; private set; }

        /// <summary>
        /// The average error in the calibration in pixel space.
        /// </summary>
        public double AverageError { get; private set; }

        /// <summary>
        /// The average residual between the calibration reference wavelengths and the calibration itself.
        /// </summary>
        public double WaveResidual { get; private set; }

        /// <summary>
        /// The percentage completed of the Broad Range Step.
        /// </summary>
        public int BroadPercent { get; private set; }
        #endregion

        #region Public Constructors

        /// <summary>
        /// Updates the various wavelengths and intensities during the optimization step.
        /// </summary>
        /// <param name="currentState">Current state.</param>
        /// <param name="f">The focal length.</param>
        /// <param name="g">The Gamma value.</param>
        /// <param name="d">The detector angle.</param>
        /// <param name="e">The Eta value.</param>
        /// <param name="waves">The wavelength data points.</param>
        /// <param name="intensities">The intensity data points.</param>
        /// <param name="pixelerrors">The error in the calibration in pixel space for
        /// each calibration reference wavelength.</param>
        /// <param name="cw">The central wavelength for these datasets.</param>
        /// <param name="ae">The average error in the calibration in pixel space.</param>
        /// <param name="wr">The average residual between the calibration reference wavelengths and the calibration itself.</param>
        public MonoCalibrateEventsArgs(IntellicalStates currentState, double f,
            double g, double d, double e,
            double[] waves, double[] intensities,
            double[] pixelerrors,
            double cw,
            double ae, double wr)
        {
            // Each constructor fills only the properties its State needs. Every other property
            // keeps its default, or null for arrays.
            this.State = currentState;
            this.FocalLength = f;
            this.Gamma = g;
            this.DetectorAngle = d;
            this.Eta = e;
            // Arrays are cloned so later changes by the raiser do not show in the event. waves and
            // intensities must not be null here.
            this.Waves = (double[])waves.Clone();
            this.Intensities = (double[])intensities.Clone();
            // pixelerrors is optional. When it is null, PixelErrors stays null.
            if (pixelerrors != null)
            {
                this.PixelErrors = (double[]) pixelerrors.Clone();
            }
            this.CenterWave = cw;
            this.WaveResidual = wr;
            this.AverageError = ae;
        }

        /// <summary>
        /// This signals the user that a match was achieved between the instrument and the
        /// spectral reference.
        /// </summary>
        /// <param name="matchPercent">The match percentage between the instrument's
        /// calibration and the reference values.</param>
        /// <param name="centerWave">The calibration's center wavelength.</param>
        public MonoCalibrateEventsArgs(double matchPercent, double centerWave)
        {
            // This constructor always reports CenterFound, so callers cannot pick another state.
            this.State = IntellicalStates.CenterFound;
            this.MatchPercent = matchPercent;
            this.CenterWave = centerWave;
        }

        /// <summary>
        /// This signals the user which target is being sought.
        /// </summary>
        /// <param name="state">The current state.</param>
        /// <param name="target">The new target.</param>
        /// <param name="error">The average error in pixels</param>
        public MonoCalibrateEventsArgs(IntellicalStates state, double target, double error)
        {
            this.State = state;
            this.Target = target;
            this.AverageError = error;
        }

        /// <summary>
        /// This lets the user know the current state and message of the calibration.
        /// </summary>
        /// <param name="state">The current state.</param>
        /// <param name="message">The current datasource's calibration message.</param>
        public MonoCalibrateEventsArgs(IntellicalStates state, string message)
        {
            this.State = state;
            this.Message = message;
        }

        /// <summary>
        /// This tells the user the percentage complete of the Broad Range step of the INTELLICAL process.
        /// </summary>
        /// <param name="percent">The percentage completed.</param>
        public MonoCalibrateEventsArgs(int percent)
        {
            // Always BroadPercentCompleted. The percent is stored as given, with no range check.
            this.State = IntellicalStates.BroadPercentCompleted;
            this.BroadPercent = percent;
        }

        /// <summary>
        /// Updates the experimental data.
        /// </summary>
        /// <param name="data">The data points.</param>
        public MonoCalibrateEventsArgs(double[] data)
        {
            this.State = IntellicalStates.UpdateData;
            // This builds an element-by-element copy, just like Clone does elsewhere, so the
            // caller's buffer can be reused. data must not be null.
            double[] outData = new double[data.GetLength(0)];
            for (int i = 0; i < data.GetLength(0); i++)
            {
                outData[i] = data[i];
            }
            this.Data = outData;
        }

        /// <summary>
        /// Updates the reference data points.
        /// </summary>
        /// <param name="waves">The wavelength data points.</param>
        /// <param name="intensities">The intensity data points</param>
        public MonoCalibrateEventsArgs(double[] waves, double[] intensities)
        {
            this.State = IntellicalStates.UpdateReference;
            this.Waves = (double[]) waves.Clone();
            this.Intensities = (double[]) intensities.Clone();
        }

        /// <summary>
        /// This class contains all the information necessary to update the Intellical User interface
        /// by iteration of all the data points.
        /// </summary>
        /// <param name="f">The focal length.</param>
        /// <param name="g">The gamma value.</param>
        /// <param name="d">The detector angle.</param>
        /// <param name="e">The Eta value.</param>
        /// <param name="error">The average difference between the reference and experiment of RMSE.</param>
        public MonoCalibrateEventsArgs(double f, double g, double d, double e, double error)
        {
            // Always RMSComputed. AverageError holds the RMS error here, not a per-pixel average.
            this.State = IntellicalStates.RMSComputed;
            this.FocalLength = f;
            this.Gamma = g;
            this.DetectorAngle = d;
            this.Eta = e;
            this.AverageError = error;
        }

        /// <summary>
        /// Updates the data points and the reference points for the standard calibration step.
        /// </summary>
        /// <param name="data">The data points.</param>
        /// <param name="waves">The reference wavelength data points.</param>
        /// <param name="intensities">The reference intensity data points.</param>
        public MonoCalibrateEventsArgs(double[] data, double[] waves, double[] intensities)
        {
            // Always UpdateStandardCalibration. All three arrays are cloned and must not be null.
            this.State = IntellicalStates.UpdateStandardCalibration;
            this.Waves = (double[]) waves.Clone();
            this.Intensities = (double[]) intensities.Clone();
            this.Data = (double[]) data.Clone();
        }
        #endregion
    }
}
