using System;
using System.Collections.ObjectModel;

using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;
using SynchronizingDispatcher = TorleTo.SupportServices.Threading.SynchronizingDispatcher;



namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Holds a collection of range constraints.
    /// </summary>
    /// <remarks>
    /// Holds common elements to all constraint objects.
    /// </remarks>
    public abstract class ConstraintManager
    {
      
        /// <summary>
        /// May be null; raising DependentConstraintChanged with subscribers then throws instead of
        /// firing.
        /// </summary>
        internal SynchronizingDispatcher ThreadDispatcher;		// synchronization cross threads for event firing

        #region public interface

        /// <summary>
        /// Exposes handle for SynchronizingDispatcher.
        /// </summary>
        public SynchronizingDispatcher threadDispatcher
        {
            get { return ThreadDispatcher; }
        }


        /// <summary>
        /// Contains a collection of range constraints for a given range constrained parameter.  
        /// <para>Reports boundaries, step sizes, hard and soft constraints, and any dependencies that exist.  </para>
        /// </summary>
        /// <remarks>
        /// CameraSetting objects implement ConstraintManager.
        /// </remarks>
        public ReadOnlyCollection<Constraint> Constraints { get { return GetConstraintCollection(); } }


        /// <summary>
        /// A constraint that can depend on one or more other parameter values' settings 
        /// and is notified upon changes in any of those other parameter setting values.
        /// </summary>
        /// <remarks>
        /// CameraSetting objects implement ConstraintManager and can have either a set or read-only constraint.
        /// </remarks>
        public event EventHandler<PropertyChangedEventArgs<Constraint>> DependentConstraintChanged;


        /// <summary>
        /// The tightest constraint of all the defined ones based on IsSoftConstraint and ConstraintCategory.Capable flag.
        /// <para>The tightest constraint is defined by the 
        /// ConstraintCategory.Capable flag on a range constraint together with if the range constraint is a soft constraint.</para>
        /// </summary>
        /// <remarks>
        /// RangeConstraintManager objects implement ConstraintManager.
        /// </remarks>
        public Constraint TightestConstraint
        {
            get { return GetTightestConstraint(); }
        }


        /// <summary>
        /// The tightest error constraint, i.e. a constraint that returns an error.
        /// <para> Ignores soft constraints and otherwise returns the tightest constraint of all the defined ones.</para>
        /// <para>The tightest constraint is defined by the ConstraintCategory.Capable flag on a range constraint.</para>
        /// </summary>
        /// <remarks>
        /// RangeConstraintManager objects implement ConstraintManager.
        /// </remarks>
        public Constraint TightestErrorConstraint
        {
            get { return GetTightestErrorConstraint(); }
        }


        /// <summary>
        /// The loosest error constraint, i.e. a constraint that returns an error.
        /// <para>If such doesn’t exist then returns the loosest constraint of all the defined ones.</para>
        /// <para>The tightest constraint is defined by the ConstraintCategory.Capable flag on a range constraint.</para>
        /// </summary>
        /// <remarks>
        /// RangeConstraintManager objects implement ConstraintManager.
        /// </remarks>
        public Constraint LoosestErrorConstraint
        {
            get { return GetLoosestErrorConstraint(); }
        }
        
        #endregion     /* public*/

        #region internal    

        internal ConstraintManager(SynchronizingDispatcher threadDispatcher)
        {
            ThreadDispatcher = threadDispatcher;
        }


        /// <summary>
        /// Abstract class that all Constraint managers use.
        /// </summary>
        internal abstract void Initialization();


        /// <summary>
        /// Event is called by the Constraint collection this object contains
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDependentConstraintChanged(PropertyChangedEventArgs<Constraint> e)
        {
            // With no subscribers nothing is posted, so a missing dispatcher only matters once
            // someone subscribes.
            if (DependentConstraintChanged != null)
            {
                // execute with proper synchronizer
                if (ThreadDispatcher != null)
                    ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<Constraint>>(ConstraintChange, e, null, null);
                else
                {
                    string errStr = string.Format("ThreadDispatcher NULL in OnDependentConstraintChanged()");
                    throw new System.ArgumentNullException(errStr);
                }
            }
        }


        /// <summary>
        /// Fire off dependent constraint change event for mananger
        /// </summary>
        /// <param name="eventArgs"></param>
        internal void ConstraintChange(Object eventArgs)
        {

            // Cast always succeeds because OnDependentConstraintChanged only posts
            // PropertyChangedEventArgs<Constraint>.
            PropertyChangedEventArgs<Constraint> convertedEventArgs = (PropertyChangedEventArgs<Constraint>)eventArgs;
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the calls.
            EventHandler<PropertyChangedEventArgs<Constraint>> handler = DependentConstraintChanged;
            if (handler != null)
            {
                // Handlers run one at a time; an exception from one rethrows and the remaining
                // handlers are not called.
                foreach (EventHandler<PropertyChangedEventArgs<Constraint>> singlehandler in handler.GetInvocationList())
                {
                    try
                    {
                        singlehandler(this, convertedEventArgs);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

            }
        }
       

        /// <summary>
        /// Abstract method to return readonly collection of class constraints
        /// </summary>
        /// <returns></returns>
        protected abstract ReadOnlyCollection<Constraint> GetConstraintCollection();


        /// <summary>
        /// Abstract method to return tightest constraint
        /// </summary>
        /// <returns></returns>
        protected abstract Constraint GetTightestConstraint();


        /// <summary>
        /// Abstract method to return tightest error constraint
        /// </summary>
        /// <returns></returns>
        protected abstract Constraint GetTightestErrorConstraint();


        /// <summary>
        ///  Abstract method to return loosest error constraint
        /// </summary>
        /// <returns></returns>
        protected abstract Constraint GetLoosestErrorConstraint();


        #endregion   /*internal*/

    }
}
