using Zentevik.GALNENIA.SmIa.Editor.TextInterface;
using Zentevik.GALNENIA.SmIaInternalTI;

namespace Zentevik.GALNENIA.SmIaTextInterfaceProxy {
	/// <summary>
	/// Connects the proxy to a document.
	/// </summary>
	public interface ITIProxy {
		void Open(object document);
	}

	/// <summary>
	/// Stands for a text document: each call is handed on to the document given to Open.
	/// </summary>
	public class TIProxyClass : ITIProxy, ITextDocument, IInternalTI {

		object document;

		public void Open(object document) {
			this.document = document;
		}

		public string Id
		{
			get { return ((ITextDocument) document).Id; }
			set { ((ITextDocument) document).Id = value; }
		}

		/// <summary>
		/// Disposes the document and lets it go.
		/// </summary>
		public void Dispose() {
			((IInternalTI) document).Dispose();
			document = null;
		}
	}
}
