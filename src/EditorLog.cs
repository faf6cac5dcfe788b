using System;
using System.EnterpriseServices;
using System.ComponentModel;
using Microsoft.Win32;
using Zentevik.GALNENIA.SmIa.Common;
using Zentevik.GALNENIA.SmIa.Editor.TextInterface;


namespace Zentevik.GALNENIA.SmIa.Editor {
	/// <summary>
	/// Provides class functions to write to the log file.
    /// </summary>
	internal class EditorLog : IDisposable {

        private string className = "";
		private string methodName = "";

        // Register method and parameter to trace.
		public EditorLog (string className, string method, string param)
		{
			// With Debug tracing off, the names stay empty. Dispose checks again on its own, so
			// switching Debug on in between logs an EXIT line without names.
			if (!SmIaTrace.IsEnabled(SmIaErrorLevel.Debug))
				return;
			this.className = className;
			methodName = method;
			MethodTrace("ENTER " + className, method, param);
        }
        
        // Dispose method.
        public void Dispose() {
			if (!SmIaTrace.IsEnabled(SmIaErrorLevel.Debug))
				return;
			MethodTrace("EXIT " + className, methodName, "");
        }

        // Trace method and parameter to the log file with SmIaErrorLevel.Debug
		internal static void MethodTrace(string className, string method) {
			EditorLog.MethodTrace(className, method, "");
        }

        // Trace method and parameter to the log file with SmIaErrorLevel.Debug
		internal static void MethodTrace(string className, string method, string param) {
			// Always written at Debug level.
			SmIaTrace.Write("SmIaEditor", className + "::" + method, param, SmIaErrorLevel.Debug);
		}

        // Trace method and parameter to the log file
		internal static void Trace(string className, string method, string text, SmIaErrorLevel level) {
			SmIaTrace.Write("SmIaEditor", className + "::" + method, text, level);
		}
	}
}
