/*
 * Points the registry at the SmIaEditor.pol beside the executable and sets the editor to log at
 * debug level into the same folder. It then asks the editor for documents for two text boxes, an
 * identifier string and a button, looks two ids up and removes one. Each result is printed as null
 * or as its id and runtime type.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Zentevik.GALNENIA.SmIa.Common;
using Zentevik.GALNENIA.SmIa.Editor;
using Zentevik.GALNENIA.SmIa.Editor.TextInterface;
using Zentevik.GALNENIA.SmIaInternalTI;

namespace EditorExample {
	/// <summary>
	/// The add-in's part: the document class that SmIaEditor.pol names.
	/// </summary>
	public class ExampleDocument : ITextDocument, IInternalTI {
		public string Id { get; set; }

		public void Initialize(object control, object metaData) {
		}

		public void Dispose() {
		}
	}

	/// <summary>
	/// The caller's part: sets the editor up, creates, finds and removes documents.
	/// </summary>
	static class Program {
		[STAThread]
		static void Main() {
			// The config file and the log file both live in this folder, so the example runs
			// wherever it is copied.
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// The installer's part: the registry value that names the config file.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Zentevik Speech\SpeechMagic\Interactive\6.1.0"))
				key.SetValue("SmIaEditorConfigFilePath", Path.Combine(dir, "SmIaEditor.pol"));

			// The constructor reads the registry value written above; the tests expect an
			// IaEditorException when that value is empty or the key is absent.
			Editor editor = new Editor();
			// With this path and prefix, traces go to EditorExample.log here, the file printed at
			// the end.
			editor.LogFilePath = dir;
			editor.LogFilePrefix = "EditorExample";
			editor.LogLevelMaximum = LogLevel.Debug;

			using (Form form = new Form()) {
				TextBox findings = new TextBox();
				TextBox impression = new TextBox();
				form.Controls.Add(findings);
				form.Controls.Add(impression);

				Show("NewDocument(findings, TextBox)", editor.NewDocument("findings", findings, null));
				Show("NewDocument(impression, TextBox)", editor.NewDocument("impression", impression, null));
				// A string is matched against the config's supported_ids, as the tests' "Report"
				// entry shows.
				Show("NewDocument(field, \"ReportField\")", editor.NewDocument("field", "ReportField", null));
				Show("GetDocument(findings)", editor.GetDocument("findings"));
				Show("GetDocument(unknown)", editor.GetDocument("unknown"));
				// A button whose window class is not in supported_types is expected to yield null.
				Show("NewDocument(button, Button)", editor.NewDocument("button", new Button(), null));
				editor.RemoveDocument("impression");
				// After removal the id is no longer known, so null is printed.
				Show("RemoveDocument(impression), then GetDocument(impression)", editor.GetDocument("impression"));
			}
			Console.WriteLine("log file: " + Path.Combine(dir, "EditorExample.log"));
		}

		/// <summary>
		/// The printed type shows whether the editor returned the add-in's class or a TIProxyClass
		/// wrapping it.
		/// </summary>
		static void Show(string call, ITextDocument document) {
			Console.WriteLine(call + ": " + (document == null ? "null" : document.Id + " (" + document.GetType().FullName + ")"));
		}
	}
}
