/*
 * Holds the monochromator's grating selection as an ActionProperty whose action checks the request
 * against the current turret's available gratings before sending the grating number to the driver.
 * TurretPropertyChangedHandler must be attached to a turret ActionProperty. On a turret change it
 * stores the new turret, rereads the active grating from the driver, and writes the matching
 * Grating back into the property.
 */
using System;
using System.Linq;
using System.Threading;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Provides initialization and control management for the Grating interface.
    /// </summary>
    class GratingActivator
    {
        private readonly CommandQueue cmdQueue;

        private ActionProperty<Grating> grating;
        private Turret _Turret;
        private Tag monoTag;

        private TorleTo.Interop.Arc.Monochromator.Grating ApiGrating = new TorleTo.Interop.Arc.Monochromator.Grating();

        internal GratingActivator(ref CommandQueue cmdQueue, Tag tag, Grating InitGrating,
            Turret InitTurret,
            SynchronizingDispatcher threadDispatcher)
        {
            this.cmdQueue = cmdQueue;
            this.monoTag = tag;

            grating = new ActionProperty<Grating>(cmdQueue, ExecuteRequest, InitGrating, threadDispatcher, EstimateTimeToGrating);
            _Turret = InitTurret;
        }


        internal void TurretPropertyChangedHandler(object sender, EventArgs args)
        {
            // The sender must be an ActionProperty<Turret>, or the cast throws before anything is
            // updated.
            ActionProperty<Turret> Turret = (ActionProperty<Turret>)sender;
            _Turret = Turret.ActionValue;

            #region Sync Turret Value

            // If the grating's lock cannot be taken within 50 ms, the turret is still stored but
            // the grating is not resynced.
            if (Monitor.TryEnter(grating.GetLock(), 50))
            {
                try
                {
                    int ec;
                    Grating _grating;

                    int gratingEnum;
                    if (ApiGrating.GetGrating(monoTag.MonoEnum, out gratingEnum, out ec))
                    {
                        // Single throws if zero or more than one available grating on the new
                        // turret matches the driver's number. The lock is still released by the
                        // finally block.
                        _grating = _Turret.AvailableGratings.Where(g => g.Infor.GratingEnum == gratingEnum).Single();
                        grating.SetActionValueDirectly(_grating);

                        grating.FirePropertyChangedEvent(EventArgs.Empty);
                    }
                }
                finally
                {
                    Monitor.Exit(grating.GetLock());
                }
            }

            #endregion
        }

        public ActionProperty<Grating> Grating
        {
            get
            {
                return grating;
            }
        }

        public double EstimateTimeToGrating(Grating grating)
        {
            double estimateTimeToComplete = Double.NaN;

            // Returns NaN at once when the command lock is busy or the driver query fails.
            // Otherwise milliseconds are converted to seconds.
            if (Monitor.TryEnter(cmdQueue.CommandLock, 0))
            {
                try
                {
                    int _errorCode;
                    int processTimeInMilliseconds = 0;

                    if (ApiGrating.GetGratingProcessTime(monoTag.MonoEnum, grating.Infor.GratingEnum, out processTimeInMilliseconds, out _errorCode))
                    {
                        estimateTimeToComplete = (double)processTimeInMilliseconds / 1000.0;
                    }
                }
                finally
                {
                    Monitor.Exit(cmdQueue.CommandLock);
                }
            }

            return estimateTimeToComplete;
        }

        /// <summary>
        /// Checks against the most recently stored turret, so requests after a turret change are
        /// judged against the new gratings.
        /// </summary>
        private bool Validation(Grating grating)
        {
            if (!_Turret.AvailableGratings.Contains(grating))
                return false;

            return true;
        }

        private bool ExecuteRequest(out int errorCode, params object[] paramlst)
        {
                int gratingInt = ((Grating)paramlst[0]).Infor.GratingEnum;

                // A grating outside the turret throws ArgumentOutOfRangeException without calling
                // the driver.
                if (!Validation((Grating)paramlst[0] /* grating */))
                {
                    var ex = new ArgumentOutOfRangeException("InstalledTurret", gratingInt, "Value is not in Turret AvailableGratings");
                    throw ex;
                }

                bool success = ApiGrating.SetGrating(this.monoTag.MonoEnum, gratingInt, out errorCode);

                return success;
        }

    }
}
