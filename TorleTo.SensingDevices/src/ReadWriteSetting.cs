/*
 * Exposes one read-write camera parameter, named by a camera handle and a parameter id, as a typed
 * setting. Subclasses supply the constraint manager, the default, the current value, and the check
 * and write for a new value. The public properties and the base-class overrides pass straight
 * through to those abstract hooks. Access and dynamics queries go to the driver through interop
 * objects owned by each instance, and the results land in cached fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TorleTo.SupportServices.Threading;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    [SuppressMessage("Microsoft.Design", "CA1063", Justification = "Covered in docu")]
    [SuppressMessage("Microsoft.Design", "CA1032:VariableNamesShouldBeginLowerCase", Justification = "Covered in docu")]
    public abstract class ReadWriteSetting<T> : Setting<T>
    {
        protected abstract ConstraintManager<T> GetManager();
        protected abstract T GetRWTypedValue();
        protected abstract void SetRWTypedValue(T value);
        protected abstract bool CanSetRWTypedValue(T value);
        protected abstract T GetDefaultValue();

        /// <summary>
        /// The handle and parameter id are copied into private fields because the driver queries in
        /// this class read these fields.
        /// </summary>
        internal ReadWriteSetting(Int64 _hcam, ParameterName _paramId, String _name, SynchronizingDispatcher threadDispatcher)
            : base(_hcam, _paramId, _name, threadDispatcher)
        {
            cameraHandle = _hcam;
            paramId = _paramId;
        }

        public ConstraintManager<T> ConstraintManager
        {
            get { return GetManager(); }
        }

        protected override ConstraintManager<T> GetConstraintManager()
        {
            return ConstraintManager;
        }

        public T DefaultValue
        {
            get { return GetDefaultValue(); }
        }

        /// <summary>
        /// Reads and writes both go to the subclass every time, so the property itself holds no
        /// value.
        /// </summary>
        public T Value
        {
            get { return GetRWTypedValue(); }
            set { SetRWTypedValue(value); }
        }

        /// <summary>
        /// Asks the subclass whether it would accept the value, without writing it.
        /// </summary>
        public bool CanSetValue(T value)
        {
            return CanSetRWTypedValue(value);
        }

        [SuppressMessage("Microsoft.Design", "CA1045", Justification = "Microsoft API SPEC default rule does not apply ")]
        [SuppressMessage("Microsoft.Maintainability", "CA1507:UseNamesOfPrecedingParametersOnDelegates", Justification = "Microsoft API spec default does not apply.")]
        protected override T GetTypedValue()
        {
            return (Value);
        }

        /// <summary>
        /// Real model and device handles ask the driver whether the value can change during
        /// acquisition. Any other handle type always reports true.
        /// </summary>
        public bool CanSetValueOnline
        {
            get
            {
                HandleType hType;
                // The handle type decides whether the driver is asked at all.
                interopCamera_.GetHandleType(cameraHandle, out hType);
                if ((hType == HandleType.CameraModel) || (hType == HandleType.CameraDevice))
                {
                    int online;
                    InteropCamSetting.CanSetParameterOnline(cameraHandle, paramId, out online);
                    // Any nonzero answer from the driver counts as settable during acquisition.
                    return (0 != online);
                }
                return true;
            }
        }

        /// <summary>
        /// The driver writes into the cached field, which is returned even if the call fails.
        /// </summary>
        protected override ValueAccess GetAccess()
        {
            InteropCamSetting.GetParameterValueAccess(cameraHandle, paramId, ref access);
            return (ValueAccess)access;
        }

        protected override SettingDynamics GetSettingDynamics()
        {
            // As in GetAccess, the driver fills the cached mask field, which is then cast to the
            // public dynamics enum.
            InteropCamSetting.GetSettingDynamicsMask(cameraHandle, paramId, ref dynamicsMask);
            return (SettingDynamics)dynamicsMask;
        }

        private readonly InteropCamera interopCamera_ = new InteropCamera();
        private readonly InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();

        private TorleTo.Interop.PI.ValueAccess access;
        private DynamicsMask dynamicsMask;
        private Int64 cameraHandle;
        private ParameterName paramId;
    }
}
