using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.EnterpriseServices;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;
using Zentevik.GALNENIA.SmIa.Common;
using Zentevik.GALNENIA.SmIa.Editor.TextInterface;
using Zentevik.GALNENIA.SmIaInternalTI;

namespace Zentevik.GALNENIA.SmIa.Editor {
	/// <summary>
	/// Factory and storage for text documents in Interactive
	/// </summary>
	[GuidAttribute("1E0AE0E2-8DE6-11d8-A869-0002A58642EC")]
	[ProgId("SmIaEditor.Editor")]
	[ClassInterface(ClassInterfaceType.None)]
	[System.EnterpriseServices.Description("Zentevik Speech Recognition Systems SmIaEditor.Editor: Factory and storage for text documents")]
	public sealed class Editor : IEditor, ILogConfiguration {

		// Registry magic of the client
		static string magicRegistry="Software\\Zentevik Speech\\SpeechMagic\\Interactive\\6.1.0";
		/// <summary>
		/// Value name under the HKLM key above that holds the path of the editor config file.
		/// </summary>
		static string magicClientBin="SmIaEditorConfigFilePath";

		#region ILogConfiguration

		string logPrefix="";
		string logPath="";
		/// <summary>
		/// -1 stands for no level chosen yet.
		/// </summary>
		SmIaErrorLevel logLevel = (SmIaErrorLevel) (-1);

		internal string ConfigPath
		{
			get
			{
				return configPath;
			}
			set
			{
				configPath = value;
			}
		}

		public string LogFilePrefix
		{
			get { return logPrefix;}
			set 
			{
				logPrefix = value;
				// Only the prefix is passed, and the path argument is left empty.
				SmIaTrace.SetLoggingPath("", logPrefix);
			}
		}

		public string LogFilePath
		{
			get { return logPath; }
			set 
			{
				logPath = value;
				// Only the path is passed, and the prefix argument is left empty.
				SmIaTrace.SetLoggingPath(logPath, "");
			}
		}
		

		// The level last set; Warning until then, as the trace starts.
		LogLevel logLevelMaximum = LogLevel.Warning;

		public LogLevel LogLevelMaximum
		{
			// Reports the level last set.
			get { return logLevelMaximum;}			
			set
			{
				// Maps the public level onto the trace level that it names, and unknown values
				// fall back to -1.
				logLevelMaximum = value;
				switch (value)
				{
					case LogLevel.Debug:     logLevel = SmIaErrorLevel.Debug; break;
					case LogLevel.Warning:   logLevel = SmIaErrorLevel.Warning; break;
					case LogLevel.OnlyErrors:logLevel = SmIaErrorLevel.Error; break;
					case LogLevel.SpeechMagicAndErrors:  logLevel = SmIaErrorLevel.Info; break;
					case LogLevel.NoTrace:   logLevel = SmIaErrorLevel.Fatal;  break;
					default:                 logLevel = (SmIaErrorLevel) (-1); break;
				}
				SmIaTrace.SetLogLevel(logLevel);
            }
		}

		#endregion
 	
		
		// Holds the documents. Id is the index.
		private Hashtable documentTable = new Hashtable();

		// Holds for documents, which directly derived from interops native controls, the original control.
		private Hashtable inDocTable = new Hashtable();
	
		// Contains the client path of SmIaEditor.pol, e.g. c:\zentevik\sdk\bin
		private string configPath = "";

