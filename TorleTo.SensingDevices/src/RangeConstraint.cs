using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Utilities;

namespace TorleTo.SensingDevices
{
  /// <summary>
  /// 
  /// <para>Determines the acceptable range of values for a specified parameter on a specific device, and provides a mechanism to check if a value selection is valid.</para>
  /// </summary>
  /// <typeparam name="T">Setting type</typeparam>
      public class RangeConstraint<T> : Constraint<T>
    {
        #region Fields (7) 
        /// <summary>
        /// The flag is stored as an int; 1 means empty.
        /// </summary>
        private      int emptySet;
        private      T increment;
        private      T maximum;
        private      T minimum;
        private readonly ReadOnlyCollection<T> excludedValues;
        private readonly ReadOnlyCollection<T> outlyingValues;
        private readonly double tolerance_;
        #endregion Fields 

        #region Constructors (1) 
        /// <summary>
        /// The tolerance is used only for double comparisons; with the default, values within 1e-06
        /// of a step still count.
        /// </summary>
        internal RangeConstraint(RangeConstraintStruct constrainStruct, double tolerance=1e-06)
            : base(constrainStruct)
        {
            tolerance_ = tolerance;

            emptySet = constrainStruct.emptySet;
            excludedValues = SetCollection(constrainStruct.excludedValues, constrainStruct.excludedValueCount);
            outlyingValues = SetCollection(constrainStruct.outlyingValues, constrainStruct.outlyingValueCount);
            // When the set is empty, minimum, maximum and increment keep their default values.
            if (emptySet == 1)
                return;
            // increment is still default(T) here, so the type test works on the boxed default. A
            // nullable or reference T matches no branch and the bounds stay unset.
            if (increment is double)
            {
                increment = (T)(object)constrainStruct.increment;
                maximum = (T)(object)constrainStruct.maximum;
                minimum = (T)(object)constrainStruct.minimum;
            }
            else if (increment is int)
            {
              // Convert.ToInt32 rounds the native doubles to the nearest integer, with halves
              // going to even; for example 2.5 becomes 2.
              increment = (T)(object)Convert.ToInt32(constrainStruct.increment);
              maximum = (T)(object)Convert.ToInt32(constrainStruct.maximum);
              minimum = (T)(object)Convert.ToInt32(constrainStruct.minimum);
            }
            else if (increment is Int64)
            {
                increment = (T)(object)Convert.ToInt64(constrainStruct.increment);
                maximum = (T)(object)Convert.ToInt64(constrainStruct.maximum);
                minimum = (T)(object)Convert.ToInt64(constrainStruct.minimum);
            }
            else if (increment is Boolean)
            {
                increment = (T)(object)Convert.ToBoolean(constrainStruct.increment);
                maximum = (T)(object)Convert.ToBoolean(constrainStruct.maximum);
                minimum = (T)(object)Convert.ToBoolean(constrainStruct.minimum);
            }
        }

        #endregion Constructors 

        #region Methods (3) 

        // Private Methods (2) 
        private T converter(object obj)
        {
            // Type dispatch again uses the increment field, so it follows T rather than the actual
            // value.
            if (increment is double)
                return (T)obj;

            if (increment is int)
                return (T)(object)Convert.ToInt32(obj);

            if (increment is long)
                return (T)(object)Convert.ToInt64(obj);

            if (increment is bool)
                return (T)(object)Convert.ToBoolean(obj);

            if (increment is string)
                return (T)(object)Convert.ToString(obj);
            return (T)obj;
        }


        private ReadOnlyCollection<T> SetCollection(double[] inputValues, int length)
        {

            // A zero or negative count gives an empty list, so inputValues may be null in that
            // case.
            if (length <= 0)
            {
                IList<T> tempList = new List<T>();
                return new ReadOnlyCollection<T>(tempList);
            }


            // Converts the whole array and ignores length when it is positive, so the array must
            // hold exactly length values.
            IList<T> collection = new List<T>(inputValues.GetLength(0));
            foreach (var d in inputValues)
            {
                collection.Add(converter(d));
            }

            return new ReadOnlyCollection<T>(collection);
        }
        #endregion Methods 

      #region Properties 

      /// <summary>
      /// Gets the minimum value of a defined range.
      /// </summary>
      public T MinimumValue
      {
          get { return minimum; }
      }
      /// <summary>
      /// Gets the maximum value of a defined range.
      /// </summary>
      public T MaximumValue
      {
          get { return maximum; }
      }
      /// <summary>
      /// Gets the increment of a defined range.
      /// </summary>
      public T Increment
      {
          get { return increment; }
      }
      /// <summary>
      /// Gets whether or not the constraint is empty.
      /// <para>If the value is true, no value selection will be valid.</para>
      /// </summary>
      public bool IsEmptySet
      {
          get { return Convert.ToBoolean(emptySet); }
      }
        /// <summary>
        /// Gets the array of values that are excluded from the range defined by the increment, minimum, and maximum.
        /// </summary>
      public ReadOnlyCollection<T> ExcludedValues
      {
          get { return excludedValues; }
      }

      /// <summary>
      /// Gets the array of values that lie outside the range defined by the increment, minimum, and maximum, but which are valid anyways.
      /// </summary>
      public ReadOnlyCollection<T> OutlyingValues
      {
          get { return outlyingValues; }
      }

      #endregion Properties 

      protected override bool DoIsValid(T value)
      {
          // An empty set rejects every value, including the outlying values.
          if (IsEmptySet)
              return false;
          bool isValueInRange = false;
          // bool has no branch, so a bool range is valid only through the outlying values.
          if (increment.GetType().Equals(typeof(int)))
          {
              isValueInRange = IsInRange((int)(object)value);
          }
          if (increment.GetType().Equals(typeof(long)))
          {
              isValueInRange = IsInRange((long)(object)value);
          }
          if (increment.GetType().Equals(typeof(double)))
          {
              isValueInRange = IsInRange((double)(object)value);
          }
          // Excluded values veto the range, and outlying values are accepted even outside the
          // range.
          return (isValueInRange && !excludedValues.Contains(value)) || outlyingValues.Contains(value);
      }

      internal bool IsInRange(int value)
      {
          int min = (int)(object)minimum;
          int max = (int)(object)maximum;
          int increment_ = (int)(object)increment;
          return Numerics.IsInRange(value, min, max, increment_);
      }
      internal bool IsInRange(long value)
      {
          long min = (long)(object)minimum;
          long max = (long)(object)maximum;
          long increment_ = (long)(object)increment;
          return Numerics.IsInRange(value, min, max, increment_);
      }
      internal bool IsInRange(double value)
      {
          double min = (double)(object)minimum;
          double max = (double)(object)maximum;
          double increment_ = (double)(object)increment;
          // The double check allows for floating-point error when matching the
          // minimum-plus-increment steps.
          return Numerics.IsInRange(value, min, max, increment_, tolerance_);
      }

   }
}
