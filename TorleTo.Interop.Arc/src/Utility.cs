using System.Runtime.InteropServices;
using global::System.Text;

namespace TorleTo.Interop.Arc
{
    /// <summary>
    /// Stateless wrapper for library-wide calls that take no instrument handle.
    /// </summary>
    public sealed class Utility
    {
        /// <summary>
        /// The three version numbers are separate four-byte integers; they hold meaningful values
        /// only when the returned bool is true.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Ver([Out] [MarshalAs(UnmanagedType.I4)] out int Major, [Out] [MarshalAs(UnmanagedType.I4)] out int Minor, [Out] [MarshalAs(UnmanagedType.I4)] out int Build);
        /// <summary>
        /// The native function returns nothing and writes ANSI text into the caller's buffer, up to
        /// the size passed in the last argument.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CharSet = CharSet.Ansi)]
        private static extern void ARC_Error_To_English([In] [MarshalAs(UnmanagedType.I4)] int Error_Code, [Out] [MarshalAs(UnmanagedType.LPStr)] StringBuilder sbError_Str, [In] [MarshalAs(UnmanagedType.I4)] int Error_Str_sz);

        /// <summary>
        /// Gets the ARC Instrument DLL versions.
        /// </summary>
        /// <param name="major">Major version</param>
        /// <param name="minor">Minor version</param>
        /// <param name="build">Build version</param>
        /// <returns>True for success, false for failure</returns>
        public bool Version(out int major, out int minor, out int build)
        {
            return ARC_Ver(out major, out minor, out build);
        }

        /// <summary>
        /// Gets the English error message for a particular error code.
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="errorDescription">Error description</param>
        /// <returns>True for success, false for failure</returns>
        public bool ErrorToEnglish(int errorCode, StringBuilder errorDescription)
        {
            // A null builder returns false without calling the native library, because there is no
            // buffer to pass.
            if (errorDescription != null)
            {
                // Capacity, not Length, is passed as the buffer size. Length may be zero while
                // Capacity says how much text the buffer can hold. The builder's capacity must be
                // set before the call, or long messages are cut to fit.
                ARC_Error_To_English(errorCode, errorDescription, errorDescription.Capacity);
                // The native call returns void, so true only means the call was made, not that the
                // code was recognised.
                return true;
            }
            
            return false;
        }
        
    }
}
