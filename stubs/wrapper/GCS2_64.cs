// Stand-in for the PI GCS2 controller library wrapper (wrapper.GCS2_64): no controller is attached, so connects return -1 and every command fails (returns 0) with a "not connected" error.
using System.Text;

namespace wrapper
{
    public static class GCS2_64
    {
        /// <summary>Error code that GetError reports: no controller is connected.</summary>
        public const int NotConnected = -1;

        /// <summary>Writes the matching USB controllers, one a line: none; returns their number.</summary>
        public static int EnumerateUSB(StringBuilder buffer, int bufferSize, string filter)
        {
            buffer.Clear();
            return 0;
        }

        public static int ConnectUSB(string description) { return -1; }

        public static int TryConnectRS232(int port, int baudRate) { return -1; }

        /// <summary>isConnecting 0: no connection attempt is running.</summary>
        public static int IsConnecting(int threadId, ref int isConnecting)
        {
            isConnecting = 0;
            return 0;
        }

        public static int GetControllerID(int threadId) { return -1; }

        public static void CloseConnection(int id) { }

        public static int GetError(int id) { return NotConnected; }

        public static int TranslateError(int errorCode, StringBuilder buffer, int bufferSize)
        {
            buffer.Clear();
            buffer.Append(errorCode == NotConnected ? "No controller connected" : "Error " + errorCode);
            return 1;
        }

        public static int qIDN(int id, StringBuilder buffer, int bufferSize) { return 0; }

        public static int qSSN(int id, StringBuilder buffer, int bufferSize) { return 0; }

        public static int qSAI(int id, StringBuilder axes, int bufferSize) { return 0; }

        public static int SVO(int id, string axes, int[] values) { return 0; }

        public static int qRON(int id, string axes, int[] values) { return 0; }

        public static int ATZ(int id, string axes, double[] lowValues, int[] useDefault) { return 0; }

        public static int FRF(int id, string axes) { return 0; }

        public static int HLT(int id, string axes) { return 0; }

        public static int MOV(int id, string axes, double[] values) { return 0; }

        public static int qPOS(int id, string axes, double[] values) { return 0; }

        public static int VEL(int id, string axes, double[] values) { return 0; }

        public static int qVEL(int id, string axes, double[] values) { return 0; }

        public static int IsMoving(int id, string axes, int[] values) { return 0; }

        public static int JON(int id, int[] joystickIds, int[] values, int count) { return 0; }

        public static int qJON(int id, int[] joystickIds, int[] values, int count) { return 0; }
    }
}
