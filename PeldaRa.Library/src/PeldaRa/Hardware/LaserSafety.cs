/*
 * Drives a spectrometer shutter from a laser-safety state: setting State stores the value and
 * applies it at once, closing the shutter for On and opening it otherwise. Both shutter methods
 * look up the spectrometer on COM3 and move the shutter only if it is found and opens, so a
 * missing device is silently skipped. ResetState reapplies the stored state.
 */
using PeldaRa.Library;

namespace PeldaRa.Hardware
{
    /// <summary>
    /// A class managing laser safety.
    /// </summary>
    public class LaserSafety
    {
        /// <summary>
        /// Starts as On, but the shutter is not moved until State is set or ResetState is called.
        /// </summary>
        private eLaserSafetyState state = eLaserSafetyState.On;

        public eLaserSafetyState State
        {
            get { return state; }
            set
            {
                state = value;
                SetLaserSafety(state);

                switch(state)
                {
                    case eLaserSafetyState.On:
                        break;

                    case eLaserSafetyState.Off:
                        break;
                }
            }
        }

        internal void SetLaserSafety(eLaserSafetyState state)
        {
            // Any state other than On opens the shutter.
            if (state == eLaserSafetyState.On)
                CloseShutter();
            else
                OpenShutter();
        }

        public void CloseShutter()
        {
            Spectrometer.Spectrometer spec = Global.Hardware.GetSpectrometerByComPort("COM3");
            if (spec != null)
            {
                if (spec.Open())
                {
                    spec.Shutter.Position = Spectrometer.ShutterPosition.Close;
                }
            }
        }

        public void OpenShutter()
        {
            Spectrometer.Spectrometer spec = Global.Hardware.GetSpectrometerByComPort("COM3");
            if (spec != null)
            {
                if (spec.Open())
                {
                    spec.Shutter.Position = Spectrometer.ShutterPosition.Open;
                }
            }
        }

        public void ResetState()
        {
            // Sends the stored state to the shutter again without changing it.
            SetLaserSafety(state);
        }
    }
}
