/*
 * Creates Constraint objects for one camera parameter, using one builder chosen by the
 * ConstraintType given at construction. The constructor stores the handle, parameter and type,
 * then SetBuilder creates only the matching builder. BuildConstraint(category) switches on the
 * same stored type to reach that builder. The typed overloads of BuildConstraint and
 * InitializeConstraintManager skip the switch and call one specific builder directly, so callers
 * must use only the overloads that match the type they constructed with.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;

using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Builds the <see cref="Constraint"/> for the parameter of in a
    /// camera.
    /// </summary>
    internal class ConstraintFactory<T>
    {
        private long hcam;
        private ParameterName paramId;
        private SynchronizingDispatcher threadDispatcher = null;
        /// <summary>
        /// Fixed at construction, this decides both which builder field is filled and which branch
        /// BuildConstraint(category) takes, so the two switches must list the same cases.
        /// </summary>
        private ConstraintType constraintType;
        /// <summary>
        /// After construction at most one of these builder fields is non-null; the others stay
        /// null.
        /// </summary>
        private RegionOfInterestConstraintBuilder roiConstraintBuilder;
        private RangeConstraintBuilder<T> rangeConstraintBuilder;
        private CollectionConstraintBuilder<T> collectionConstraintBuilder;
        private PulseConstraintBuilder pulseConstraintBuilder;
        private ModulationConstraintBuilder modulationConstraintBuilder;

        internal ConstraintFactory(long hcam, ParameterName paramId,
            ConstraintType constraintType, SynchronizingDispatcher threadDispatcher)
        {
            this.hcam = hcam;
            this.paramId = paramId;
            this.constraintType = constraintType;
            this.threadDispatcher = threadDispatcher;

            this.SetBuilder(constraintType);
        }

        /// <summary>
        /// Runs once, from the constructor. For example, ConstraintType.Range creates only
        /// rangeConstraintBuilder and leaves the ROI, collection, pulse and modulation builders
        /// null, while an unlisted type leaves all five null.
        /// </summary>
        private void SetBuilder(ConstraintType constraintType)
        {
            ConstraintType c = constraintType;
            switch (c)
            {
                case ConstraintType.RegionOfInterest:
                    this.roiConstraintBuilder = new RegionOfInterestConstraintBuilder(hcam, paramId);
                    break;
                case ConstraintType.Range:
                    this.rangeConstraintBuilder = new RangeConstraintBuilder<T>(hcam, paramId);
                    break;
                case ConstraintType.Collector:
                    this.collectionConstraintBuilder = new CollectionConstraintBuilder<T>(hcam, paramId);
                    break;
                case ConstraintType.Pulse:
                    this.pulseConstraintBuilder = new PulseConstraintBuilder(hcam, paramId);
                    break;
                case ConstraintType.Modulation:
                    this.modulationConstraintBuilder = new ModulationConstraintBuilder(hcam, paramId);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks the builder selected at construction for the constraint in the given category; a
        /// factory built with an unlisted type reaches the default branch and returns null instead
        /// of throwing.
        /// </summary>
        internal Constraint BuildConstraint(ConstraintCategory category)
        {
            switch (this.constraintType)
            {
                case ConstraintType.RegionOfInterest:
                    {
                        return this.roiConstraintBuilder.GetConstraints(category);
                    }
                case ConstraintType.Range:
                    {
                        return this.rangeConstraintBuilder.GetConstraints(category);
                    }
                case ConstraintType.Collector:
                    {
                        return this.collectionConstraintBuilder.GetConstraints(category);
                    }
                case ConstraintType.Pulse:
                    {
                        return this.pulseConstraintBuilder.GetConstraints(category);
                    }
                case ConstraintType.Modulation:
                    {
                        return this.modulationConstraintBuilder.GetConstraints(category);
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Needs a factory constructed with ConstraintType.Pulse; for any other type
        /// pulseConstraintBuilder is null and the call throws NullReferenceException.
        /// </summary>
        internal Constraint BuildConstraint(PulseConstraintStruct constraintStruct)
        {
            return this.pulseConstraintBuilder.GetConstraints(constraintStruct);
        }

        /// <summary>
        /// Same rule as the pulse overload: this is valid only when the type was RegionOfInterest.
        /// </summary>
        internal Constraint BuildConstraint(InteropRegionsOfInterestConstraint constraintStruct)
        {
            return this.roiConstraintBuilder.GetConstraints(constraintStruct);
        }

        /// <summary>
        /// Valid only for a Modulation factory, for the same null-builder reason.
        /// </summary>
        internal Constraint BuildConstraint(ModulationConstraintStruct constraintStruct)
        {
            return this.modulationConstraintBuilder.GetConstraint(constraintStruct);
        }
        /// <summary>
        /// Bind constraint manager to supporting objects.
        /// </summary>
        /// <param name="manager"></param>
        internal void InitializeConstraintManager(PulseConstraintManager manager)
        {
            // Hands the manager to the pulse builder; as with BuildConstraint, this works only
            // when the factory was built for Pulse.
            this.pulseConstraintBuilder.InitializeConstraintManager(manager);
        }


        ///<summary>
        /// Bind constraint manager to supporting objects.
        /// </summary>
        /// <param name="manager"></param>
        internal void InitializeConstraintManager(RegionsOfInterestConstraintManager manager)
        {
            this.roiConstraintBuilder.InitializeConstraintManager(manager);
        }

        /// <summary>
        ///     Bind constraint manager to supporting objects.
        /// </summary>
        /// <param name="manager"></param>
        internal void InitializeConstraintManager(RangeConstraintManager<T> manager)
        {
            // Each overload targets one builder, so the manager's type must match the
            // ConstraintType passed to the constructor; for example, a RangeConstraintManager<T>
            // needs ConstraintType.Range.
            this.rangeConstraintBuilder.InitializeConstraintManager(manager);
        }

        ///<summary>
        /// Bind constraint manager to supporting objects.
        /// </summary>
        /// <param name="manager"></param>
        internal void InitializeConstraintManager(CollectionConstraintManager<T> manager)
        {
            this.collectionConstraintBuilder.InitializeConstraintManager(manager);
        }

        ///<summary>
        /// Bind constraint manager to supporting objects.
        /// </summary>
        /// <param name="manager"></param>
        internal void InitializeConstraintManager(ModulationConstraintManager manager)
        {
            this.modulationConstraintBuilder.InitializeConstraintManager(manager);
        }

        /// <summary>
        /// Always throws: every error code, whatever its name, becomes an IOException whose message
        /// is the context string followed by "Error" and the code name.
        /// </summary>
        internal void handleError(string errStr, PicamError retCode)
        {
            string s = string.Format("{0} Error {1}", errStr, retCode.ToString());

            System.IO.IOException ie = new System.IO.IOException(s);
            throw ie;
        }
    }
}
