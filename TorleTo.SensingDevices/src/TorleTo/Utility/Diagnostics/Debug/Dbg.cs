/*
 * Gives code a static debug-output interface whose members do nothing: the lookup helpers return
 * fixed values and the logging entry points have empty bodies, so callers compile against it
 * without producing any output.
 */
using System.Diagnostics;
namespace TorleTo.Utility.Diagnostics.Debug
{
     /// <summary>
     /// Every method here is empty. Calls to the Conditional("DEBUG") methods are also
     /// dropped from non-DEBUG builds, so their arguments are never evaluated there.
     /// </summary>
     internal static class Dbg
    {
         static Dbg()
         {
         }

         static string GetListenerName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Always reports false; nothing here searches for a listener.
        /// </summary>
        static bool FindListener()
        {
            return false;
        }

        [Conditional("DEBUG")]
        static void SetupLogFileAndListener()
         {
         }

        /// <summary>
        /// Returns an empty string, never a usable file path.
        /// </summary>
        static string GenerateFileName()
        {
            return string.Empty;
        }

         static string GetCallerInfo()
        {
            return string.Empty;
        }

        /// <summary>
        /// Both arguments are ignored; no trace level filters anything.
        /// </summary>
        [Conditional("DEBUG")]
        public static void WriteLine(string message, TraceLevel traceLevel)
        {
        }

        /// <summary>
        /// Despite its name, it returns normally, so callers must not rely on it to stop execution.
        /// </summary>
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
