/*
 * Moves a monochromator's entrance port through diverter mirror 1, using an ActionProperty that
 * runs on the command queue, and republishes the property's changes as a typed event. The
 * constructor binds ExecuteEntranceSlit as the property's action and attaches the change handler.
 * When the property reports a change, the handler packages the current value and queues
 * FireEntranceSlitChange on the dispatcher, so subscribers are called on that thread. Ports not in
 * the available collection are refused with an exception before any hardware call.
 */
using System;
using System.Collections.ObjectModel;
using TorleTo.Interop.Arc.Monochromator;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// This class is introduced as a bridge between new API and interface ISpectralmonochromator
    /// </summary>
    internal class EntranceSlitActivator
    {
        #region Members

        private Tag monoTag;
        private ReadOnlyCollection<OpticalPort> availableEntranceSlitCollection;
        private DiverterMirror ApiMirror = new DiverterMirror();
        private SynchronizingDispatcher threadDispatcher;
        /// <summary>
        /// Raised on the dispatcher thread, not directly from the property's change callback.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<OpticalPort>> EntranceSlitChange;
        /// <summary>
        /// Action property for entrance slit. Will only change to the SetIndex when command queue executes the SetIndex it returns true on Set;
        /// otherwise the Actions return to it original value
        /// </summary>
        private ActionProperty<OpticalPort> entranceSlit;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public EntranceSlitActivator(ref CommandQueue cmdQueue, Tag tag, OpticalPort initSlit,
            ReadOnlyCollection<OpticalPort> availEntranceSlit, SynchronizingDispatcher _threadDispatcher)
        {
            monoTag = tag;
            availableEntranceSlitCollection = availEntranceSlit;

            // threadDispatcher is assigned before the handler is attached because the handler
            // reads it.
            entranceSlit = new ActionProperty<OpticalPort>(cmdQueue, ExecuteEntranceSlit, initSlit,_threadDispatcher);
            threadDispatcher = _threadDispatcher;
            entranceSlit.PropertyChanged += new EventHandler<EventArgs>(EntranceSlitChangeEventHandler);
        }
        internal void EntranceSlitChangeEventHandler(object sender, EventArgs args)
        {
            // Nothing is queued when there are no subscribers or no dispatcher. The argument
            // carries ActionValue as read when this handler runs.
            if (EntranceSlitChange != null)
            {
                PropertyChangedEventArgs<OpticalPort> arg =
                      new PropertyChangedEventArgs<OpticalPort>(entranceSlit.ActionValue);
                if (threadDispatcher != null)
                {
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<OpticalPort>>(FireEntranceSlitChange, arg);

                }
            }       
        }
        internal void FireEntranceSlitChange(object args)
        {
            // Copies the delegate so that a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            EventHandler<PropertyChangedEventArgs<OpticalPort>> handler = EntranceSlitChange;
            if (handler != null)
                handler(this, (PropertyChangedEventArgs<OpticalPort>)args);
        }

        #endregion

        #region Read only Properties
        /// <summary>
        /// Entrance slit
        /// </summary>
        public ActionProperty<OpticalPort> EntranceSlit
        {
            get { return entranceSlit; }
        }
        #endregion
        #region Private methods

        private bool Validation(OpticalPort slit)
        {
            if (!availableEntranceSlitCollection.Contains(slit))
            {
                return false;
            }
            return true;
        }

        #region Entrance Slit Action
        private bool ExecuteEntranceSlit(out Int32 errorCode, params object[] paramlst)
        {
            #region Local variables
            bool par_status = true;
            errorCode = 0;
            const int diverterNumber = 1;
            // Only the first parameter is used, and it must be an OpticalPort; its location is
            // read before validation.
            OpticalPortLocation par_position = ((OpticalPort)paramlst.GetValue(0)).Infor.Location;
            #endregion

            // An unlisted port throws instead of returning false, so the mirror is not driven to a
            // port outside the collection.
            if (!Validation((OpticalPort)paramlst.GetValue(0)))
            {
                var exception = new ArgumentOutOfRangeException("EntrancePort", par_position,
                    "Value is not in OpticalPort availableEntranceSlitCollection");
                throw exception;
            }
            try
            {
                    // The hardware call's result becomes the return value and supplies errorCode;
                    // any exception propagates unchanged to whoever runs the action.
                    par_status = ApiMirror.SetDiverterPosition(monoTag.MonoEnum,
                                     diverterNumber, par_position, out errorCode);
            }
            catch (Exception)
            {
                throw;
            }
            return par_status;
        }
        #endregion
        #endregion
    }
}
