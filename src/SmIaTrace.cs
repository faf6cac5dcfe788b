using System;
using System.IO;

namespace Zentevik.GALNENIA.SmIa.Common {
	/// <summary>
	/// Appends trace lines to the log file "&lt;prefix&gt;.log" in the logging path.
	/// Until set otherwise the file is SmIaEditor.log in the current folder, and lines of level
	/// Warning and above are written.
	/// </summary>
	public static class SmIaTrace {

		static object sync = new object();
		static string logPath = "";
		static string logPrefix = "SmIaEditor";
		static SmIaErrorLevel logLevel = SmIaErrorLevel.Warning;

		/// <summary>
		/// An empty or null argument leaves that part as it was.
		/// </summary>
		public static void SetLoggingPath(string path, string prefix) {
			lock (sync) {
				if (path != null && path.Length > 0)
					logPath = path;
				if (prefix != null && prefix.Length > 0)
					logPrefix = prefix;
			}
		}

		/// <summary>
		/// Lines of this level and of the more severe ones are written from now on.
		/// </summary>
		public static void SetLogLevel(SmIaErrorLevel level) {
			logLevel = level;
		}

		public static bool IsEnabled(SmIaErrorLevel level) {
			return level >= logLevel;
		}

		/// <summary>
		/// Appends one line: time, level, module, method and text, separated by tabs.
		/// </summary>
		public static void Write(string module, string method, string text, SmIaErrorLevel level) {
			if (!IsEnabled(level))
				return;
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}\t{4}{5}",
				DateTime.Now, level, module, method, text, Environment.NewLine);
			lock (sync) {
				File.AppendAllText(Path.Combine(logPath, logPrefix + ".log"), line);
			}
		}
	}
}
