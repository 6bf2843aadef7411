using System;
using System.Collections.ObjectModel;


using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;
using SynchronizingDispatcher = TorleTo.SupportServices.Threading.SynchronizingDispatcher;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Holds a generic collection of range constraints.  
    /// <para>Reports boundaries, step sizes, hard and soft constraints, and any dependencies that exist.  </para>
    /// </summary>
    /// <remarks>
    /// CameraSettingGeneric objects implement TypedConstraintManager.
    /// </remarks>
    /// <typeparam name="T"></typeparam>
    public abstract class ConstraintManager<T> : ConstraintManager
    {

        /// <summary>
        /// Typed counterparts that derived managers implement; the untyped overrides below forward
        /// to these.
        /// </summary>
        protected abstract ReadOnlyCollection<Constraint<T>> GetTypedConstraintCollection();

        protected abstract Constraint<T> GetTightestTypedConstraint();

        protected abstract Constraint<T> GetTightestErrorTypedConstraint();

        protected abstract Constraint<T> GetLoosestErrorTypedConstraint();

        /// <summary>
        /// Untyped view of every constraint; derived managers clear and refill it in
        /// Initialization.
        /// </summary>
        internal readonly Collection<Constraint> collectionOfConstraints = new Collection<Constraint>();

        #region public interface  
        
        /// <summary>
        /// Contains a generic collection of range constraints for a given parameter.  
        /// <para>Reports boundaries, step sizes, hard and soft constraints, and any dependencies that exist.  </para>
        /// </summary>
        /// <remarks>
        /// CameraSettingGeneric objects implement TypedConstraintManager.
        /// </remarks>
        public ReadOnlyCollection<Constraint<T>> TypedConstraints { get { Initialization(); return GetTypedConstraintCollection(); } }


        /// <summary>
        /// A typed event that notifies when dependent constraint properties change 
        /// based upon another change in a dependent parameter.
        /// </summary>
        /// <remarks>
        /// CameraSettingGeneric objects implement TypedConstraintManager.
        /// </remarks>
        public event EventHandler<PropertyChangedEventArgs<Constraint<T>>> DependentTypedConstraintChanged;

        
        /// <summary>
        /// The tightest constraint of all the defined ones based on IsSoftConstraint and ConstraintCategory.Capable flag.  
        /// <para>The tightest constraint is defined by the   ConstraintCategory.Capable flag on a range constraint together with if the range constraint is a soft constraint.</para>
        /// </summary>
        /// <remarks>
        /// CameraSettingGeneric objects implement TypedConstraintManager.
        /// </remarks>
        public Constraint<T> TightestConstraint
        {
            get { return GetTightestTypedConstraint(); }
        }


        /// <summary>
        /// The tightest error constraint, i.e. a constraint that returns an error.
        /// <para> Ignores soft constraints and otherwise returns the tightest constraint of all the defined ones.</para>
        /// <para>The tightest constraint is defined by the ConstraintCategory.Capable flag on a range constraint.</para>
        /// </summary>
        /// <remarks>
        /// CameraSettingGeneric objects implement TypedConstraintManager.
        /// </remarks>
        public Constraint<T> TightestErrorConstraint
        {
            get { return GetTightestErrorTypedConstraint(); }
        }


        /// <summary>
        ///  The loosest error constraint, i.e. a constraint that returns an error.
        ///  <para>If such doesn’t exist then returns the loosest constraint of all the defined ones.</para>
        ///  <para>The tightest constraint is defined by the ConstraintCategory.Capable flag on a range constraint.</para>
        /// </summary>
        /// <remarks>
        /// CameraSettingGeneric objects implement TypedConstraintManager.
        /// </remarks>
        public Constraint<T> LoosestErrorConstraint
        {
            get { return GetLoosestErrorTypedConstraint(); }
        }

        #endregion     /* public */

        #region internal

        /// <summary>
        /// A wrapper over collectionOfConstraints, so it reflects later Clear and Add calls without
        /// being rebuilt.
        /// </summary>
        internal readonly ReadOnlyCollection<Constraint> ReadOnlyConstraintCollection; 

        internal ConstraintManager(SynchronizingDispatcher threadDispatcher) : base(threadDispatcher)
        {
            ReadOnlyConstraintCollection = new ReadOnlyCollection<Constraint>(collectionOfConstraints); 
        }


        /// <summary>
        /// Call for collection of constraints.
        /// </summary>
        /// <returns></returns>
        protected override ReadOnlyCollection<Constraint> GetConstraintCollection()
        {
            Initialization();
            return ReadOnlyConstraintCollection;
        }


        /// <summary>
        /// Call for tightest constraint
        /// </summary>
        /// <returns></returns>
        protected override Constraint GetTightestConstraint()
        {
            // Resolves to the typed property in this class, not the base one, so the typed getter
            // is reached.
            return TightestConstraint;
        }


        /// <summary>
        /// Call for tightest error constraint
        /// </summary>
        /// <returns></returns>
        protected override Constraint GetTightestErrorConstraint()
        {
            return TightestErrorConstraint;
        }


        /// <summary>
        /// Call for loosest error constraint
        /// </summary>
        /// <returns></returns>
        protected override Constraint GetLoosestErrorConstraint()
        {
            return LoosestErrorConstraint;
        }


        /// <summary>
        /// Event is called by the ConstraintCollection that this object contains
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnDependentTypedConstraintChanged(PropertyChangedEventArgs<Constraint<T>> eventArgs)
        {
            // Send to base to send non-generic event
            Constraint constraint = (Constraint)eventArgs.Value;
            PropertyChangedEventArgs<Constraint> nonGenericEventArgs = new PropertyChangedEventArgs<Constraint>(constraint);
            OnDependentConstraintChanged(nonGenericEventArgs);

            // execute with proper synchronizer
            if (DependentTypedConstraintChanged != null)
            {
                // execute with proper synchronizer
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<Constraint<T>>>(TypeConstraintChange, eventArgs, null, null);
                else
                {
                    string errStr = string.Format("ThreadDispatcher NULL in OnDependentTypedConstraintChanged()");
                    throw new System.ArgumentNullException(errStr);
                }

            }
        }


        /// <summary>
        /// Fire off dependent constraint change event for mananger
        /// </summary>
        /// <param name="eventArgs"></param>
        internal void TypeConstraintChange(Object eventArgs)
        {

            EventHandler<PropertyChangedEventArgs<Constraint<T>>> handler = DependentTypedConstraintChanged;
            if (handler != null)
            {
                foreach (EventHandler<PropertyChangedEventArgs<Constraint<T>>> singlehandler in handler.GetInvocationList())
                {
                    try
                    {
                        // A handler exception stops the remaining handlers, as in the untyped
                        // ConstraintChange.
                        singlehandler(this, (PropertyChangedEventArgs<Constraint<T>>)eventArgs);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

            }
        }

        #endregion      /*internal */
    }
}
