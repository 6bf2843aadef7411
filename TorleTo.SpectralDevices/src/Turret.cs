using TorleTo.SupportServices.Threading;
using System.Collections.ObjectModel;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Represents a turret in a spectrometer. 
    /// </summary>
    public class Turret
    {
        // ----------------------------------------------------------------------
        #region Private Variables

        private SynchronizingDispatcher threadDispatcher;

        /// <summary>
        /// Private backing list; callers get only the read-only view, so additions go through
        /// addGratingToList.
        /// </summary>
        readonly Collection<Grating> GratingCollection = new Collection<Grating>();
        private readonly ReadOnlyCollection<Grating> availableGratingCollection;

        #endregion

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets the collection of gratings available on this spectrometer. 
        /// Notice the collection can not be modified, new gratings can only be added internally.
        /// </summary>
        // ----------------------------------------------------------------------
        public ReadOnlyCollection<Grating> AvailableGratings
        {
            get { return availableGratingCollection; }
        }

        internal object Parent
        {
            get;

            set;
        }

        #region Constructors

        /// <summary>
        /// threadDispatcher is stored but not used by anything in this class.
        /// </summary>
        internal Turret(int turretEnum, SynchronizingDispatcher _threadDispatcher)
        {
            TurretEnum = turretEnum;
            threadDispatcher = _threadDispatcher;

            // create the collection out here, we don't want the collection to ever be null
            availableGratingCollection = new ReadOnlyCollection<Grating> (GratingCollection);
        }
        #endregion

        #region Properties (Internal only)
        internal int TurretEnum { get; set; }
        #endregion

        #region Methods (Internal only)
        internal void addGratingToList(Grating grating)
        {
            // The change shows at once through AvailableGratings because that view wraps this
            // list.
            GratingCollection.Add(grating);
        }
        #endregion

    }// Turret
}
