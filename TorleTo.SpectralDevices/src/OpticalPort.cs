/*
 * Describes one entrance or exit port. It is a read-through view of a SlitInfor fixed at
 * construction, plus a dispatcher that subclasses use to raise events. The other members are the
 * public Location, Type and ShutterType, the internal Infor used for instrument calls, and an
 * untyped Parent slot.
 */
using TorleTo.SupportServices.Threading;
using TorleTo.SpectralDevices.Core;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    ///  Represents an exit/entrance port on the spectrometer.
    /// </summary>
    public class OpticalPort
    {
        // ----------------------------------------------------------------------
        #region Variable Declarations

        readonly SlitInfor infor;
        /// <summary>
        /// Protected so derived ports such as MotorizedSlit can dispatch their change events. It
        /// may be null, as for the ports built for opaque spectrometers, and MotorizedSlit then
        /// raises no width events.
        /// </summary>
        protected SynchronizingDispatcher threadDispatcher;

        #endregion

        // ----------------------------------------------------------------------
        #region Properties

        // ----------------------------------------------------------------------
        /// <summary>
        /// Location of an OpticalPort
        /// </summary>
        // ----------------------------------------------------------------------
        public OpticalPortLocation Location 
        {
            // infor is readonly, so a port's location and type stay fixed for its lifetime.
            get { return infor.Location; }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Type of an OpticalPort
        /// </summary>
        // ----------------------------------------------------------------------
        public OpticalPortType Type
        {
            get { return infor.Type; }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Returns the shutter type (front, Back).... null if the type of port is
        /// not a shuttered type.....
        /// </summary>
        // ----------------------------------------------------------------------
        public OpticalPortShutterType? ShutterType
        {
            get { return infor.ShutterType; }
        }

        /// <summary>
        /// Gives internal callers the raw slit data, such as the location the diverter mirror moves
        /// to and the MonoEnum and location used in slit API calls.
        /// </summary>
        internal SlitInfor Infor
        {
            get { return infor; }
        }
        #endregion

        // ----------------------------------------------------------------------
        #region Constructors

        internal OpticalPort(SlitInfor slitInfor, SynchronizingDispatcher _threadDispatcher) 
        {
            // slitInfor is not null-checked here, so a null value fails only later, when a
            // property is read.
            infor = slitInfor;
            threadDispatcher = _threadDispatcher;
        }
        #endregion

        #region properties implemented internally only
        /// <summary>
        /// Holds any object. This class itself never reads or assigns it.
        /// </summary>
        internal object Parent
        {
            get;
            set;
        }
        #endregion

    }// OpticalPort
}
