namespace Zentevik.GALNENIA.SmIa.Editor.TextInterface {
	/// <summary>
	/// A text document held by the editor.
	/// </summary>
	public interface ITextDocument {
		string Id { get; set; }
	}
}
