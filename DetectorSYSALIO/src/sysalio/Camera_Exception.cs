/*
 * Wraps camera failures in one exception type that prefixes every message with "sysalio.exception:
 * " and carries a numeric code. Constructors given a code ask the SDK for its text, and the others
 * store the flag constant as the code.
 */
using System;
using System.Text;

namespace sysalio
{
    public class Camera_Exception : Exception
    {
        private const uint SdkErrorFlags = 0x00160000;
        private const int ErrorTextSize = 210;

        public uint error_Code = 0;

        public Camera_Exception()
        {
            error_Code = SdkErrorFlags;
        }

        public Camera_Exception(string message) : base("sysalio.exception: " + message)
        {
            error_Code = SdkErrorFlags;
        }

        /// <summary>
        /// Stores the code exactly as passed, even though ErrorCodeToText ORs the flags in before
        /// the text lookup.
        /// </summary>
        public Camera_Exception(UInt32 err_code) : base("sysalio.exception: " + ErrorCodeToText(err_code))
        {
            this.error_Code = err_code;
        }

        public Camera_Exception(string message, Exception inner) : base("sysalio.exception: " + message, inner)
        {
            error_Code = SdkErrorFlags;
        }

        public Camera_Exception(string message, UInt32 err_code) : base("sysalio.exception: " + message + " " + ErrorCodeToText(err_code | SdkErrorFlags))
        {
            this.error_Code = err_code | SdkErrorFlags;
        }

        internal static string ErrorCodeToText(UInt32 err_code)
        {
            byte[] str = new byte[ErrorTextSize];
            // The cast through object lets the byte buffer pass as the sbyte array this SDK call
            // takes; Trim then strips NUL padding from both ends of the decoded text.
            sdk.SYSALIO_SDK.SYSALIO_GetErrorTextSDK(err_code | SdkErrorFlags, (sbyte[])(object)str, (UInt32)str.Length);
            string ret_str = System.Text.Encoding.ASCII.GetString(str);
            return ret_str.Trim('\0');
        }
    }
}
