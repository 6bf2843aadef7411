/*
 * Exception type that carries a numeric error code. Constructors without a code use 0x00160000;
 * coded constructors get their message text from the SYSALIO SDK through ErrorCodeToText.
 */
using System;
using System.Text;

using sysalio.sdk;

namespace etc
{
    public class xcite_Exception : Exception
    {
        /// <summary>
        /// Public and writable; each constructor sets it.
        /// </summary>
        public uint error_Code = 0;

        public xcite_Exception()
             : base()
        {
            error_Code = 0x00160000u;
        }

        public xcite_Exception(string message)
            : base("etc.XCiteException: " + message)
        {
            error_Code = 0x00160000u;
        }

        /// <summary>
        /// Stores err_code as given, while the text lookup ORs in 0x00160000; for 0xA0163013 both
        /// are the same because those bits are already set.
        /// </summary>
        public xcite_Exception(uint err_code)
            : base("etc.XCiteException: " + ErrorCodeToText(err_code))
        {
            error_Code = err_code;
        }

        public xcite_Exception(string message, Exception inner)
            : base("etc.XCiteException: " + message, inner)
        {
            error_Code = 0x00160000u;
        }

        /// <summary>
        /// ORs 0x00160000 into both the stored code and the text lookup; 0xA0570001 is unchanged
        /// because 0x57 already contains 0x16.
        /// </summary>
        public xcite_Exception(string message, uint err_code)
            : base("etc.XCiteException: " + message + " " + ErrorCodeToText(err_code | 0x00160000u))
        {
            error_Code = err_code | 0x00160000u;
        }

        /// <summary>
        /// Asks the SYSALIO SDK for the text of a code, forcing the 0x00160000 bits; the 210-byte
        /// buffer is read as ASCII and trailing NULs are trimmed.
        /// </summary>
        static string ErrorCodeToText(uint err_code)
        {
            byte[] data = new byte[210];

            // The (Array) cast lets the byte buffer be passed as sbyte[] without copying it.
            SYSALIO_SDK.SYSALIO_GetErrorTextSDK(err_code | 0x00160000u, (sbyte[])(Array)data, (uint)data.Length);

            string ret_str = System.Text.Encoding.ASCII.GetString(data);

            return ret_str.Trim('\0');
        }



    }
}
