/*
 * Describes camera features by their SDK name and capability flags, with typed subclasses for
 * float, integer, boolean and enumerated features that read and write values through the AndorSDK
 * calls for a given camera handle. Every getter returns null when the feature is unavailable or
 * unreadable or the SDK call fails. Every setter returns false when the feature is unavailable or
 * not writable, and otherwise returns the outcome of the SDK call.
 */
using System;

namespace DetectorAndorCMOS
{
    [Serializable]
    public class Feature
    {
        /// <summary>
        /// The SDK feature name passed to every call; the flags start false except IsWritable, so
        /// nothing can be read until IsAvailable and IsReadable are set.
        /// </summary>
        public string Name = null;
        public bool IsAvailable = false;
        public bool IsReadable = false;
        public bool IsWritable = true;
    }

    [Serializable]
    public class FeatureFloat : Feature
    {
        /// <summary>
        /// Limits, step and default are stored as data only; SetValue does not check a value
        /// against them.
        /// </summary>
        public double Minimum = 0;
        public double Maximum = 0;
        public double Increment = 1e-6;
        public double Default = 0;

        public unsafe double? GetValue(int handle)
        {
            if (!IsAvailable || !IsReadable)
                return null;

            double value;
            // The SDK writes the result into the local through its address, which is why the
            // method is unsafe.
            int error = AndorSDK.AT_GetFloat(handle, this.Name, &value);
            if (error != AndorSDK.AT_SUCCESS)
                return null;

            return (double)value;
        }

        public bool SetValue(int handle, double value)
        {
            if (!IsAvailable || !IsWritable)
                return false;

            int error = AndorSDK.AT_SetFloat(handle, this.Name, value);

            return error == AndorSDK.AT_SUCCESS;
        }
    }

    [Serializable]
    public class FeatureInt : Feature
    {
        public int Minimum = 0;
        public int Maximum = 0;
        public int Increment = 1;
        public int Default = 0;

        public int? GetValue(int handle)
        {
            if (!IsAvailable || !IsReadable)
                return null;
            int? value = AndorSDK.GetInt(handle, this.Name);
            if (!value.HasValue)
                return null;

            return (int)value;
        }

        public bool SetValue(int handle, int value)
        {
            if (!IsAvailable || !IsWritable)
                return false;

            return AndorSDK.AT_SetInt(handle, this.Name, value) == AndorSDK.AT_SUCCESS;
        }
    }

    [Serializable]
    public class FeatureBool : Feature
    {
        public bool? GetValue(int handle)
        {
            if (!IsAvailable || !IsReadable)
                return null;
            bool? value = AndorSDK.GetBool(handle, this.Name);
            if (!value.HasValue)
                return null;

            return (bool)value;
        }

        public bool SetValue(int handle, bool value)
        {
            if (!IsAvailable || !IsWritable)
                return false;

            return AndorSDK.SetBool(handle, this.Name, value);
        }
    }


    [Serializable]
    public class FeatureEnumerated : Feature
    {
        /// <summary>
        /// GetIndex and SetIndex exchange an integer index or a string with the SDK rather than one
        /// of these objects.
        /// </summary>
        public EnumerationObject[] Enumerations = null;
        public int Default = 0;

        public int? GetIndex(int handle)
        {
            if (!IsAvailable || !IsReadable)
                return null;
            int? value = AndorSDK.GetEnumerated(handle, this.Name);
            if (!value.HasValue)
                return null;

            return (int)value;
        }

        public bool SetIndex(int handle, int value)
        {
            if (!IsAvailable || !IsWritable)
                return false;

            return AndorSDK.AT_SetEnumerated(handle, this.Name, value) == AndorSDK.AT_SUCCESS;
        }

        /// <summary>
        /// Selects the choice by its string name instead of by index.
        /// </summary>
        public bool SetIndex(int handle, string value)
        {
            if (!IsAvailable || !IsWritable)
                return false;

            return AndorSDK.AT_SetEnumeratedString(handle, this.Name, value) == AndorSDK.AT_SUCCESS;
        }
    }
}
