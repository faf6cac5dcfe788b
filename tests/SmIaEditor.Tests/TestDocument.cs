/*
 * Gives tests an add-in document class that records the control, add-in id and disposal it
 * receives. The static Last exposes the most recently initialized instance, so tests can reach
 * documents the editor created. DictationControl carries the COM-visible interface whose GUID the
 * tests list in supported_interfaces.
 */
using System.Runtime.InteropServices;
using Zentevik.GALNENIA.SmIa.Editor.TextInterface;
using Zentevik.GALNENIA.SmIaInternalTI;

namespace SmIaEditor.Tests {
	/// <summary>
	/// Stands for an add-in's document class; remembers what the editor handed it.
	/// </summary>
	public class TestDocument : ITextDocument, IInternalTI {
		public static TestDocument Last;

		public string Id { get; set; }
		public object Control;
		public string AddinId;
		public bool Disposed;

		public void Initialize(object control, object metaData) {
			Control = control;
			Last = this;
		}

		public static TestDocument Create(object control, object metaData, string addinId) {
			TestDocument document = new TestDocument();
			document.Initialize(control, metaData);
			document.AddinId = addinId;
			return document;
		}

		public void Dispose() {
			Disposed = true;
		}
	}

	[ComVisible(true), Guid("6B1F7C2A-3D4E-4F50-8A61-72B3C4D5E6F7")]
	public interface IDictationControl {
	}

	public class DictationControl : IDictationControl {
	}
}
