// Stand-in for the Linkam controller comms library (LinkamCommsDll): no controller is attached, so OpenComms never connects.
using System;

namespace LinkamCommsDll
{
    // Imported with 'using static'; no member of it is called.
    public static class Commands { }

    public class Comms
    {
        /// <summary>
        /// Opens (open = true) or closes the link on the given port; 1 means success. No controller
        /// answers, so this returns 0.
        /// </summary>
        public uint OpenComms(bool open, uint commType, uint port)
        {
            return 0;
        }

        public string GetControllerName() { throw NotConnected(); }

        public string GetControllerSerial() { throw NotConnected(); }

        public float GetValue(int index) { throw NotConnected(); }

        public float GetMinValue(int index) { throw NotConnected(); }

        public float GetMaxValue(int index) { throw NotConnected(); }

        public ulong GetStatus() { throw NotConnected(); }

        public bool SetValue(int index, float value) { return false; }

        public bool SetLnpMode(bool auto) { return false; }

        public bool SetLnpSpeed(uint speed) { return false; }

        public bool StartHeating(bool start) { return false; }

        private static Exception NotConnected()
        {
            return new InvalidOperationException("No Linkam controller connected.");
        }
    }
}
