using System;
using System.Collections.ObjectModel;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Validation;

namespace TorleTo.SensingDevices
{
  /// <summary>
  /// 
  /// <para>Determines the parameters for ROI for a specific device and provides a mechanism to check if an ROI selection is valid.</para>
  /// </summary>
      public class RegionsOfInterestConstraint : Constraint<RegionOfInterestCollection>
    {
        #region Fields 
      /// <summary>
      /// Serial is the x axis and parallel is the y axis, as the validator mapping in init shows.
      /// </summary>
      private RangeConstraint<int> serialOffsetConstraint;
      private RangeConstraint<int> serialLengthConstraint;
      private Collection<int> collectionSerialBinningLimits = new Collection<int>();
      private ReadOnlyCollection<int> readOnlyCollectionSerialBinningLimits;
      private RangeConstraint<int> parallelOffsetConstraint;
      private RangeConstraint<int> parallelLengthConstraint;
      private Collection<int> collectionParallelBinningLimits = new Collection<int>();
      private ReadOnlyCollection<int> readOnlyCollectionParallelBinningLimits;

      private bool     emptySet;
      private int      maxCount;
      private RegionsOfInterestConstraintRules rules;
      private RegionsOfInterestValidator validator;
      private ParameterName parameterId;
      private Int64    cameraHandle;
        #endregion Fields 

        #region Constructors (1) 
      internal RegionsOfInterestConstraint(Int64 cameraHandle, ParameterName parameterId, RegionsOfInterestConstraintStruct constraintStruct)
            : base(constraintStruct)
      {
          this.cameraHandle = cameraHandle;
          this.parameterId = parameterId;
        // The read-only wrappers must exist before init runs, because the validator keeps these
        // views, and the views pick up the limits that SetCollection adds later.
        readOnlyCollectionSerialBinningLimits = new ReadOnlyCollection<int>(collectionSerialBinningLimits);
        readOnlyCollectionParallelBinningLimits = new ReadOnlyCollection<int>(collectionParallelBinningLimits);
        init(constraintStruct);
      }
        #endregion Constructors 

        #region Methods 

      /// <summary>
      /// Set collection data
      /// </summary>
      /// <param name="collection"></param>
      /// <param name="array"></param>
      /// <param name="count"></param>
      private void SetCollection(ref Collection<int> collection, int[] array, int count)
      {
        // Clears first so the collection holds only the device's limits, which keeps the read-only
        // views pointing at the same instance.
        collection.Clear();
        // Copies only the first count items, so the array may be longer than count but must not be
        // shorter.
        for (int nIndex = 0; nIndex < count; nIndex++)
            collection.Add(array[nIndex]);
      }

      /// <summary>
      /// Maps each device rule flag on its own because the two enums do not share bit values; flags
      /// that are not listed here are dropped.
      /// </summary>
      private static RegionsOfInterestValidationRules ConvertRules(RegionsOfInterestConstraintRules rules)
      {
          RegionsOfInterestValidationRules newRules = RegionsOfInterestValidationRules.None;
          if ((rules & RegionsOfInterestConstraintRules.XBinningAlignment) != 0)
              newRules |= RegionsOfInterestValidationRules.XBinningAlignment;
          if ((rules & RegionsOfInterestConstraintRules.YBinningAlignment) != 0)
              newRules |= RegionsOfInterestValidationRules.YBinningAlignment;
          if ((rules & RegionsOfInterestConstraintRules.HorizontalSymmetry) != 0)
              newRules |= RegionsOfInterestValidationRules.HorizontalSymmetry;
          if ((rules & RegionsOfInterestConstraintRules.VerticalSymmetry) != 0)
              newRules |= RegionsOfInterestValidationRules.VerticalSymmetry;
          // SymmetryBoundsBinning maps to SymmetryBounds.
          if ((rules & RegionsOfInterestConstraintRules.SymmetryBoundsBinning) != 0)
              newRules |= RegionsOfInterestValidationRules.SymmetryBoundsBinning;
          return newRules;
      }