		/// <summary>
		/// Class custom constructor.
		/// Reads the SmIaEditor config path from registry
		/// key: HKLM/Software/Zentevik Speech/SpeechMagic/Interactive/6.1.0/SmIaEditorConfigFilePath
		/// </summary>
		/// <exception cref="IaEditorException">Invalid registry information.</exception>
		public Editor ()
		{
			using (EditorLog e = new EditorLog("SmIaEditor", "Editor", ""))
			{
				// Now we read the config-file name 
				RegistryKey magicKey = Registry.LocalMachine.OpenSubKey(magicRegistry);
				// Without the key the constructor throws, so no Editor can be created.
				if (magicKey==null)
				{
					EditorLog.Trace("SmIaEditor", "Editor", "Registry key is missing: HKLM\\Software\\Zentevik Speech\\SpeechMagic\\Interactive\\6.1.0", SmIaErrorLevel.Fatal);
					throw new IaEditorException("Registry key is missing: HKLM\\Software\\Zentevik Speech\\SpeechMagic\\Interactive\\6.1.0 Interactive");
				}
			
				// A missing value reads as empty and fails below. A non-string value makes the
				// cast throw.
				configPath = (string)magicKey.GetValue(magicClientBin, "");
				magicKey.Close();
				if (configPath!=null && configPath.Length==0)
				{
					EditorLog.Trace("SmIaEditor", "Editor", "ConfigPath entry missing", SmIaErrorLevel.Fatal);
					throw new IaEditorException("ConfigPath entry missing");
				}
				try
				{
					EditorLog.Trace("SmIaEditor", "Editor", "OperatingSystem: " + Environment.OSVersion.ToString() + ", CLR: " + Environment.Version.ToString(), SmIaErrorLevel.Debug);
				}
				catch {} // avoid failures to get CLR version
			}
		}


		#region IEditor Members

		/// <summary>
		/// Create and add a new text document in the document collection
		/// </summary>
        /// <param name="id">object id</param>
        /// <param name="inDoc">input object</param>
        /// <param name="metaData">meta data to control creation (e.g. one of the ST.Type objects)
        ///     unused, when the input object itself implements ITI. </param>
        /// <returns>An ITI based text document</returns>
		[System.EnterpriseServices.Description("Create and add a new text document to the document collection")]
		public ITextDocument NewDocument (string id, object inDoc, object metaData) {
			using (new EditorLog("SmIaEditor", "NewDocument", id.ToString())) {
                ITextDocument editor;

                // create editor manually if the input object doesn't implement ITI
                editor = inDoc as ITextDocument;
                
                // Such a document is stored under its own Id, not the id argument. Hashtable.Add
                // throws on an id already present, so each id can be added only once until it is
                // removed.
                if (editor != null) {
                    // the input object implements ITI + all Text-Addin functionality.
                    documentTable.Add(editor.Id, editor);
                } else {
                    // now look for TI implementation
                    editor = DocumentCreator.CreateDocument(inDoc, metaData, configPath);
                    if (editor != null) {
                        // Id is set before storing so that the document and the table key agree.
                        editor.Id = id;
                        
                        // put the document in the corresponding list of ids
                        documentTable.Add(id, editor);
                    }
                }

				// The key is the id of the textcontrol
				// put the control in the supported control collection
                if (editor != null) {
                        // A control already held under another id is not added again, so the
                        // control table keeps only its first id.
                        if (inDocTable.ContainsValue(inDoc)) {
                            EditorLog.Trace("SmIaEditor", "NewDocument", "Control is already in document list", SmIaErrorLevel.Warning);
                        } else {
						    inDocTable.Add(id, inDoc);
                        }
                }
                
                return editor;
            }
		}

		/// <summary>
		/// Return an existing text document
		/// </summary>
		/// <param name="id"></param>
		/// <returns>the text document interface. It may be null</returns>
		[System.EnterpriseServices.Description("Return an existing text document")]
		public ITextDocument GetDocument (string id) {
			// An unknown id yields null.
			using (new EditorLog("SmIaEditor", "GetDocument", id.ToString()))
				return (ITextDocument) documentTable[id];
		}
		
		/// <summary>
		/// Removes a text document
		/// </summary>
		/// <param name="id"></param>
		[System.EnterpriseServices.Description("Remove a text document")]
		public void RemoveDocument(string id) {
			using (EditorLog ent = new EditorLog("SmIaEditor", "RemoveDocument", id.ToString()))
			{
				// #665982: getting the document, calling IInternalTI::Dispose on it and then releasing
				//          it appears to be necessary.
				ITextDocument editor = this.GetDocument(id);
				// The document must implement IInternalTI, or the cast throws
				// InvalidCastException.
				if(editor != null) 
				{
					((IInternalTI) editor).Dispose();
				}
				// remove the document object from the two tables				
				documentTable.Remove(id);
				if (inDocTable.ContainsKey(id))
				{
					inDocTable.Remove(id);
				}
			}
		}
        #endregion
    }
}
