namespace Zentevik.GALNENIA.SmIaInternalTI {
	/// <summary>
	/// Internal part of a text document: releases what the document holds.
	/// </summary>
	public interface IInternalTI {
		void Dispose();
	}
}
