/*
 * Read-write setting that delegates value access to a strategy object and takes its constraints
 * from a range constraint manager built for the same camera handle and parameter. The new
 * ConstraintManager property hides the base one with the range-typed manager. GetManager returns
 * that manager, so base-class code works with the same instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TorleTo.SupportServices.Threading;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    [SuppressMessage("Microsoft.Design", "CA1063", Justification = "Covered in docu")]
    [SuppressMessage("Microsoft.Design", "CA1032:VariableNamesShouldBeginLowerCase", Justification = "Covered in docu")]
    public class RangeSetting<T> : ReadWriteSetting<T>
    {
        internal RangeSetting(Int64 cameraHwnd, ParameterName parameter, String name, IReadWriteStrategy<T> readWriteObj, SynchronizingDispatcher threadDispatcher)
            : base(cameraHwnd, parameter, name, threadDispatcher)
        {
            this.name = name;
            paramId = parameter;
            ReadWriteObj = readWriteObj;
            // One manager is built per setting, from the same handle, parameter id and dispatcher
            // that the base class receives.
            rangeConstraintMgr = new RangeConstraintManager<T>(cameraHwnd, paramId, threadDispatcher);
        }


        public new RangeConstraintManager<T> ConstraintManager
        {
            get { return (rangeConstraintMgr); }
        }

        protected override ConstraintManager<T> GetManager()
        {
            return ConstraintManager;
        }

        protected override T GetDefaultValue()
        {
            // Default, read, write and can-set checks all pass straight through to the strategy.
            return ReadWriteObj.GetDefaultValue();
        }

        protected override T GetRWTypedValue()
        {
            return ReadWriteObj.GetRWTypedValue();
        }

        protected override void SetRWTypedValue(T value)
        {
            ReadWriteObj.SetRWTypedValue(value);
        }

        protected override bool CanSetRWTypedValue(T value)
        {
            return ReadWriteObj.CanSetRWTypedValue(value);
        }

        private readonly ParameterName paramId;
        private readonly IReadWriteStrategy<T> ReadWriteObj;
        private readonly String name;
        private readonly RangeConstraintManager<T> rangeConstraintMgr;
    }
}
