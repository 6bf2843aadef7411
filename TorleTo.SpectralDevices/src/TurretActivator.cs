/*
 * Turns turret change requests into driver calls for one monochromator. The constructor wraps
 * ExecuteTurretRequest in an ActionProperty<Turret> bound to the command queue and dispatcher,
 * starting from the given turret. ExecuteTurretRequest takes the requested Turret from the first
 * parameter, sets it by the tag's MonoEnum and then reads the grating back.
 */
#region Using Statements

using System;

using TorleTo.Interop;
using TorleTo.Interop.Arc.Monochromator;
using TorleTo.SupportServices.Threading;

#endregion // Using Statements

namespace TorleTo.SpectralDevices
    {
    class TurretActivator
        {
        private TorleTo.Interop.Arc.Monochromator.Grating ApiGrating = new TorleTo.Interop.Arc.Monochromator.Grating();
        private ActionProperty<Turret> turret;

        private Tag monoTag;
        #region Constructors
        public TurretActivator(ref CommandQueue cmdQueue, Tag tag, Turret ActiveTurret, SynchronizingDispatcher _threadDispatcher)
            {
            this.monoTag = tag;
            this.turret = new ActionProperty<Turret>(cmdQueue, new ActionProperty<Turret>.Executor(ExecuteTurretRequest), ActiveTurret, _threadDispatcher);
            }
        #endregion

        #region Public Methods
        public ActionProperty<Turret> ActiveTurret
            {
            get { return this.turret; }
            }
        #endregion

        #region Internal Methods
        private bool ExecuteTurretRequest(out Int32 errorCode, params object[] paramlst)
            {
            // paramlst must hold a Turret at index 0: an empty array throws
            // IndexOutOfRangeException and another type throws InvalidCastException.
            int newTurret = ((Turret)paramlst.GetValue(0)).TurretEnum;
            bool retVal=ApiGrating.SetTurret(monoTag.MonoEnum, newTurret, out errorCode);

            // The grating is read back right after the turret change, as the inline note says the
            // spectrometer needs. The value read is discarded, and the returned bool is
            // SetTurret's result.
            int grating;
            // for some reason this needs to be done.  Otherwise the spec gets confused.
            GetGrating(out grating, out errorCode);
            return retVal;
            }
       
        #endregion
        private bool GetGrating(out int grating, out Int32 errorCode)
            {
            return ApiGrating.GetGrating(monoTag.MonoEnum, out grating, out errorCode);
            }
        }
    }
