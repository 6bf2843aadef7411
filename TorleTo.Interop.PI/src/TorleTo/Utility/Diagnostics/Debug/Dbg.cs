/*
 * Provides DEBUG-only trace helpers: each level method passes its message to WriteLine with the
 * matching TraceLevel, and a static constructor runs the log setup once.
 */
using System.Diagnostics;

namespace TorleTo.Utility.Diagnostics.Debug
{
	internal static class Dbg
	{
		/// <summary>
		/// Runs once before Dbg is first used; without DEBUG the Conditional attribute removes the
		/// setup call.
		/// </summary>
		static Dbg()
		{
			SetupLogFileAndListener();
		}

		private static string GetListenerName()
		{
			return "LogFile"; //Note: to name one listener name only.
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

		[Conditional("DEBUG")]
		public static void WriteLine(string message, TraceLevel traceLevel)
		{
		}

		[Conditional("DEBUG")]
		public static void ThrowError(string message)
		{
			// Goes through Error, so it logs at Error level and throws nothing.
			Error(message);
		}

		[Conditional("DEBUG")]
		public static void Error(string message)
		{
			WriteLine(message, TraceLevel.Error);
		}

		[Conditional("DEBUG")]
		public static void Warning(string message)
		{
			WriteLine(message, TraceLevel.Warning);
		}

		[Conditional("DEBUG")]
		public static void Info(string message)
		{
			WriteLine(message, TraceLevel.Info);
		}

		[Conditional("DEBUG")]
		public static void Verbose(string message)
		{
			WriteLine(message, TraceLevel.Verbose);
		}
	}
}
