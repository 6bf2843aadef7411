/*
 * Registers and removes a managed callback with ARC_Instrument_x64.dll for plug-and-play
 * notifications, returning the native int status unchanged from both static methods.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc
{
    /// <summary>
    /// Plug-and-Play notification subscription for the ARC_Instrument SDK.
    /// </summary>
    public sealed class PnPNotification
    {
        /// <summary>
        /// The callback delegate type for plug-and-Play device connection notifications.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RegisterForPnPEvents(IntPtr msg);

        /// <summary>
        /// The imports use StdCall, but cbf is typed Delegate, so any delegate is accepted; one of
        /// type RegisterForPnPEvents is called back as Cdecl per its attribute, and its msg pointer
        /// is not read here.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_SubscribeForPnPNotification", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        [return:MarshalAs(UnmanagedType.I4)]
        private static extern int ARC_SubscribeForPnPNotification([MarshalAs(UnmanagedType.FunctionPtr)]Delegate cbf);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_UnSubscribeForPnPNotification", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        [return:MarshalAs(UnmanagedType.I4)]
        private static extern int ARC_UnSubscribeForPnPNotification([MarshalAs(UnmanagedType.FunctionPtr)]Delegate cbf);

        /// <summary>
        /// The function pointer given to native code stays valid only while cbf is reachable, so
        /// the caller must keep a reference until UnSubscribe and pass that same instance there.
        /// </summary>
        public static int Subscribe([MarshalAs(UnmanagedType.FunctionPtr)]Delegate cbf)
        {
            return ARC_SubscribeForPnPNotification(cbf);
        }

        public static int UnSubscribe([MarshalAs(UnmanagedType.FunctionPtr)]Delegate cbf)
        {
            return ARC_UnSubscribeForPnPNotification(cbf);
        }

    }
}