      private void init(RegionsOfInterestConstraintStruct constraintStruct)
      {
        #region COLLECTION_DATA
        SetCollection(ref collectionParallelBinningLimits, constraintStruct.parallelBinningLimitsArray, constraintStruct.parallelBinningLimitsCount);
        SetCollection(ref collectionSerialBinningLimits, constraintStruct.serialBinningLimitsArray, constraintStruct.serialBinningLimitsCount);
        #endregion COLLECTION_DATA


        #region SCALER_DATA
        serialOffsetConstraint    = new RangeConstraint<int>(constraintStruct.serialOffsetConstraint);
        serialLengthConstraint    = new RangeConstraint<int>(constraintStruct.serialLengthConstraint);
        parallelOffsetConstraint  = new RangeConstraint<int>(constraintStruct.parallelOffsetConstraint);
        parallelLengthConstraint  = new RangeConstraint<int>(constraintStruct.parallelLengthConstraint);
        emptySet                  = Convert.ToBoolean(constraintStruct.emptySet);
        maxCount                  = constraintStruct.maxroiCount;
        rules                     = (RegionsOfInterestConstraintRules)constraintStruct.rules;

        // The validator is built once from the device limits; later changes to these range
        // constraints do not reach it.
        validator = new RegionsOfInterestValidator
        {
            MinimumX = serialOffsetConstraint.MinimumValue,
            MaximumX = serialOffsetConstraint.MaximumValue,
            IncrementX = serialOffsetConstraint.Increment,
            MinimumWidth = serialLengthConstraint.MinimumValue,
            MaximumWidth = serialLengthConstraint.MaximumValue,
            IncrementWidth = serialLengthConstraint.Increment,
            XBinningLimits = readOnlyCollectionSerialBinningLimits,
            MinimumY = parallelOffsetConstraint.MinimumValue,
            MaximumY = parallelOffsetConstraint.MaximumValue,
            IncrementY = parallelOffsetConstraint.Increment,
            MinimumHeight = parallelLengthConstraint.MinimumValue,
            MaximumHeight = parallelLengthConstraint.MaximumValue,
            IncrementHeight = parallelLengthConstraint.Increment,
            YBinningLimits = readOnlyCollectionParallelBinningLimits,
            MaximumRegionsCount = maxCount,
            Rules = ConvertRules(rules)
        };

        #endregion SCALER_DATA
      }

        #endregion Methods 

        #region Properties 
      /// <summary>
      /// Gets whether or not the constraint is empty.
      /// <para>If the value returned is true then no post setup ROI are valid</para>
      /// </summary>
      public bool IsEmptySet
      {
          // True means no ROI set can be valid after setup.
          get { return emptySet; }
      }
      /// <summary>
      /// Gets the maximum number of post setup ROIs.
      /// </summary>
      public int MaximumRegionsOfInterestCount
      {
          get { return maxCount; }
      }
      /// <summary>
      /// Gets the ROI rules supported by the detector.
      /// <para>See RegionsOfInterest Rules.</para>
      /// </summary>
      public RegionsOfInterestConstraintRules ConstraintRules
      {
          get { return rules; }
      }

      /// <summary>
      /// Gets the offset constraint of the x-dimension of the ROI.
      /// </summary>
      public RangeConstraint<int> XConstraint
      {
          get { return serialOffsetConstraint; }
      }
      /// <summary>
      /// Gets the width constraint of the x-dimension of the ROI.
      /// </summary>
      public RangeConstraint<int> WidthConstraint
      {
          get { return serialLengthConstraint; }
      }
      /// <summary>
      /// Gets the binning constraint of the x-dimension of the ROI.
      /// </summary>
      public ReadOnlyCollection<int> XBinningLimits
      {
          get { return readOnlyCollectionSerialBinningLimits; }
      }
      /// <summary>
      /// Gets the offset constraint of the y-dimension of the ROI.
      /// </summary>
      public RangeConstraint<int> YConstraint
      {
          get { return parallelOffsetConstraint; }
      }
      /// <summary>
      /// Gets the height constraint of the y-dimension of the ROI.
      /// </summary>
      public RangeConstraint<int> HeightConstraint
      {
          get { return parallelLengthConstraint; }
      }
      /// <summary>
      /// Gets the binning constraint of the y-dimension of the ROI.
      /// </summary>
      public ReadOnlyCollection<int> YBinningLimits
      {
          get { return readOnlyCollectionParallelBinningLimits; }
      }
        #endregion Properties 

      protected override bool DoIsValid(RegionOfInterestCollection value)
      {
          RegionsOfInterestValidationFailure result = validator.Validate(value);
          // The validator returns null when the set passes, and a result object describing the
          // failure otherwise.
          return result == null;
      }
      /// <summary>
      /// These overloads always return false; an ROI constraint does not check single scalar
      /// values.
      /// </summary>
      internal bool IsValid(int value) { return false; }
      internal bool IsValid(double value) { return false; }
    }
}
