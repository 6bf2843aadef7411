// Stand-in for the Linkam SDK C# wrapper (LinkamSDK.CSWrapper): no controller is attached, so no connection is made and every message fails.
using System;

namespace LinkamSDK.CSWrapper
{
    public enum Command
    {
        init_with_usbinfo,
        exit,
        errorStatus,
        status,
        ctrl_getname,
        ctrl_getserial,
        meas_val,
        min_val,
        max_val,
        rate,
        go_totemp,
        cmd_set_pumpspeed
    }

    public enum StageValueType
    {
        heater1,
        temp,
        ramprate1,
        cooling_speed
    }

    public struct ConnectionStatusFlags
    {
        public uint connected;
    }

    public struct ConnectionStatus
    {
        public ConnectionStatusFlags flags;
    }

    public struct ControllerStatusFlags
    {
        public uint controllerError;
        public uint heater1RampSetPoint;
        public uint heater1Started;
        public uint lnpCoolingPumpOn;
    }

    public struct ControllerStatus
    {
        public ControllerStatusFlags flags;
    }

    /// <summary>
    /// A message parameter or result; the caller sets the one field that the command reads.
    /// </summary>
    public struct Variant
    {
        public ulong VUInt64;
        public uint VUInt32;
        public float VFloat32;
        public bool VBoolean;
        public IntPtr VPtr;
        public StageValueType VStageValueType;
        public ConnectionStatus VConnectionStatus;
        public ControllerStatus VControllerStatus;
    }

    public struct USBCommsInfo { }

    public struct CommsInfo
    {
        public USBCommsInfo usbInfo;

        public IntPtr GetHandleAsPointer() { return IntPtr.Zero; }
    }

    public struct CommsHandle
    {
        /// <summary>0: no connection was ever made.</summary>
        public ulong GetHandle() { return 0; }

        public IntPtr GetHandleAsPointer() { return IntPtr.Zero; }
    }

    public static class CommsDriver
    {
        public static bool Initialise() { return true; }

        /// <summary>No USB controller is found: info stays empty.</summary>
        public static bool InitialiseUSBCommsInfo(ref CommsInfo info, string serialNumber) { return false; }

        public static void Exit() { }

        /// <summary>
        /// No controller answers: returns false and leaves result unchanged, so a connect reports
        /// not connected.
        /// </summary>
        public static bool ProcessMessage(int command, ulong handle, ref Variant result, Variant param1, Variant param2, Variant param3)
        {
            return false;
        }
    }
}
