using System;
using System.Runtime.InteropServices;
using Zentevik.GALNENIA.SmIa.Editor.TextInterface;

namespace Zentevik.GALNENIA.SmIa.Editor {
	/// <summary>
	/// Provides the interface for the editor.
	/// </summary>
	[GuidAttribute("1E0AE0E1-8DE6-11d8-A869-0002A58642EC")]
	public interface IEditor
	{
		/// <summary>
		/// Add a new (empty) document to the editor.
		/// Id is unique to assign a operation to the right document.
		/// This Document can be used multiple times (e.g. to load several files)
		/// id param is not used, when the input object implements ITI.  
		/// Remove the document, when it is not needed anymore
		/// Documents are always required inside an Interactive add-in session.
		/// </summary>
		/// <param name="id">Id parameter</param>
		/// <param name="inDoc">The added input object</param>
        /// <param name="metaData">meta data to control document creation (e.g. one ST.Type objects)
        ///     unused, when the input object itself implements ITI. </param>
        /// <returns></returns>
		ITextDocument NewDocument (string id, object inDoc, object metaData);
        
        /// <summary>
        /// return the instance of a registred document
        /// </summary>
        /// <param name="id">Id parameter</param>
        /// <returns></returns>
        ITextDocument GetDocument (string id);

		/// <summary>
		/// Remove the given document and clean up all memory.
		/// </summary>
		/// <param name="id">Id parameter</param>
		void RemoveDocument (string id);
	}
}
