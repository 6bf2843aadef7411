/*
 * Debug logging entry points whose bodies are all empty; public methods carry
 * Conditional("DEBUG"), so builds without that symbol remove their calls, and DEBUG builds make
 * the calls but produce nothing.
 */
namespace TorleTo.Utility.Diagnostics.Debug
{
    using System.Diagnostics;

    /// <summary>
    /// Debug diagnostics helpers; the members perform no work in this assembly.
    /// </summary>
    internal static class Dbg
    {
        static Dbg()
        {
        }

        private static string GetListenerName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns false unconditionally, so any caller checking for a listener always sees none.
        /// </summary>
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
        /// In non-DEBUG builds, argument expressions at call sites are not evaluated, so a message
        /// must not carry side effects callers rely on.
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
