/*
 * Checks how the editor picks a document for an object: a document passed in, an id listed in
 * supported_ids, a COM interface, or a window class. It also checks the constructor's registry
 * lookup, config validation, disposal on removal and log levels. Every test except the constructor
 * test writes its own config through WriteConfig before creating an Editor, since the constructor
 * reads the path from the registry. Created documents are inspected through TestDocument.Last.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Zentevik.GALNENIA.SmIa.Common;
using Zentevik.GALNENIA.SmIa.Editor;
using Zentevik.GALNENIA.SmIa.Editor.TextInterface;
using Zentevik.GALNENIA.SmIaTextInterfaceProxy;

namespace SmIaEditor.Tests {
	public class EditorTests {
		const string KeyPath = @"Software\Zentevik Speech\SpeechMagic\Interactive\6.1.0";
		/// <summary>
		/// Shared attributes for config entries that name TestDocument in this test assembly.
		/// </summary>
		const string Document = "module=\"SmIaEditor.Tests\" document=\"SmIaEditor.Tests.TestDocument\"";
		/// <summary>
		/// The GUID of IDictationControl in TestDocument.cs with a leading underscore, used as an
		/// XML element name; XML names cannot start with a digit.
		/// </summary>
		const string InterfaceEntry = "_6B1F7C2A-3D4E-4F50-8A61-72B3C4D5E6F7";

		// Writes the config file into a new lowercase temp folder and points the registry at it.
		static string WriteConfig(string sections) {
			// A fresh GUID per call gives each test its own folder, so no config, copied module or
			// log file is shared.
			string dir = Path.Combine(Path.GetTempPath(), "smia" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, "SmIaEditor.pol");
			File.WriteAllText(path, "<SmIaEditor>" + sections + "</SmIaEditor>");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath))
				key.SetValue("SmIaEditorConfigFilePath", path);
			return path;
		}

		/// <summary>
		/// For example Section("supported_ids", "Report") gives &lt;supported_ids count="1"
		/// type0="Report"/&gt;; with no entries it gives count="0".
		/// </summary>
		static string Section(string name, params string[] entries) {
			StringBuilder section = new StringBuilder("<" + name + " count=\"" + entries.Length + "\"");
			for (int i = 0; i < entries.Length; ++i)
				section.Append(" type" + i + "=\"" + entries[i] + "\"");
			return section.Append("/>").ToString();
		}

		[Fact]
		public void ConstructorNeedsTheConfigPathInTheRegistry() {
			// A config holding only the root element is enough for the constructor to succeed.
			WriteConfig("");
			new Editor();

			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath))
				key.SetValue("SmIaEditorConfigFilePath", "");
			Assert.Throws<IaEditorException>(() => new Editor());

			// The following WriteConfig calls recreate the key.
			Registry.LocalMachine.DeleteSubKeyTree(KeyPath);
			Assert.Throws<IaEditorException>(() => new Editor());
		}

		[Fact]
		public void DocumentPassedInIsStoredUnderItsOwnId() {
			WriteConfig("");
			Editor editor = new Editor();
			TestDocument document = new TestDocument { Id = "own" };

			// The id "other" is ignored; the document is filed under its own Id "own".
			Assert.Same(document, editor.NewDocument("other", document, null));
			Assert.Same(document, editor.GetDocument("own"));
		}

		[Fact]
		public void ObjectMatchedByIdGetsTheDocumentFromAModuleBesideTheConfig() {
			string config = WriteConfig(Section("supported_types") + Section("supported_interfaces")
				+ Section("supported_ids", "Report")
				+ "<Report module=\"./SmIaEditor.Tests.dll\" document=\"SmIaEditor.Tests.TestDocument\" createProxy=\"0\"/>");
			// The module path is relative to the config folder, so the test assembly is copied
			// there.
			File.Copy(typeof(TestDocument).Assembly.Location, Path.Combine(Path.GetDirectoryName(config), "SmIaEditor.Tests.dll"));

			ITextDocument document = new Editor().NewDocument("report1", "Report", null);

			// createProxy="0" makes the editor return the document itself rather than a
			// TIProxyClass.
			TestDocument created = Assert.IsType<TestDocument>(document);
			Assert.Equal("Report", created.Control);
			Assert.Equal("report1", created.Id);
		}

		[Fact]
		public void ObjectMatchedByInterfaceGetsAProxyFromTheFactory() {
			WriteConfig(Section("supported_types") + Section("supported_interfaces", InterfaceEntry)
				+ Section("supported_ids") + "<" + InterfaceEntry + " " + Document + " factoryMethod=\"Create\" addinID=\"addin7\"/>");
			DictationControl control = new DictationControl();

			ITextDocument document = new Editor().NewDocument("dictation", control, null);

			Assert.IsType<TIProxyClass>(document);
			Assert.Equal("dictation", document.Id);
			Assert.Same(control, TestDocument.Last.Control);
			// The factory method Create received the control and the addinID attribute.
			Assert.Equal("addin7", TestDocument.Last.AddinId);
			// The check releases what it takes: only this AddRef is left to release.
			Assert.Equal(0, Marshal.Release(Marshal.GetIUnknownForObject(control)));
		}

		[Fact]
		public void WindowMatchedByItsClassGetsAProxyAndOtherWindowsFallThrough() {
			// Built to equal the window class name the TextBox reports in this app domain.
			string textBoxClass = "SWFClass" + AppDomain.CurrentDomain.Id + ".System.Windows.Forms.TextBox";
			WriteConfig(Section("supported_types", textBoxClass) + Section("supported_interfaces", InterfaceEntry)
				+ Section("supported_ids", "Report") + "<" + textBoxClass + " " + Document + "/>");
			Editor editor = new Editor();
			using (Form form = new Form()) {
				TextBox textBox = new TextBox();
				Button button = new Button();
				form.Controls.Add(textBox);
				form.Controls.Add(button);

				Assert.IsType<TIProxyClass>(editor.NewDocument("text", textBox, null));
				Assert.Same(textBox, TestDocument.Last.Control);
				// The button falls through every section and gets null.
				Assert.Null(editor.NewDocument("button", button, null));
			}
		}

		[Fact]
		public void ConfigLackingASectionIsRejected() {
			WriteConfig(Section("supported_types"));

			IaEditorException error = Assert.Throws<IaEditorException>(() => new Editor().NewDocument("any", new object(), null));
			// With supported_interfaces and supported_ids both absent, the message names
			// supported_interfaces.
			Assert.Equal("Invalid configuration file: supported_interfaces", error.Message);
		}

		[Fact]
		public void RemoveDocumentDisposesThroughTheProxy() {
			WriteConfig(Section("supported_types") + Section("supported_interfaces")
				+ Section("supported_ids", "Report") + "<Report " + Document + "/>");
			Editor editor = new Editor();
			editor.NewDocument("report", "Report", null);

			editor.RemoveDocument("report");

			Assert.True(TestDocument.Last.Disposed);
			Assert.Null(editor.GetDocument("report"));
		}

		[Fact]
		public void LogLevelMaximumChoosesWhatIsTraced() {
			// The log goes into the test's own config folder, here as trace.log.
			string dir = Path.GetDirectoryName(WriteConfig(""));
			string log = Path.Combine(dir, "trace.log");
			Editor editor = new Editor();
			editor.LogFilePath = dir;
			editor.LogFilePrefix = "trace";

			editor.LogLevelMaximum = LogLevel.Debug;
			editor.NewDocument("a", new TestDocument { Id = "a" }, null);
			Assert.Equal(LogLevel.Debug, editor.LogLevelMaximum);
			string[] lines = File.ReadAllLines(log);
			// At Debug, NewDocument traces its entry and exit.
			Assert.Contains(lines, line => line.Contains("ENTER SmIaEditor::NewDocument"));
			Assert.Contains(lines, line => line.Contains("EXIT SmIaEditor::NewDocument"));

			File.Delete(log);
			editor.LogLevelMaximum = LogLevel.NoTrace;
			editor.NewDocument("b", new TestDocument { Id = "b" }, null);
			Assert.Equal(LogLevel.NoTrace, editor.LogLevelMaximum);
			// At NoTrace nothing is written, so the deleted file is not recreated.
			Assert.False(File.Exists(log));
		}
	}
}
