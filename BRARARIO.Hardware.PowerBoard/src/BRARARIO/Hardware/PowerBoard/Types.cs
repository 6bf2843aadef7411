/*
 * Declares the message delegate, the enums and the boolean state structs shared by the power board
 * code. Each enum member has an explicit number. The on/off order differs between enums:
 * eLaserState, eMirrorState and eShutterState give On or Open the value 0, while eOutputState
 * gives Off the value 0. The structs in the nested Classes namespace hold only public bool fields.
 */
namespace BRARARIO.Hardware.PowerBoard
{
    public delegate void MessageEventHandler(MessageEventArgs e);

    public enum eDeviceTypes
    {
        None = 0,
        PowerBoard = 1,
        MotorControl = 2,
        MirrorControl = 3,
        LaserSafety = 4,
        ShutterControl = 5,
        OutputControl = 6,
    }

    public enum eInterlockState
    {
        Enabled = 0,
        Disabled = 1,
    }

    public enum eLaser
    {
        TTL1 = 0,
        TTL2 = 1,
        TTL3 = 2,
        Laser1 = 3,
        Laser2 = 4,
        Laser3 = 5,
        Laser4 = 6

    }

    public enum eLaserState
    {
        On = 0,
        Off = 1,
        None = 2,
        Interlocked = 3,
    }

    /// <summary>
    /// Shutter.Lock and Unlock return NotImplemented when the lock feature is missing. They also
    /// return it when a call throws or when the reply holds neither "ok" nor "failed".
    /// </summary>
    public enum eLockResult
    {
        OK = 0,
        Failed = 1,
        NotImplemented = 2
    }

    public enum eMirrorState
    {
        Open = 0,
        Close = 1,
        None = 2
    }

    public enum eOutputState
    {
        Off = 0,
        On = 1,
        None = 2
    }

    public enum eOutputType
    {
        None = 0,
        Laser = 1,
        CalibLamp1 = 2,
        CalibLamp2 = 3,
        CalibLamp3 = 4,
        CalibLamp4 = 5,
        Switch1 = 6,
        Switch2 = 7,
        Switch3 = 8,
        Switch4 = 9,
    }

    /// <summary>
    /// Shutter.GetPosition returns None whenever the position cannot be read.
    /// </summary>
    public enum eShutterState
    {
        Open = 0,
        Close = 1,
        None = 2
    }

    namespace Classes
    {
        public struct LaserSafetyInputs
        {
            public bool Input1;
            public bool Input2;
            public bool Input3;
            public bool Input4;
            public bool Interlock;
        }

        public struct LaserSafetyState
        {
            public bool SafetyCircuit;
            public bool OpenShutter;
            public bool ShutterIsOpen;
            public bool InterlockSwitch;

            public bool InterlockBySoftware;
        }

        public struct MotorState
        {
            public bool IsHomed;
            public bool IsHoming;
            public bool IsMoving;
        }

        /// <summary>
        /// GetMotorTypeByString in MotorParams produces only the values 0 to 8. The members above 8
        /// have no string mapping there.
        /// </summary>
        public enum MotorType
        {
            Disabled = 0,
            Rotarystage = 1,
            Linearstage = 2,
            Polarizer = 3,
            ND_Filterwheel = 4,
            ND_Linear1 = 5,
            ND_Linear2 = 6,
            AlignX = 7,
            AlignY = 8,
            LinearStageImage1 = 9,
            LinearStageImage2 = 10,
            AASFilter = 11,
            GratingTurret = 12,
            Move3to1Turret = 13,
            FilterWheel_ND_StepModeSensor = 14,

        }
    }
}
