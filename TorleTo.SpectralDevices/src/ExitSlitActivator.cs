/*
 * Moves a monochromator's diverter mirror to select an exit port, and reports each change as a
 * typed event. The ExitSlit ActionProperty receives requests over the shared command queue and
 * passes the requested OpticalPort to ExecuteExitSlit as its first parameter. ExecuteExitSlit
 * checks the port against the collection given at construction, then sends the port's location to
 * SetDiverterPosition for this instrument's MonoEnum. When the ActionProperty raises
 * PropertyChanged, ExitSlitChanged wraps the current ActionValue and raises ExitSlitChange, on the
 * dispatcher if there is one.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using TorleTo.Interop.Arc.Monochromator;
using TorleTo.SpectralDevices.Core;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    internal class ExitSlitActivator
    {
        /// <summary>
        /// Supplies the MonoEnum that tells the mirror API which instrument to move.
        /// </summary>
        private Tag monoTag;
        private ActionProperty<OpticalPort> exitSlit;
        /// <summary>
        /// Validation checks ports with Contains. OpticalPort does not override Equals, so a port
        /// passes only if it is the same instance held in this collection, not just an equal
        /// location.
        /// </summary>
        private ReadOnlyCollection<OpticalPort> availableExitSlitCollection;
        private SynchronizingDispatcher threadDispatcher;
        public event EventHandler<PropertyChangedEventArgs<OpticalPort>> ExitSlitChange;
        

        private DiverterMirror ApiMirror = new TorleTo.Interop.Arc.Monochromator.DiverterMirror();

        // ----------------------------------------------------------------------
        // Constructor
        // ----------------------------------------------------------------------
        public ExitSlitActivator(ref CommandQueue cmdQueue, Tag tag,
                                     OpticalPort initSlit,
                                     ReadOnlyCollection<OpticalPort> availExitSlit, SynchronizingDispatcher _threadDispatcher)
        {
            //--Storate the monotag for mirror operation
            monoTag = tag;
            availableExitSlitCollection = availExitSlit;
            
            // ExecuteExitSlit becomes the action that the property runs for each requested value,
            // and initSlit is the starting value before any move.
            exitSlit = new ActionProperty<OpticalPort>(cmdQueue,
                ExecuteExitSlit,
                initSlit,
                _threadDispatcher);

            //-- Register for this properties changes, so we can broadcast.
            exitSlit.PropertyChanged += new EventHandler<EventArgs>(this.ExitSlitChanged);

            // ExitSlitChanged reads this field, so a null dispatcher makes handlers run on
            // whichever thread raised PropertyChanged.
            threadDispatcher = _threadDispatcher;
        }
        // ----------------------------------------------------------------------
        internal void ExitSlitChanged(Object sender, EventArgs args)
        {
            if (this.ExitSlitChange != null)
            {
                // Handlers are invoked once: through the dispatcher when present, otherwise
                // directly.
                var eargs = new PropertyChangedEventArgs<OpticalPort>(this.exitSlit.ActionValue);
                //-- No guarantee for any target threads
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<OpticalPort>>(FireExitSlitChange, eargs);
                else
                    FireExitSlitChange(eargs);
                
            }

          
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// This function fired when there is a properity of ExitSlit Changed
        /// </summary>
        /// <param name="args"></param>
        // ----------------------------------------------------------------------
        internal void FireExitSlitChange(object args)
        {
            // Copying the delegate to a local means a handler removed after the null check cannot
            // cause a null invocation.
            EventHandler<PropertyChangedEventArgs<OpticalPort>> handler = this.ExitSlitChange;
            // The argument arrives as object so the method fits the dispatcher callback, and it
            // must be a PropertyChangedEventArgs<OpticalPort> or the cast throws.
            if (handler != null)
                handler(this, (PropertyChangedEventArgs<OpticalPort>)args);          
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Exit Slit Action Porperty
        /// </summary>
        /// <returns>ExitSlit automatic actions</returns>
        // ----------------------------------------------------------------------
        public ActionProperty<OpticalPort> ExitSlit
        {
            get { return exitSlit; }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Validate the slit within the range of availableExitSlit
        /// </summary>
        /// <param name="slit">Slit</param>
        /// <returns>Yes or No</returns>
        // ----------------------------------------------------------------------
        private bool Validation(OpticalPort slit)
        {
            if (!availableExitSlitCollection.Contains(slit))
            {
                return false;
            }
            return true;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// joined the slit within exit port location
        /// </summary>
        /// <param name="errorCode">error code</param>
        /// <param name="paramlst">parameter list</param>
        /// <returns>true or false</returns>
        // ----------------------------------------------------------------------
        private bool ExecuteExitSlit(out int errorCode, params object[] paramlst)
        {

            bool success = true;
            errorCode = 0;

            int mirror = 2;
            // Only the port's location is sent to the mirror API, not the port object itself.
            OpticalPortLocation portLoc = ((OpticalPort)paramlst.GetValue(0)).Infor.Location;

            // A port outside the collection throws instead of returning false, so the caller sees
            // an exception and never a failure code.
            if (!this.Validation((OpticalPort)paramlst.GetValue(0)))
            {
                var tOutOfRangeException = new ArgumentOutOfRangeException("ExitPort", portLoc ,"Value is not in OpticalPort availableExitSlitCollection");
                throw tOutOfRangeException;
            }

            try
            {
                // The API sets errorCode and decides the result. A false here goes back to the
                // ActionProperty with that code.
                success = ApiMirror.SetDiverterPosition(monoTag.MonoEnum, mirror, portLoc, out errorCode);

            }

            catch (Exception)
            {
                throw;
            }
            return success;
        }
    }
}
