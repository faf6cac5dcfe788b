/*
 * Turns an arbitrary host object into an ITextDocument by matching it against three configuration
 * sections in turn and building the implementation that the matching entry names. CreateDocument
 * tries a match on the object's control type, then on the COM interfaces it supports, then on its
 * ToString() value, and stops at the first pass that yields a document. Each pass reads a count
 * and the indexed type entries from its section, then hands the matched entry to CreateObject.
 * CreateObject reads the section named after that entry, loads the module it names, and builds the
 * document through Initialize or a static factory method. Unless createProxy is present with a
 * value other than "1", the result is wrapped in a TIProxyClass. Configuration comes from the
 * application config file when configPath is null or empty, and otherwise from the given XML file.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;
using System.Configuration;
using System.Reflection;
using System.Runtime.InteropServices;
using System.EnterpriseServices;
using System.ComponentModel;
using Microsoft.Win32;
using Zentevik.GALNENIA.SmIa.Common;
using Zentevik.GALNENIA.SmIa.Editor.TextInterface;


namespace Zentevik.GALNENIA.SmIa.Editor {		
	/// <summary>
	/// Helper class, where the document objects are created
	/// All member are static
	/// </summary>
	internal partial class DocumentCreator {		

		// Some Strings / identifiers for the config xml-file
		static  string	attributeCount				="count";
		static  string	attributeType				="type";
		static  string	attributeModule				="module";
		static  string	attributeDocument			="document";
		/// <summary>
		/// These three section names are the element names read by the type, interface and id
		/// passes of CreateDocument. Inside each section, "count" gives the number of entries, and
		/// each entry sits in an attribute named "type" plus its zero-based index, e.g. type0,
		/// type1.
		/// </summary>
		static  string	sectionTypes				="supported_types";
		static	string	sectionInterfaces			="supported_interfaces";
		static	string	sectionIds					="supported_ids";
		static	string	attributeFactoryMethod		="factoryMethod";
		static	string	attributeCreateProxy		="createProxy";
		static	string	attributeAddinID			="addinID";
		
		#region P/Invoke stuff

		/// <summary>
		/// Win32 call that copies the window class name of hwnd into buf, writing at most nMaxCount
		/// characters, and returns the number of characters copied.
		/// </summary>
		[DllImport("user32.dll", EntryPoint="GetClassName")]
		public static extern int GetClassName(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buf, int nMaxCount);

		#endregion

		/// <summary>
		/// Class Constructor.
		/// </summary>
		internal DocumentCreator() {}
		
		#region Missing regasm /tlb functionality

		/// <summary>
		/// Returns true only for a concrete class or value type that Marshal.IsTypeVisibleFromCom
		/// reports as visible. A class must also have a public parameterless constructor.
		/// Interfaces, abstract types and classes that can only be built with arguments return
		/// false before the visibility check runs.
		/// </summary>
		private static bool TypeRequiresRegistrationHelper(Type type) {
			using (new EditorLog("DocumentCreator", "TypeRequiresRegistrationHelper", ""))
			{
				if (!type.IsClass && !type.IsValueType) 
				{
					EditorLog.Trace("DocumentCreator", "TypeRequiresRegistrationHelper", "(!type.IsClass && !type.IsValueType)" + type.ToString(), SmIaErrorLevel.Info);
					return false;
				}

				if (type.IsAbstract) 
				{
					EditorLog.Trace("DocumentCreator", "TypeRequiresRegistrationHelper", "(type.IsAbstract)" + type.ToString(), SmIaErrorLevel.Info);
					return false;
				}

				if (!type.IsValueType && (type.GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, new Type[0], null) == null)) 
				{
					EditorLog.Trace("DocumentCreator", "TypeRequiresRegistrationHelper", "(!type.IsValueType && (type.GetConstructor((BindingFlags.Public | BindingFlags.Instance), null, new Type[0], null) == null))" + type.ToString(), SmIaErrorLevel.Info);
					return false;
				}
				EditorLog.Trace("DocumentCreator", "TypeRequiresRegistrationHelper", "Marshal.IsTypeVisibleFromCom(type) returned " + Marshal.IsTypeVisibleFromCom(type).ToString() + " type: " + type.ToString(), SmIaErrorLevel.Info);
				return Marshal.IsTypeVisibleFromCom(type);
			}
		}

		/// <summary>
		/// Walks every type in the assembly and writes an Info trace for each non-abstract class
		/// that TypeRequiresRegistrationHelper rejects. It only reports such types and neither
		/// throws nor changes anything.
		/// </summary>
		private static void CheckAssemblySCValidity(Assembly asm) {
			using (EditorLog e = new EditorLog("DocumentCreator", "CheckAssemblySCValidity", asm.ToString()))
			{
				Type[] types = asm.GetTypes();
				foreach (Type t in types) 
				{
					// Every ServicedComponent subclass is itself a class, so in practice this test
					// selects all classes in the assembly.
					if (t.IsClass || t.IsSubclassOf(typeof(ServicedComponent))) 
					{
						if (!TypeRequiresRegistrationHelper(t) && !t.IsAbstract) 
						{
							EditorLog.Trace("DocumentCreator", "CheckAssemblySCValidity", "Type '" + t.ToString() + " is not a valid ServiceComponents derived type.", SmIaErrorLevel.Info);
						} 
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Read a single section of the config file
		/// </summary>
		/// <param name="configPath"></param>
		/// <param name="section"></param>
		/// <returns></returns>
		static private IDictionary GetConfig(string configPath, string section) {
			using (EditorLog e = new EditorLog("DocumentCreator", "GetConfig", "")) {

			    // When no path is given, the section comes from the application's own config file
			    // through the configuration system, which returns null for a section that is not
			    // declared there. CreateDocument relies on that null to skip a pass.
			    if ((configPath == null)||(configPath != null && configPath.Length ==0))
			    {
				    EditorLog.MethodTrace("DocumentCreator", "GetConfig", (string)System.AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE"));
                    return (IDictionary) ConfigurationSettings.GetConfig(section);
                } 
                else 
                {
                    EditorLog.MethodTrace("DocumentCreator", "GetConfig", configPath);
                    Hashtable commandTable = new Hashtable();
                    XmlDocument doc = new XmlDocument();
                    // With an explicit path, the file is parsed directly and the section must
                    // appear exactly once. A missing or repeated element throws IaEditorException
                    // instead of returning null.
                    doc.Load(configPath);
                    XmlNodeList configItems = doc.GetElementsByTagName(section);
                    if (configItems.Count != 1)
                        throw new IaEditorException("Invalid configuration file: " + section);

                    // Only the attributes of the section element are read; child elements are
                    // ignored. XML forbids repeated attribute names on one element, so Add never
                    // meets a duplicate key here.
                    foreach (XmlAttribute attrib in configItems[0].Attributes) 
                    {
                        commandTable.Add(attrib.Name, attrib.Value);
                    }
                    return commandTable;
                }
			}
		}


        /// <summary>
        /// Load an assembly (dlls name in config file, dll can be located in path of config file as in app path 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="configPath"></param>
        /// <returns></returns>
		static private Assembly LoadAssembly(string name, string configPath) {
			using (EditorLog e = new EditorLog("DocumentCreator", "LoadAssembly", name)) {
                Assembly asm = null;
                // The directory part decides how the module is found. A bare name such as "Foo"
                // gives an empty directory and is loaded by assembly name. A name such as
                // ".\Foo.dll" gives "." and is resolved next to the config file. Any other
                // directory is loaded from that path as written.
                string dir = Path.GetDirectoryName(name).ToLower();
                if (dir != null && dir.Length>0) 
                {
                    if (dir == ".") 
                    {
                        if ((configPath == null) || ((configPath != null) && (configPath.Length == 0)))
                        {
                            configPath = (string) AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE");
                        }
                        // A relative module name is taken relative to the folder of the config
                        // file, or of the application config file when no path was given. For
                        // example, with config file C:\cfg\editor.xml, ".\Foo.dll" becomes
                        // C:\cfg\.\foo.dll, because the directory was lowercased.
                        dir = Path.GetDirectoryName(configPath).ToLower();
                        name = Path.Combine(dir, name);
                    }
                    EditorLog.MethodTrace("DocumentCreator", "LoadAssembly", name);
                    asm = Assembly.LoadFrom(name);
                } 
                else 
                {
                    try 
                    {
                        // A failed load by name is swallowed so that the lookup in the application
                        // startup folder below can run instead.
                        asm = Assembly.Load(name);
                    } 
                    catch (Exception) {}
                }

                if (asm == null)			
                {
                    // try to open it in the app path
                    name = Path.Combine(System.Windows.Forms.Application.StartupPath, name);
                    EditorLog.MethodTrace("DocumentCreator", "LoadAssembly", name);
                    asm = Assembly.LoadFrom(name);
                }
                // The assembly found by file or name is loaded again by its AssemblyName into the
                // current AppDomain, and that instance is the one returned.
                return asm == null ? null : AppDomain.CurrentDomain.Load(asm.GetName());
			}
		}

        /// <summary>
        /// Does a given obj(ect) implement an interface?
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="interfaceName"></param>
        /// <returns></returns>
		static private bool ObjectImplInterface(object obj, string interfaceName) {
            // A configured interface entry is an interface GUID, optionally preceded by
            // underscores, which are stripped before parsing. Any other text makes the Guid
            // constructor throw a FormatException.
            Guid guid = new Guid(interfaceName.TrimStart(new char[]{'_'}));
            IntPtr result;
            IntPtr unk = Marshal.GetIUnknownForObject(obj);
            // The object's IUnknown is asked for the interface, and a non-zero pointer means the
            // object supports it. Both the queried pointer and the IUnknown carry a reference that
            // is released here, so the object's reference count ends where it started.
            Marshal.QueryInterface(unk, ref guid, out result);
            bool ret = (result != IntPtr.Zero);
            if (ret) Marshal.Release(result);
            Marshal.Release(unk);
            return ret;
        }
        
        /// <summary>
        /// Create an object, so that they can be registered through the editor
        /// e.g. IText Interface or such
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <param name="metaData"></param>
        /// <param name="configPath"></param>
        /// <returns></returns>
        private static object CreateObject(string type, object obj, object metaData, string configPath) {
            using (EditorLog e = new EditorLog("DocumentCreator", "CreateObject", ""))
            {
                object docObj = null;
                
                // Get the config
                IDictionary commandTable = GetConfig(configPath, type);

                // The section named after the matched entry must carry the "module" and "document"
                // attributes. The document type is looked up case-sensitively and throws if it is
                // absent.
                Assembly asm = LoadAssembly((string)commandTable[attributeModule], configPath);

                // Create an instance of the document
                Type docType = asm.GetType((string)commandTable[attributeDocument], true, false);

                object[] parameters = new object[2];
                parameters[0] = obj;
                parameters[1] = metaData;
  
                // Without a factoryMethod attribute, the document type is built with its default
                // constructor, and its public "Initialize" method then receives the host object
                // and the metadata.
                if (((string)commandTable[attributeFactoryMethod])==null||((string)commandTable[attributeFactoryMethod]).Length==0)
                {
                    docObj = Activator.CreateInstance(docType);
                    MethodInfo docInit = docType.GetMethod("Initialize");
                    docInit.Invoke(docObj, parameters);
                }
                else
                {
                    // With a factoryMethod attribute, a public static method of that name is
                    // called with the host object, the metadata and the addinID attribute. An
                    // empty or missing addinID is passed as null.
                    object[] parametersEx = new object[3];
                    parametersEx[0] = obj;
                    parametersEx[1] = metaData;
                    if (((string)commandTable[attributeAddinID]) == null || ((string)commandTable[attributeAddinID]).Length==0)
                    {
                        parametersEx[2] = null;
                    }
                    else
                    {
                        parametersEx[2] = (string)commandTable[attributeAddinID];
                    }

                    docObj = docType.InvokeMember ((string)commandTable[attributeFactoryMethod],
                        BindingFlags.InvokeMethod|BindingFlags.Static|BindingFlags.Public, 
                        null, 
                        null,
                        parametersEx);
                }

               // #103179:Now we are using the TIProxy for creating an apartment thread, so we can make use of STA componente like the SpeechAgent
                string doProxy = (string)commandTable[attributeCreateProxy];
                // The proxy is used when createProxy is missing or equals "1". For example,
                // createProxy="0" returns the document object itself. A null docObj is returned
                // unchanged.
                if (docObj != null && (doProxy == null || doProxy == "1")) 
                {
                    Zentevik.GALNENIA.SmIaTextInterfaceProxy.ITIProxy proxy = new  Zentevik.GALNENIA.SmIaTextInterfaceProxy.TIProxyClass(); // TextInterfaceProxy is a ServicedComponent with ThreadingModel=Apartment
                    if (proxy != null)
                    {
                        // After Open, the proxy stands in for the document, so callers of
                        // CreateDocument receive the proxy rather than the object the config
                        // named.
                        proxy.Open(docObj); // proxy connects to the original object and releases it
                        EditorLog.MethodTrace ("Editor", "CreateObject", "Yeah! We are using the Turbo-Boost-STA-TextInterfaceProxy");
                        docObj = proxy;
                    }
                    else 
                        EditorLog.MethodTrace ("Editor", "CreateObject", "failed to create the TextInterfaceProxy");
                }

                return docObj;
            } // end of  Using
        } // end of the method


        /// <summary>
        /// Create from objectIDs
        /// </summary>
        /// <param name="sectionTypes"></param>
        /// <param name="obj"></param>
        /// <param name="metaData"></param>
        /// <param name="configPath"></param>
        /// <returns></returns>
        private static ITextDocument CreateObjectFromId(IDictionary sectionTypes, object obj, object metaData, string configPath) {
            using (EditorLog e = new EditorLog("DocumentCreator", "CreateObjectFromId", ""))
            {
                // number of supported types found
                object val = sectionTypes[attributeCount];

                // nothing registered
                if (val == null)
                {
                    EditorLog.MethodTrace("DocumentCreator", "CreateObjectFromId", "No Ids registered");
                    return null;
                }
                // The count attribute must be a decimal integer, otherwise int.Parse throws.
                // Entries type0 to type{count-1} are read, and a missing index adds null to the
                // list.
                int count = int.Parse((string)sectionTypes[attributeCount]);
                // no ids registered
                if (count == 0)
                {
                    EditorLog.MethodTrace("DocumentCreator", "CreateObjectFromId", "Ids section not found in config file!");
                    return null;
                }

                // load all ids in an arraylist
                ArrayList supportedIds = new ArrayList();
                string id = "";
                for (int i=0; i<count; ++i)
                {
                    id = (string) sectionTypes[attributeType+i.ToString()];
                    supportedIds.Add(id);
                }

                // try to match the supportedIds with the object
                id = obj.ToString();
                
                EditorLog.MethodTrace("DocumentCreator", "CreateObjectFromId", "try to match the id: " + id);

                // On a match, the creation result is cast to ITextDocument. Any creation failure
                // is traced and thrown on to the caller, so the remaining passes in CreateDocument
                // are not tried.
                if (supportedIds.Contains(id))
                {
                    object docTemp = null;
                    try
                    {
                        docTemp = CreateObject(id, obj, metaData, configPath);
                    }
                    catch (Exception ex)
                    {
                        EditorLog.MethodTrace("DocumentCreator", "CreateDocument", ex.ToString());
                        throw ex;
                    }
                    return (ITextDocument) docTemp;
                } else
                {
                    EditorLog.MethodTrace("DocumentCreator", "CreateObjectFromId", "no matching id found");
                    return null;
                }
            }
        }
    
        /// <summary>
        /// Create From Supported Interfaces
        /// </summary>
        /// <param name="sectionTypes"></param>
        /// <param name="obj"></param>
        /// <param name="metaData"></param>
        /// <param name="configPath"></param>
        /// <returns></returns>
        private static ITextDocument CreateObjectFromInterface(IDictionary sectionTypes, object obj, object metaData, string configPath) {
            using (EditorLog e = new EditorLog("DocumentCreator", "CreateObjectFromInterface", ""))
            {                
                // number of supported types found
                object val = sectionTypes[attributeCount];

                // nothing registered
                if (val == null)
                {
                    EditorLog.MethodTrace("DocumentCreator", "CreateObjectFromInterface", "No interfaces are registered");
                    return null;
                }
                int count = int.Parse((string)sectionTypes[attributeCount]);
                // no type registered
                if (count == 0)
                {
                    EditorLog.MethodTrace("DocumentCreator", "CreateObjectFromInterface", "Interfaces section not found in config file!");
                    return null;
                }

                // find the suitable interface for an object
                string interfaceName="";
                // Entries are tested in index order, and the first interface the object supports
                // wins, even if later entries would match too.
                for (int i=0; i<count; ++i)
                {
                    interfaceName = (string) sectionTypes[attributeType+i.ToString()];
                    // check if the obj implements the interface
                    if (ObjectImplInterface(obj,interfaceName))
                    {
                        object docTemp = null;
                        try
                        {
                            docTemp = CreateObject(interfaceName, obj, metaData, configPath);
                        }
                        catch (Exception ex)
                        {
                            EditorLog.MethodTrace("DocumentCreator", "CreateDocument", ex.ToString());
                            throw ex;
                        }
                        return (ITextDocument) docTemp;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Checks whether a requested type matches a type from the config
        /// </summary>
        /// <param name="requestedType"></param>
        /// <param name="typeFromConfig"></param>
        /// <returns></returns>
        private static bool IsTypeMatching(string requestedType, string typeFromConfig)
        {
            // requested type is equal to type from config
            if (requestedType == typeFromConfig)
                return true;

            // check if type was created through .NET
            // if so comaring base type
            int i = requestedType.IndexOf(".app");
            // When the requested name contains ".app", only the text before it is compared, and as
            // a prefix of the configured type. For example, requested "Edit.app.3" becomes "Edit",
            // which matches config entries "Edit" and "EditBox" alike.
            if (i < 0) // no
                return false;
            requestedType = requestedType.Substring(0,i);
            return typeFromConfig.IndexOf(requestedType)==0;
        }
        private static ITextDocument CreateObjectFromType(IDictionary sectionTypes, object obj, object metaData, string configPath) {
            using (EditorLog e = new EditorLog("DocumentCreator", "CreateObjectFromType", ""))
            {
                // number of supported types found
                object val = sectionTypes[attributeCount];

                // nothing registered
                if (val == null)
                {
                    EditorLog.MethodTrace("DocumentCreator", "CreateObjectFromType", "No types are registered");
                    return null;
                }
                int count = int.Parse((string)sectionTypes[attributeCount]);
                    // no type registered
                if (count == 0)
                {
                    EditorLog.MethodTrace("DocumentCreator", "CreateObjectFromType", "Types section not found in config file!");
                    return null;
                }

                // find the suitable type for an object
                string type = GetControlTypeOfObject(obj);

                EditorLog.Trace("DocumentCreator", "CreateObjectFromType", string.Format("trying to match '{0}'", type), SmIaErrorLevel.Debug);

                string typeFromConfig = "";
                for (int i=0; i<count; ++i)
                {
                    typeFromConfig = (string) sectionTypes[attributeType+i.ToString()];

                    if (IsTypeMatching(type,typeFromConfig))
                    {
                        break;
                    }
                    // Clearing the candidate after each miss means a non-empty value after the
                    // loop marks a match. An empty value means no entry fit.
                    typeFromConfig ="";
                }
                if (typeFromConfig!=null && typeFromConfig.Length>0)
                {
                    object docTemp = null;
                    try
                    {
                        // The configured entry, rather than the requested type, names the section
                        // to read. All requested types that share one prefix therefore use the
                        // same module and document.
                        docTemp = CreateObject(typeFromConfig, obj, metaData, configPath);
                    }
                    catch (Exception ex)
                    {
                        EditorLog.MethodTrace("DocumentCreator", "CreateDocument", ex.ToString());
                        throw ex;
                    }

                    return (ITextDocument) docTemp;
                }
                else
                    return null;
            }
        }
        
        /// <summary>
        /// Creates the object, creation based on different rules
        /// </summary>
        /// <param name="o"></param>
        /// <param name="metaData"></param>
        /// <param name="configPath"></param>
        /// <returns></returns>
        internal static ITextDocument CreateDocument(object o, object metaData, string configPath) {
            // The host object must not be null, because its type is read for the entry trace
            // before any pass runs.
            using (EditorLog e = new EditorLog("DocumentCreator", "CreateDocument", o.GetType().ToString()))
            {
                ITextDocument docObj = null;

                // Try different creation patterns

                // 1. create from a type matching
                IDictionary sectionTypes = GetConfig(configPath, DocumentCreator.sectionTypes);
                // A pass is skipped when its section yields no dictionary, which happens with the
                // application config when the section is not declared. It also returns null when
                // the section has no count or a count of zero.
                if (sectionTypes != null)
                    docObj = CreateObjectFromType(sectionTypes, o, metaData, configPath);
                if (docObj != null)
                    return docObj;

                // 2. try to create from an interface
                IDictionary sectionInterfaces = GetConfig(configPath, DocumentCreator.sectionInterfaces);
                if (sectionInterfaces != null)
                    docObj = CreateObjectFromInterface(sectionInterfaces, o, metaData, configPath);
                if (docObj != null)
                    return docObj;

                // 3. try to create from an id
                IDictionary sectionIds = GetConfig(configPath, DocumentCreator.sectionIds);
                if (sectionIds != null)
                    docObj = CreateObjectFromId(sectionIds, o, metaData, configPath);
                if (docObj != null)
                    return docObj;
                
                // Returning null tells the caller that no pass recognised the object. Exceptions
                // from a matched but failing creation have already been thrown by the pass itself.
                EditorLog.Trace("DocumentCreator", "CreateDocument", "Unknown object", SmIaErrorLevel.Error);
                return null;
            }
        }
    }
}
