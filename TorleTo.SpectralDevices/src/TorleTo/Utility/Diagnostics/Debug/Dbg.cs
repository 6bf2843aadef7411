/*
 * A static class of tracing entry points; the private helpers return an empty string or false, and
 * the public methods have empty bodies.
 */
namespace TorleTo.Utility.Diagnostics.Debug
{
    using System.Diagnostics;

    internal static class Dbg
    {
        /// <summary>
        /// The static constructor is empty, so first use runs no setup.
        /// </summary>
        static Dbg()
        {
        }

        private static string GetListenerName()
        {
            return string.Empty;
        }

        private static bool FindListener()
        {
            return false;
        }

        [Conditional("DEBUG")]
        private static void SetupLogFileAndListener()
        {
        }

        private static string GenerateFileName()
        {
            return string.Empty;
        }

        private static string GetCallerInfo()
        {
            return string.Empty;
        }

        /// <summary>
        /// Marked Conditional("DEBUG"), so calls to this and the other marked methods, arguments
        /// included, are left out wherever the caller is built without DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public static void WriteLine(string message, TraceLevel traceLevel)
        {
        }

        [Conditional("DEBUG")]
        public static void ThrowError(string message)
        {
        }

        [Conditional("DEBUG")]
        public static void Error(string message)
        {
        }

        [Conditional("DEBUG")]
        public static void Warning(string message)
        {
        }

        [Conditional("DEBUG")]
        public static void Info(string message)
        {
        }

        [Conditional("DEBUG")]
        public static void Verbose(string message)
        {
        }
    }

}
