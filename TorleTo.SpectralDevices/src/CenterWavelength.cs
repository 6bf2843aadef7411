/*
 * Drives a monochromator's center wavelength through an ActionProperty whose action is
 * ExecuteWaveLength and whose time estimate is EstimateTimeToCenterWavelength. Requested values
 * are checked against cached minimum and cutoff limits before the driver is told to move. When the
 * grating changes, GratingPropertyChangedHandler rereads those limits from the driver and
 * announces any change. It then clamps the center into the new range or posts a fresh measured
 * reading. Events are raised asynchronously through the SynchronizingDispatcher, and driver reads
 * share the command queue's lock.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using TorleTo.Interop.Arc;
using System.Text;

using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// provides initialization and control management for the CenterWaveLength interface.
    /// </summary>

    class CenterWaveLength
    {
        private Tag monoTag;

        private volatile object QueueLock;

        private SynchronizingDispatcher threadDispatcher;

        private double measuredCenterWavelength;

        public CenterWaveLength(ref CommandQueue cmdQueue, Tag tag, double initWaveLength, double minWaveLength,
            double cutOffWave,
            SynchronizingDispatcher _threadDispatcher)
        {
            
            // The limits must be stored before the ActionProperty is built, because the clamp
            // below reads them through MaxCenterWavelength and MinCenterWavelength.
            maxWavelength = cutOffWave;
            minWavelength = minWaveLength;

            monoTag = tag;

            this.QueueLock = cmdQueue.CommandLock;

            threadDispatcher = _threadDispatcher;

            CenterWavelength = new ActionProperty<double>(cmdQueue, ExecuteWaveLength, initWaveLength, _threadDispatcher, EstimateTimeToCenterWavelength);

            // Keeps the start value inside the constructor-supplied range; for example, an initial
            // 1200 with a cutoff of 1000 is stored as 1000.
            if (CenterWavelength.ActionValue > MaxCenterWavelength)
                CenterWavelength.SetActionValueDirectly(MaxCenterWavelength);
            else if (CenterWavelength.ActionValue < MinCenterWavelength)
                CenterWavelength.SetActionValueDirectly(MinCenterWavelength);

            CenterWavelength.PropertyChanged += CenterWaveLengthChanged;

        }


        /// <summary>
        /// Runs on each change of the ActionProperty. Event args are only built when there are
        /// subscribers, and the value is captured now, not when the dispatcher runs. With no
        /// dispatcher, nothing is raised.
        /// </summary>
        internal void CenterWaveLengthChanged(object sender, EventArgs args)
        {
            if (this.CenterWavelengthChanged != null)
            {
                PropertyChangedEventArgs<double> pargs =
                    new PropertyChangedEventArgs<double>(this.CenterWavelength.ActionValue);

                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<double>>(FireCenterWavelengthChanged, pargs);
            }

            if (this.MeasuredCenterWavelengthChanged != null)
            {
                // Reading MeasuredCenterWavelength queries the hardware under the command lock, so
                // each notification costs a driver call.
                PropertyChangedEventArgs<double> pargs =
                    new PropertyChangedEventArgs<double>(this.MeasuredCenterWavelength);

                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<double>>(FireMeasuredCenterWavelengthChanged, pargs);
            }
            
        }


        /// <summary>
        /// These Fire methods run later on the dispatcher, so each one checks for subscribers again
        /// before casting the boxed args back and raising.
        /// </summary>
        internal void FireMeasuredCenterWavelengthChanged(object args)
        {
            if (this.MeasuredCenterWavelengthChanged != null)
                this.MeasuredCenterWavelengthChanged(this, (PropertyChangedEventArgs<double>)args);
        }

        internal void FireCenterWavelengthChanged(object args)
        {
            if (this.CenterWavelengthChanged != null)
                this.CenterWavelengthChanged(this, (PropertyChangedEventArgs<double>)args);
        }

        internal void FireMinCenterWavelengthChanged(object args)
        {
            if (this.MinCenterWavelengthChanged != null)
                this.MinCenterWavelengthChanged(this, (PropertyChangedEventArgs<double>)args);
        }

        internal void FireMaxCenterWavelengthChanged(object args)
        {
            if (this.MaxCenterWavelengthChanged != null)
                this.MaxCenterWavelengthChanged(this, (PropertyChangedEventArgs<double>)args);
        }

        public void GratingPropertyChangedHandler(object sender, EventArgs Args)
        {
            // If a driver read fails, the error text is built but not raised, and the previous
            // limit is kept.
            double _maxWavelength = GetMaxWavelength();
            double _minWavelength = GetMinWavelength();

            // Limits that changed are stored first, so the clamp below sees the new range.
            if (minWavelength != _minWavelength)
            {
                minWavelength = _minWavelength;

                PropertyChangedEventArgs<double> pargs =
                       new PropertyChangedEventArgs<double>(minWavelength);

                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<double>>(FireMinCenterWavelengthChanged, pargs);
            }

            if (maxWavelength != _maxWavelength)
            {
                maxWavelength = _maxWavelength;

                PropertyChangedEventArgs<double> pargs =
                    new PropertyChangedEventArgs<double>(maxWavelength);

                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<double>>(FireMaxCenterWavelengthChanged, pargs);
            }


            // For example, if the new grating gives a range of 200 to 900 and the center is 1000,
            // _center becomes 900. A center already inside the range leaves _center equal to it.
            double _center = CenterWavelength.ActionValue;
            if (CenterWavelength.ActionValue > MaxCenterWavelength)
                _center = MaxCenterWavelength;
            else if (CenterWavelength.ActionValue < MinCenterWavelength)
                _center = MinCenterWavelength;

            if (CenterWavelength.ActionValue != _center)
            {
                // Waits at most 50 ms for the property's own lock. If another operation holds it,
                // the clamp is skipped for this grating change.
                if (Monitor.TryEnter(CenterWavelength.GetLock(), 50))
                {
                    try
                    {
                        int ec;
                        // This driver call is made directly under the property lock, not through
                        // the command queue or its lock. The stored value and event are updated
                        // only if the driver accepts the new position.
                        if (MonoWaveLength.SetWavelengthNanometers(monoTag.MonoEnum, _center, out ec))
                        {
                            CenterWavelength.SetActionValueDirectly(_center);
                            CenterWavelength.FirePropertyChangedEvent(EventArgs.Empty);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(CenterWavelength.GetLock());
                    }
                }
            }
            else
            {
                // When no clamp is needed, only a fresh measured reading is posted, and that read
                // takes the command lock.
                PropertyChangedEventArgs<double> pargs =
                    new PropertyChangedEventArgs<double>(MeasuredCenterWavelength);

                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<double>>(FireMeasuredCenterWavelengthChanged, pargs);
            }
        }
        
        public ActionProperty<double> CenterWavelength;

        public event EventHandler<PropertyChangedEventArgs<double>> CenterWavelengthChanged;

        public event EventHandler<PropertyChangedEventArgs<double>> MeasuredCenterWavelengthChanged;

        public event EventHandler<PropertyChangedEventArgs<double>> MinCenterWavelengthChanged;
        public double MinCenterWavelength
        {
            get
            {
                return minWavelength;
            }
        }
        // Should only change when grating changes
        private double GetMinWavelength()
        {
            double wavelengthMin;
            int ec;

            // When the driver read fails, the current cached limit is returned, so the caller sees
            // no change and raises no event.
            if (!MonoWaveLength.GetWavelengthMinNanometers(monoTag.MonoEnum, out wavelengthMin, out ec))
            {
                handleError(ec);
                wavelengthMin = minWavelength;
            }

            return wavelengthMin;
        }

        private double minWavelength;
        private double maxWavelength;


        public event EventHandler<PropertyChangedEventArgs<double>> MaxCenterWavelengthChanged;

        public double MaxCenterWavelength
        {
            get
            {
                return maxWavelength;
            }
        }
        private double GetMaxWavelength()
        {
            int ec;
            double wavelengthMax;

            // The cutoff works like the minimum: on failure the cached maxWavelength is kept.
            if (!MonoWaveLength.GetWavelengthCutoffNanometers(monoTag.MonoEnum, out wavelengthMax, out ec))
            {
                handleError(ec);
                wavelengthMax = maxWavelength;
            }

            return wavelengthMax;
        }

        /// <summary>
        /// The range is inclusive. With limits of 200 and 900, a request of 900 passes and 900.1
        /// throws before any driver call.
        /// </summary>
        private void validate(double wavelength)
        {
            if (wavelength < minWavelength || wavelength > maxWavelength)
            {
                ArgumentOutOfRangeException exception = new
                       ArgumentOutOfRangeException("CenterWaveLength", wavelength, new StringBuilder("Out of Range value").ToString());

                throw exception;
            }
        }

        private TorleTo.Interop.Arc.Monochromator.Wavelength MonoWaveLength = 
            new TorleTo.Interop.Arc.Monochromator.Wavelength();
        
        private TorleTo.Interop.Arc.Utility MonoUtility = new TorleTo.Interop.Arc.Utility();


        /// <summary>
        /// The last value read through MeasuredCenterWavelength, with no hardware access; it is 0
        /// until the first read.
        /// </summary>
        internal double CachedMeasuredCenterWavelength
        {
            get
            {
                return measuredCenterWavelength;
            }
        }

        /// <summary>
        /// Each read queries the driver under the command lock and overwrites the cache. The
        /// driver's success flag and error code are not checked.
        /// </summary>
        internal double MeasuredCenterWavelength
        {
            get
            {
                int ec;

                lock (QueueLock)
                {
                    this.MonoWaveLength.GetWavelengthNanometers(monoTag.MonoEnum, out measuredCenterWavelength, out ec);
                }
                
                return measuredCenterWavelength;
            }
        }

        /// <summary>
        /// This is the ActionProperty callback. paramlst[0] must be a boxed double, or the cast
        /// throws. An out-of-range value throws from validate before the driver is called, and
        /// errorCode stays 0 unless the driver sets it.
        /// </summary>
        private bool ExecuteWaveLength(out int errorCode, params object[] paramlst)
        {
            bool success = false;
            errorCode = 0;

            double wavelength = ((double)paramlst[0]); 
            
            validate(wavelength);

            try
            {
                success = this.MonoWaveLength.SetWavelengthNanometers(monoTag.MonoEnum, wavelength, out errorCode);
            }
            catch (Exception)
            {
                throw;
            }

            return success;
        }

        /// <summary>
        /// A zero-timeout TryEnter returns NaN at once when the command lock is held. Otherwise the
        /// driver time in milliseconds is turned into seconds, for example 2500 ms becomes 2.5. A
        /// failed query also leaves NaN.
        /// </summary>
        public double EstimateTimeToCenterWavelength(double wavelength)
        {
            double estimateTimeToComplete = Double.NaN;

            if (Monitor.TryEnter(QueueLock, 0))
            {
                try
                {
                    int _errorCode;
                    int processTimeInMilliseconds = 0;

                    if (MonoWaveLength.GetWavelengthNanometersProcessTime(monoTag.MonoEnum,
                                                   wavelength, out processTimeInMilliseconds, out _errorCode))
                    {
                            estimateTimeToComplete = (double)processTimeInMilliseconds / 1000.0;
                    }
                    else
                    {
                        handleError(_errorCode);
                    }
                }
                finally
                {
                    Monitor.Exit(QueueLock);
                }
            }

            return estimateTimeToComplete;
        }

        /// <summary>
        /// Converts the code to English text into a local builder that is then dropped.
        /// </summary>
        private void handleError(int error)
        {
            StringBuilder sb = new StringBuilder();
            MonoUtility.ErrorToEnglish(error, sb);
        }

    }
}
