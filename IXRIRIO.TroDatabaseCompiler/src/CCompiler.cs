/*
 * Turns a loaded database description into C# source text and can compile it into a DLL with
 * Roslyn. loadXml fills m_db; generateSourceCode resets the run state, appends one class per table
 * kind plus CDatabase to the shared buffer m_sb in a fixed order, and writes the file if its text
 * changed; compileToFile then parses and emits that buffer. Most helpers append at the buffer's
 * end, so call order is text order. Function parameter lists and dependency links collected while
 * a class is written become initializer assignments in its constructor. Reflection over the logic
 * assemblies picks derived base classes, resolves function methods and gathers compile references.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Reflection;
using System.Diagnostics;
using IXRIRIO.TroDatabase;
using System.Globalization;

namespace IXRIRIO.TroDatabaseCompiler
{
	/// <summary>
	/// Generates and compiles the database code; one instance carries the model, the output buffer,
	/// the per-class collection lists, the reflection caches and the counters through a run.
	/// </summary>
	public class CCompiler
	{
		/// <summary>
		/// The platform selects the default include column in the constructor, whether an assembly
		/// version attribute is emitted, which compile references are gathered, which levels a
		/// level table keeps, and whether the Direct parameter flag can be set.
		/// </summary>
		public enum TargetPlatform
		{
			TROVIS_VIEW=0,TROVIS_VIEW_CORE=1,DTM=2,TROVIS_VIEW_APP=3,NET_CORE=4
		}
		#region member vars
		/// <summary>
		/// Number of parameter creations placed in each generated initParametersN method of a
		/// parameter table class.
		/// </summary>
		private const int PARAMETERS_INITS_PER_FUNCTION=100;
		/// <summary>
		/// Node count at which addStaticTreeTable starts a new generated initTreeN method.
		/// </summary>
		private const int MAX_TREE_ITEMS_PER_METHOD=100;
		/// <summary>
		/// Caller-supplied tree optimization entries; when non-empty, loadXml puts this list into
		/// the loaded database in place of its own.
		/// </summary>
		private List<CTreeOptimizeItem> m_TreeOptimizeList=new List<CTreeOptimizeItem>();
		/// <summary>
		/// When set, loadXml empties the loaded database's tree optimization list.
		/// </summary>
		private bool m_bNoTreeCompress;
		/// <summary>
		/// Model being compiled; loadXml replaces it with a freshly loaded instance.
		/// </summary>
		private CTroDatabase m_db=new CTroDatabase();
		/// <summary>
		/// Single output buffer for the whole generated file. Helpers append to it directly; the
		/// overloads that take their own StringBuilder build nested initializer text that is later
		/// inserted as a value.
		/// </summary>
		private StringBuilder m_sb=new StringBuilder();
		/// <summary>
		/// Base name of the loaded file, emitted as the generated moduleName.
		/// </summary>
		private string m_strModuleName="";
		/// <summary>
		/// Path of the generated source; null leaves the text only in the buffer.
		/// </summary>
		private string m_strSourceCodeFileName;
		/// <summary>
		/// Declaring types of instance methods used as database functions; each gets a property and
		/// an instance on the generated CDatabase.
		/// </summary>
		private HashSet<Type> m_nonStaticClassTypes=new HashSet<Type>();
		/// <summary>
		/// Output assembly name without extension or directory; it is also the suffix of the
		/// generated namespace.
		/// </summary>
		private string m_strTargetAssembly="";
		/// <summary>
		/// Directory prefix, ending in a separator or empty, placed in front of the emitted .dll
		/// and .pdb names.
		/// </summary>
		private string m_strTargetPath="";
		//Assemblies hinter denen Typen gecacht sind
		private Dictionary<string,Type[]> m_cachedTypes=new Dictionary<string,Type[]>();
		/// <summary>
		/// File paths handed to the compiler as metadata references, collected during generation
		/// and completed in compileToFile.
		/// </summary>
		private List<string> m_strAssemblies=new List<string>();

		private TargetPlatform m_platform;
		/// <summary>
		/// Include column name tested on tree nodes of 4.2 or newer databases in
		/// addStaticTreeTable.
		/// </summary>
		private string m_strIncludeIn;

		/// <summary>
		/// Assemblies searched by getUsableBaseClass, in array order; set by generateSourceCode.
		/// </summary>
		private string[] m_strOwnLogicAssemblyNames;

		/// <summary>
		/// Counter appended to m_strHelpGroupGUID, so each help entry without a group gets a
		/// distinct group name.
		/// </summary>
		private int m_nHelpGroupCounter;
		private string m_strHelpGroupGUID="6d004d9a-5756-406f-a4e8-f31eff8e20c1";
		/// <summary>
		/// Value emitted as sdcNr by the next protocol table; incremented after each one.
		/// </summary>
		private int m_nSdcNr;
		/// <summary>
		/// For the parameter being generated, one list of referenced parameter IDs per protocol,
		/// index-aligned with m_sdcNameIndexes.
		/// </summary>
		private List<List<int>> m_communicationParameterLinks=new List<List<int>>();
		/// <summary>
		/// Protocol table names in the order their classes were generated; a protocol's position
		/// here is its index in communicationColumns.
		/// </summary>
		private List<string> m_sdcNameIndexes=new List<string>();
		#endregion //member vars

		#region dependency stuff
		#region dependency vars

		/// <summary>
		/// Links read by the class currently being written; position i is what the generated
		/// directDependencies[i] refers to. Parallel with m_directDependenciesSources.
		/// </summary>
		private List<CLink> m_directDependencies=new List<CLink>();
		private List<CDependencySource> m_directDependenciesSources=new List<CDependencySource>();
		/// <summary>
		/// Parameter lists of the function calls in the current class, parallel with
		/// m_nFunctionsIDs and m_functionSources; a null entry stands for a call without
		/// parameters.
		/// </summary>
		private List<CFunctionParameterList> m_FunctionCallParameres=new List<CFunctionParameterList>();
		private List<int> m_nFunctionsIDs=new List<int>();
		private List<CDependencySource> m_functionSources=new List<CDependencySource>();
		#endregion
		/// <summary>
		/// Writes an expression that yields the value: a function call for function entries,
		/// otherwise a string literal, a translation call or a dependency lookup.
		/// </summary>
		private void addFunctionLinkedString(CFunctionLinkedString a_FunctionLinkedString,IParameter a_parameter,String a_strCurrentTableName,TFunctionType a_functionType,CDependencySource a_source)
		{
			if (!a_FunctionLinkedString.isFunction)
				addLinkedString(a_FunctionLinkedString.linkedString,a_parameter,a_source);
			else
				addFunction(a_FunctionLinkedString.function, a_strCurrentTableName,a_parameter,a_functionType,a_source);
		}
		#region static stuff
		/// <summary>
		/// Overload for values not tied to a parameter; link reads then get -1 as parameter ID.
		/// </summary>
		private void addLinkedString(CLinkedString a_linkedString,CDependencySource a_source)
		{
			addLinkedString(a_linkedString,null,a_source);
		}
		/// <summary>
		/// Writes a value expression, not a resolver object: links become a read from
		/// directDependencies, and strings go through addLString.
		/// </summary>
		private void addLinkedString(CLinkedString a_linkedString,IParameter a_parameter,CDependencySource a_source)
		{
			if (a_linkedString.isLink)
			{
				addLink(a_linkedString.link,a_parameter, a_source);
			}
			else
			{
				addLString(a_linkedString.lstring);
			}
		}
		

		/// <summary>
		/// Invariant texts are compiled in as literals; translatable ones are looked up by their
		/// language string id when the generated code runs.
		/// </summary>
		private void addLString(lstring a_lstring)
		{
			if (a_lstring.isInvariant)
			{
				addString(a_lstring.ToString());
			}
			else
			{
				m_sb.Append("m_database.translateString(" + a_lstring.id + ")");
			}
		}

		/// <summary>
		/// Quotes a text as a C# literal, escaped by toCSString.
		/// </summary>
		private void addString(string a_string)
		{
			m_sb.Append("\"" + toCSString(a_string) + "\"");
		}

		/// <summary>
		/// Emits a read of the link's current value through the class's directDependencies array
		/// and records the link, so endClassForFunctions can later create the matching resolver. -1
		/// is passed when no parameter is given.
		/// </summary>
		private void addLink(CLink a_link, IParameter a_parameter, CDependencySource a_source)
		{
		    int parameterID = -1;
		    if( a_parameter != null )
		    {
		        parameterID = a_parameter.id;
		    }
			// The emitted index is the position this link will get in m_directDependencies.
			// addDirectDependencies later builds the directDependencies array in that same order,
			// so indices match only if the list is not reordered between here and
			// endClassForFunctions.
			m_sb.Append("directDependencies["+m_directDependencies.Count+"].getCurrentValue("+ parameterID + ")");
			m_directDependencies.Add(a_link);
			m_directDependenciesSources.Add(a_source);
		}
		#endregion static stuff
		#region dynamic stuff

		/// <summary>
		/// Name and value pair of raw C# text. Constructors write it as "name = value;", and
		/// parameter tables write it as an object initializer entry "name = value,".
		/// </summary>
		private class CInitConstDefaultProperty
		{
			public string constDefaultPropertyName;
			public string constDefaultPropertyValue;   
		}



		#region parameter
		/// <summary>
		/// Number of parameters generated since the last generateSourceCode call.
		/// </summary>
		public int parameterCount { get; private set; }

		/// <summary>
		/// Number of those parameters that needed their own derived class.
		/// </summary>
		public int paramterTypeCount { get; private set; }
		#endregion //parameter




		/// <summary>
		/// Writes a resolver object, not a value, for a function or linked string into m_sb.
		/// </summary>
		private void addNewObjectFunctionLinkedString(CFunctionLinkedString a_functionLinkedString, CDependencySource a_source)
		{
			addNewObjectFunctionLinkedString(m_sb,a_functionLinkedString,a_source);
		}

		/// <summary>
		/// Function entries become a CFunctionLinkResolver for the first function id, with a
		/// resolver array for the first parameter list; only index 0 of ids and parameterLists is
		/// used here.
		/// </summary>
		private void addNewObjectFunctionLinkedString(StringBuilder a_sb,CFunctionLinkedString a_functionLinkedString,CDependencySource a_source)
		{
			if (a_functionLinkedString.isFunction)
			{
				a_sb.Append("new CFunctionLinkResolver(");
				a_sb.Append(a_functionLinkedString.function.ids[0]);
				a_sb.Append(",");
				addDynamicParameterArray(a_sb,a_functionLinkedString.function.parameterLists[0],a_source);
				a_sb.Append(",m_database)");
				// The source gets the builder right after the resolver text, as in
				// addNewObjectLink and for struct names; the constant int, double, plain string
				// and translated string resolvers skip this.
				a_source.addInitSourceCode(a_sb);
			}
			else
			{
				addNewObjectLinkedString(a_sb,a_functionLinkedString.linkedString,a_source);
			}
		}
		
		private void addNewObjectLinkedString(CLinkedString a_linkedString,CDependencySource a_source)
		{
			addNewObjectLinkedString(m_sb,a_linkedString,a_source);
		}

		/// <summary>
		/// Picks the resolver from the text: link, int, double, plain string or translated string.
		/// Example: "42" gives new CIntLinkResolver(42,m_database) and "abc" gives a
		/// CStringLinkResolver.
		/// </summary>
		private void addNewObjectLinkedString(StringBuilder a_sb,CLinkedString a_linkedString,CDependencySource a_source)
		{
			if (a_linkedString.isLink)
			{
				addNewObjectLink(a_sb,a_linkedString.link,a_source);
			}
			else
			{
				if (a_linkedString.lstring.isInvariant)
				{
					// The double round-trip check formats with the current culture. "2.5" becomes
					// a CDoubleLinkResolver under a culture that writes "." as separator, but
					// stays a string under one that formats it as "2,5"; there "2,5" is the form
					// that passes.
					bool bDoubleParse;
					double fConst;
					// Commas are read as decimal points. The value counts as double only if
					// formatting it gives back the exact source text, so texts like "1.50" stay
					// strings.
					bDoubleParse = double.TryParse(a_linkedString.lstring.ToString().Replace(',','.'),System.Globalization.NumberStyles.Float,System.Globalization.NumberFormatInfo.InvariantInfo,out fConst);
                    //Zusaetzlich checken ob auch wirklich keine information verloren has
					bDoubleParse &= fConst.ToString()==a_linkedString.lstring.ToString();

					int nConst;


					// The & operator evaluates both sides, so the round-trip check also rejects
					// forms like "007" or "+5".
					if (int.TryParse(a_linkedString.lstring.ToString(),out nConst) & (nConst.ToString()==a_linkedString.lstring.ToString()))
					{
						// Example: "7" parses and formats back to "7", so it is emitted as new
						// CIntLinkResolver(7,m_database).
						a_sb.Append("new CIntLinkResolver("+nConst+",m_database)");
					}
					else if (bDoubleParse)
					{
						// The "r" round-trip format in invariant culture keeps every digit and
						// always uses "." in the generated source.
						a_sb.Append("new CDoubleLinkResolver("+fConst.ToString("r",System.Globalization.NumberFormatInfo.InvariantInfo)+",m_database)");
					}
					else
					{
						a_sb.Append("new CStringLinkResolver(\"");
						a_sb.Append(toCSString(a_linkedString.lstring.ToString()));
						a_sb.Append("\",m_database,true)");
						// Struct names are resolved at runtime through the struct table, so they
						// register an init dependency on the source.
						if (a_linkedString.lstring.ToString().StartsWith("STRUCT_"))
						{
							a_source.addInitSourceCode(a_sb);
						}
					}
				}
				else
				{
					// Translated texts keep only their language string id; the resolver looks the
					// text up at runtime.
					a_sb.Append("new CLStringLinkResolver(" + a_linkedString.lstring.id + ",m_database)");
				}
			}
		}

		/// <summary>
		/// Writes a resolver for a user or version column cell: a parameter list becomes one
		/// CLinkListLinkResolver wrapping one resolver per entry, and a single entry becomes its
		/// own resolver.
		/// </summary>
		private void addNewObjectFunctionParameterListLinkedString(CFunctionParameterListLinkedString a_functionParameterLinkedString,CDependencySource a_source)
		{
			if (a_functionParameterLinkedString.isFunctionParameterList)
			{
				m_sb.Append("new CLinkListLinkResolver(new CBaseLinkResolver[]{");
				foreach (CFunctionLinkedString fls in a_functionParameterLinkedString.functionParameterList.parameters)
				{
					addNewObjectFunctionLinkedString(fls,a_source);
					m_sb.Append(",");
				}
				// Assumes at least one parameter. An empty list would cut off the "{" just
				// written.
				m_sb.Length-=1;  //letztes , abschneiden
				m_sb.Append("},m_database)");
			}
			else
			{
				addNewObjectFunctionLinkedString(a_functionParameterLinkedString.functionLinkedString,a_source);
			}
		}
		#region Verweise erstellen

		private void addNewObjectLink(CLink a_link, CDependencySource a_source)
		{
			addNewObjectLink(m_sb,a_link,a_source);
		}

		/// <summary>
		/// Each link target maps to its own resolver class. Parameter targets format their ID
		/// through getParameterID, so hex-saved databases keep hex literals; tree targets write the
		/// raw ID. Example: a PARAMETER link to 12 with column "Min" gives new
		/// CParameterLinkLinkResolver(12,"Min",m_database).
		/// </summary>
		private void addNewObjectLink(StringBuilder a_sb, CLink a_link, CDependencySource a_source)
		{
			switch(a_link.target)
			{
				case CLink.TARGET.PARAMETER:
					a_sb.Append("new CParameterLinkLinkResolver(");
					a_sb.Append(getParameterID(a_link.linkedID));
					a_sb.Append(",\"" + toCSString(a_link.column)+"\",m_database)");
					break;
				case CLink.TARGET.LOCAL_PARAMETER:
					a_sb.Append("new CLocalParameterLinkLinkResolver(");
					a_sb.Append(getParameterID(a_link.linkedID));
					a_sb.Append(",\"" + toCSString(a_link.column)+ "\",m_database)");
					break;
				case CLink.TARGET.GROUP_PARAMETER:
					a_sb.Append("new CGroupParameterLinkLinkResolver(");
					a_sb.Append("\"" + toCSString(a_link.nameInGroup) + "\",");
					a_sb.Append(getParameterID(a_link.linkedID));
					a_sb.Append(",\"" + toCSString(a_link.column)+ "\",m_database)");
					break;
				case CLink.TARGET.TREE:
					a_sb.Append("new CTreeLinkLinkResolver(");
					a_sb.Append(a_link.linkedID);
					a_sb.Append(",\"" + toCSString(a_link.column)+ "\",m_database)");
					break;
				case CLink.TARGET.VERSION:
					a_sb.Append("new CVersionLinkLinkResolver(\"" + toCSString(a_link.column)+ "\",m_database)");
					break;
				case CLink.TARGET.CALLER:
					a_sb.Append("new CCallerLinkLinkResolver(\"" + toCSString(a_link.column)+ "\",m_database)");
					break;
				default:
					throw new Exception("Unbekannter Verweistyp.");
			}
			a_source.addInitSourceCode(a_sb);
		}
		#endregion //Verweise erstellen

		#endregion //dynamic stuff
		#endregion Dependency stuff
		#region private static tool methods

		/// <summary>
		/// Escapes a text for use inside a C# string literal; the caller adds the quotes. Example:
		/// a text holding C:\tmp and a quoted "x" becomes C:\\tmp and \"x\". Only backslash, tab,
		/// CR, LF and the double quote are handled.
		/// </summary>
		internal static string toCSString(string a_strString)
		{
			// Null becomes an empty literal.
			if (a_strString==null)
			{
				return "";
			}
			// Backslashes are escaped first, so the escapes added afterwards are not doubled.
			a_strString=a_strString.Replace("\\","\\\\");
			a_strString=a_strString.Replace("\t","\\t");
			a_strString=a_strString.Replace("\r","\\r");
			a_strString=a_strString.Replace("\n","\\n");
			a_strString=a_strString.Replace("\"","\\\"");
			return a_strString;
		}

		#endregion //private static tool methods


		/// <summary>
		/// Writes an override named a_strName that takes the delayed operations and returns an
		/// IActionResult. For an empty description it writes nothing and returns false, which lets
		/// parameter classes decide whether they need a derived type. A call that itself writes
		/// nothing is replaced by a successful CSimpleActionResult.
		/// </summary>
		private bool addActionFunctionCall(string a_strTableName, IParameter a_parameter, string a_strName, CFunctionDesc a_functionDesc,CDependencySource a_source)
		{
			if (a_functionDesc.isEmpty)
			{
				return false;
			}
			m_sb.AppendLine("public override IActionResult " + a_strName + "(IList<IDelayedOperation> a_delayedOperations)");
			m_sb.AppendLine("{");
			// With several chained calls, each one skips the delayed operations already processed
			// by earlier calls. It stops at the first result that is not OK. A delayed result from
			// a later call gets the skipped operations re-inserted in front, so it holds the full
			// list.
			if (a_functionDesc.multiCallFunctionDesc)
			{
				// A multi-call with one id is emitted like a plain call, through its
				// single-function view.
				if (a_functionDesc.ids.Count==1)
				{
					CFunctionDesc singleDesc=a_functionDesc.getSingleFunctionFromMultiCall(0);
					m_sb.Append("return ");
					if (!addFunction(singleDesc,a_strTableName,a_parameter,TFunctionType.Action,null,a_source,"a_delayedOperations"))
					{
						m_sb.Append("((CSimpleActionResult)true)");
					}
					m_sb.AppendLine(";");
				}
				else
				{
					// In the generated method, ret holds the latest result and nSkip counts the
					// delayed operations already handled by earlier calls.
					m_sb.AppendLine("IActionResult ret;");
					m_sb.AppendLine("int nSkip=0;");
					for (int i=0;i<a_functionDesc.ids.Count;i++)
					{
						CFunctionDesc singleDesc=a_functionDesc.getSingleFunctionFromMultiCall(i);
						m_sb.Append("ret=");
						if (!addFunction(singleDesc,a_strTableName,a_parameter,TFunctionType.Action,null,a_source,
							"a_delayedOperations.Skip(nSkip).ToList().AsReadOnly()"))
						{
							// An empty single call stands in as a successful result.
							m_sb.Append("((CSimpleActionResult)true)");
						}
						m_sb.AppendLine(";");
						// The first call already sees the whole list, so only later calls need the
						// skipped operations put back. Example: with three calls where the first
						// handled 2 operations, the second gets the list from index 2 and, if it
						// returns Delayed, its store gets operations 0 and 1 inserted in front.
						if (i>0)
						{
							m_sb.AppendLine("if (ret.result == TResult.Delayed)");
							m_sb.AppendLine("{");
							m_sb.AppendLine("for (int i=0;i<nSkip;i++) ret.delayedPropertyStore.Insert(i, a_delayedOperations[i]);");
							m_sb.AppendLine("}");
						}
						// The last call's result is returned as it is, whatever its state.
						if (i!=(a_functionDesc.ids.Count-1))
						{
							m_sb.AppendLine("if (ret.result!=TResult.OK) return ret;");
							m_sb.AppendLine("nSkip+=ret.processedDelayedOperationsCount;");
						}
					}
					m_sb.AppendLine("return ret;");
				}
			}
			else
			{
				m_sb.Append("return ");
				if (!addFunction(a_functionDesc,a_strTableName,a_parameter,TFunctionType.Action,null,a_source,"a_delayedOperations"))
				{
					m_sb.Append("((CSimpleActionResult)true)");
				}
				m_sb.AppendLine(";");
			}
			m_sb.AppendLine("}");
			return true;
		}




		/// <summary>
		/// Example: with target assembly "Device" the namespace is the base namespace plus
		/// ".Device". generateSourceCode sets m_strTargetAssembly before emitting, so during
		/// generation the suffix is at least "CompiledDatabase".
		/// </summary>
		private String getNamespace()
		{
			string strNamespace="IXRIRIO.CompiledDatabase";
			if (!string.IsNullOrEmpty(m_strTargetAssembly))
			{
				strNamespace=strNamespace+"."+Path.GetFileNameWithoutExtension(m_strTargetAssembly);
			}
			return strNamespace;
		}


		/// <summary>
		/// Must be set before loadXml, which is where this option is applied.
		/// </summary>
		public bool noTreeCompress { get { return m_bNoTreeCompress; } set { m_bNoTreeCompress = value; } }

		/// <summary>
		/// Must be set before loadXml; a non-empty list there replaces the database's own list,
		/// even when noTreeCompress is also set.
		/// </summary>
		public List<CTreeOptimizeItem> treeOptimizeList { get { return m_TreeOptimizeList; } set { m_TreeOptimizeList = value; } }

		/// <summary>
		/// Records the type once; addCDatabaseClass later emits one property and one constructor
		/// assignment per entry.
		/// </summary>
		private void addNonStaticClassType(Type a_classType)
		{
			if (!m_nonStaticClassTypes.Contains(a_classType))
			{
				m_nonStaticClassTypes.Add(a_classType);
			}
		}

		/// <summary>
		/// Directories searched, in order, for assemblies given by bare name; it starts with this
		/// compiler's own directory, and callers can add more before generation.
		/// </summary>
		public IList<string> assemblyLoadPathes { get; } = new List<string>() {Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)};

		/// <summary>
		/// An empty a_strIncludeIn is replaced by a default for the platform; three platforms share
		/// "IncludeInTV", while the App and DTM platforms use their own columns.
		/// </summary>
		public CCompiler(TargetPlatform a_platform,string a_strIncludeIn="")
		{
			m_platform=a_platform;
			if (string.IsNullOrEmpty(a_strIncludeIn))
			{
				switch(m_platform)
				{
					case TargetPlatform.TROVIS_VIEW:
						a_strIncludeIn="IncludeInTV";
						break;
					case TargetPlatform.TROVIS_VIEW_APP:
						a_strIncludeIn="IncludeInTVA";
						break;
					case TargetPlatform.DTM:
						a_strIncludeIn="IncludeInDTM";
						break;
					case TargetPlatform.TROVIS_VIEW_CORE:
						a_strIncludeIn="IncludeInTV";
						break;
					case TargetPlatform.NET_CORE:
						a_strIncludeIn="IncludeInTV";
						break;
				}
			}
			m_strIncludeIn=a_strIncludeIn;
		}

		/// <summary>
		/// Loads the description and applies the tree options; m_db is replaced, so nothing from an
		/// earlier load remains. Example for the module name: "data/Device.XML" with "/" as
		/// separator becomes "Device".
		/// </summary>
		public void loadXml(string a_strFileName)
		{
			m_db=new CTroDatabase();
			m_db.loadFrom(a_strFileName);
			if (m_bNoTreeCompress)
			{
				m_db._VERSION.treeOptimizeList.Clear();
			}
			if (m_TreeOptimizeList.Count>0)
			{
				m_db._VERSION.treeOptimizeList=m_TreeOptimizeList;
			}
			this.m_strModuleName=a_strFileName;
			// Keeps only the file name after the last directory separator and removes a ".xml" extension
			// case-insensitively.
			if (this.m_strModuleName.IndexOf(Path.DirectorySeparatorChar)>=0)
			{
				this.m_strModuleName=this.m_strModuleName.Substring(this.m_strModuleName.LastIndexOf(Path.DirectorySeparatorChar)+1);
			}
			if (this.m_strModuleName.ToLowerInvariant().EndsWith(".xml"))
			{
				this.m_strModuleName=this.m_strModuleName.Substring(0,this.m_strModuleName.Length-4);
			}
		}

		/// <summary>
		/// Builds the whole source text from m_db. a_strOwnLogicAssemblyNames lists the assemblies
		/// searched for derived base classes, and a_strAssemblyVersion is emitted only for two
		/// platforms. Example: "out/Db.v2.cs" with "/" as separator gives target path "out/" and
		/// assembly "Db.v2", because only the text after the last "." is dropped.
		/// </summary>
		public void generateSourceCode(string a_strSourceCodeFileName,string[] a_strOwnLogicAssemblyNames,string a_strAssemblyVersion)
		{
			if (m_db==null)
			{
				throw new InvalidOperationException();
			}
			m_strSourceCodeFileName="";
			m_strTargetAssembly="";
			m_strOwnLogicAssemblyNames=a_strOwnLogicAssemblyNames;
			this.m_strAssemblies.Clear();
			// The cache goes too, so each assembly and those beside it are referenced again.
			this.m_loadedAssemblies.Clear();

			// The counters restart for each run and can be read by callers afterwards.
			this.parameterCount=0;
			this.paramterTypeCount=0;
			m_strTargetAssembly="CompiledDatabase";
			m_strSourceCodeFileName=a_strSourceCodeFileName;
			m_strTargetPath="";
			// A null file name keeps "CompiledDatabase" as the assembly name and skips writing the
			// file. Otherwise the extension is dropped, and the directory part becomes the output
			// path.
			if (m_strSourceCodeFileName!=null)
			{
				m_strTargetAssembly=m_strSourceCodeFileName;
				if (m_strTargetAssembly.IndexOf(".")>=0)
				{
					m_strTargetAssembly=m_strTargetAssembly.Substring(0,m_strTargetAssembly.LastIndexOf("."));
				}
				if (m_strTargetAssembly.IndexOf(Path.DirectorySeparatorChar)>=0)
				{
					m_strTargetPath=m_strTargetAssembly.Substring(0,m_strTargetAssembly.LastIndexOf(Path.DirectorySeparatorChar)+1);
					m_strTargetAssembly=m_strTargetAssembly.Substring(m_strTargetAssembly.LastIndexOf(Path.DirectorySeparatorChar)+1);
				}
			}
			// Clearing the buffer and the type set makes each call produce a complete, fresh file.
			m_sb.Length=0;
			this.m_nonStaticClassTypes.Clear();
			// The order below matters. createVersionTreeTables renames and replaces tree tables
			// before any class or factory uses their names, and function tables come before
			// CDatabase, which emits the m_nonStaticClassTypes entries recorded while they are
			// written.
			createVersionTreeTables();
			addFileBegin(a_strAssemblyVersion);
			addVersionTableClass();
			addSdcTables();
			addObjectParameterTables();
			addParameterTables();
			addUserTables();
			addDirectoryTable();
			addSeparatorTable();
			addTreeTables();
			addFunctionTables();
			addStructTables();
			addMainTables();
			addLevelTables();
			addMenuTables();
			addCDatabaseClass();
			addFileEnd();
			if (m_strSourceCodeFileName!=null)
			{
				string strNew = m_sb.ToString();
				if (File.Exists(m_strSourceCodeFileName))
				{
					string strOld = File.ReadAllText(m_strSourceCodeFileName);
					// An unchanged file is not rewritten, which keeps its timestamp for
					// incremental builds.
					if (strNew==strOld)
					{
						return;
					}
				}
				// File.CreateText overwrites any existing file with the new text.
				StreamWriter sw=File.CreateText(m_strSourceCodeFileName);
				sw.Write(m_sb.ToString());
				sw.Close();
			}
		}	


		/// <summary>
		/// Returns the full name of the first public class in the logic assemblies that derives, at
		/// any depth, from the named base, or the base class name itself. Example: a class
		/// Custom.MyTable deriving from CBaseMainTable makes every generated main table derive from
		/// Custom.MyTable.
		/// </summary>
		private String getUsableBaseClass(String a_strBaseClassTypeName)
		{
			string name = "IXRIRIO.CoreDatabaseLogic." + a_strBaseClassTypeName;
			foreach (string strAssemblyName in m_strOwnLogicAssemblyNames)
			{
			    Type[] types=null;
				if (m_cachedTypes.ContainsKey(strAssemblyName))
				{
                    types = m_cachedTypes[strAssemblyName];
				}
				else
				{
					// Each assembly is loaded once per name; its type list is then cached in
					// m_cachedTypes for later base class lookups.
					Assembly assembly=getAssemblyForReflection(strAssemblyName, false);
				    // load types as array of  type (some types may not be loadable as well)
				    try
				    {
				        types = assembly.GetTypes();
				    }
				    catch (ReflectionTypeLoadException e)
				    {
				        types = e.Types;
				    }

                    m_cachedTypes.Add(strAssemblyName,types);
				}

			    // A ReflectionTypeLoadException leaves null entries for types that could not be
			    // loaded, so those are skipped.
			    foreach (Type t in types.Where(t => t != null))
				{
					if (t.IsClass)
					{
						if (t.IsPublic)
						{
							Type superType=t;
							// Walks the whole base chain. The first public class deriving from the
							// requested base replaces it, and its assembly becomes a compile
							// reference. Without a match, the base class itself is used.
							while (superType.BaseType!=null)
							{
								if (superType.BaseType.FullName==name)
								{
									if (!this.m_strAssemblies.Contains(superType.Assembly.Location))
									{
										this.m_strAssemblies.Add(superType.Assembly.Location);
									}
									return t.FullName;
								}
								superType=superType.BaseType;
							}
						}
					}
				}
			}
			return name;
		}


		/// <summary>
		/// Returns the live buffer, so changes made through it also change what compileToFile
		/// compiles.
		/// </summary>
		public StringBuilder getSourceCode()
		{
			return m_sb;
		}
		/// <summary>
		/// Needs a preceding generateSourceCode, because the buffer must not be empty. Parses the
		/// text, collects references, and emits the DLL (plus a PDB when a_bDebugInfo is set) under
		/// m_strTargetPath with the target assembly name; errors throw CCompileErrorException
		/// carrying the generated source.
		/// </summary>
		public void compileToFile(bool a_bDebugInfo)
		{
			if (this.m_sb.Length==0)
			{
				throw new InvalidOperationException();
			}
			Stopwatch sw=new Stopwatch();
			sw.Start();
			// The source file name is attached to the tree so diagnostics name it; it is null when
			// no file was requested.
			Microsoft.CodeAnalysis.SyntaxTree tree=Microsoft.CodeAnalysis.CSharp.SyntaxFactory.ParseSyntaxTree(m_sb.ToString(),null,m_strSourceCodeFileName,Encoding.UTF8);
			IEnumerable<Microsoft.CodeAnalysis.Diagnostic> warnings=tree.GetDiagnostics();
			// Syntax errors are reported before references are collected or anything is emitted.
			if (warnings.Any(p=>p.IsWarningAsError||p.Severity==Microsoft.CodeAnalysis.DiagnosticSeverity.Error))
			{
				throw new CCompileErrorException(m_sb.ToString(),warnings);
			}

			// For TROVIS_VIEW_CORE, the runtime's System*.dll files and the listed libraries are
			// referenced. Each is looked up in the runtime directory (and its Facades folder) first and then next to this
			// assembly, and missing ones are skipped.
			if (m_platform==TargetPlatform.TROVIS_VIEW_CORE)
			{
				string strRuntimePath = System.IO.Path.GetDirectoryName(typeof(System.Object).GetTypeInfo().Assembly.Location);
				string strRunningAssemblyPath = Path.GetDirectoryName(this.GetType().Assembly.Location);
				List<string> strAssemblies = Directory.GetFiles(strRuntimePath, "System*.dll").ToList();
				strAssemblies.Add("StandardCoreDatabaseLogic.dll");
				strAssemblies.Add("StandardCoreObjects.dll");
				strAssemblies.Add("mscorlib.dll");
				strAssemblies.Add("netstandard.dll");
				foreach(string strAsm in strAssemblies)
				{
					if (System.IO.File.Exists(Path.Combine(strRuntimePath,strAsm)))
					{
						this.m_strAssemblies.Add(Path.Combine(strRuntimePath,strAsm));
					}
					else if (File.Exists(Path.Combine(strRuntimePath,"Facades",strAsm)))
					{
						// Mono keeps facades such as netstandard.dll in the Facades folder.
						this.m_strAssemblies.Add(Path.Combine(strRuntimePath,"Facades",strAsm));
					}
					else if (File.Exists(Path.Combine(strRunningAssemblyPath,strAsm)))
					{
						this.m_strAssemblies.Add(Path.Combine(strRunningAssemblyPath,strAsm));
					}
				}
			}
			else
			{
				// Outside the core platform, the four framework libraries come from the runtime
				// directory, falling back to its Facades folder, and the two logic libraries come
				// from this compiler's directory.
				string strRuntimePath = System.IO.Path.GetDirectoryName(typeof(System.Object).Assembly.Location);
				foreach (string strAsm in new string[]{"mscorlib.dll","System.dll","System.Core.dll","netstandard.dll"})
				{
					// Mono keeps facades such as netstandard.dll in the Facades folder of the runtime.
					string strFile=Path.Combine(strRuntimePath,strAsm);
					m_strAssemblies.Add(File.Exists(strFile)?strFile:Path.Combine(strRuntimePath,"Facades",strAsm));
				}
				strRuntimePath = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);
				m_strAssemblies.Add(Path.Combine(strRuntimePath,"StandardCoreDatabaseLogic.dll"));
				m_strAssemblies.Add(Path.Combine(strRuntimePath,"StandardCoreObjects.dll"));
			}

			IEnumerable<Microsoft.CodeAnalysis.PortableExecutableReference> references=m_strAssemblies.Select(strAssembly=>Microsoft.CodeAnalysis.MetadataReference.CreateFromFile(strAssembly));

			// The compilation is named after the target assembly and built as a library; debug
			// info selects the Debug optimization level and a PDB next to the DLL.
			Microsoft.CodeAnalysis.Emit.EmitResult result = Microsoft.CodeAnalysis.CSharp.CSharpCompilation.Create(
				m_strTargetAssembly,
				new[] { tree },
				references,
				new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.DynamicallyLinkedLibrary,optimizationLevel:a_bDebugInfo?Microsoft.CodeAnalysis.OptimizationLevel.Debug:Microsoft.CodeAnalysis.OptimizationLevel.Release))
				.Emit(m_strTargetPath+m_strTargetAssembly+".dll",(a_bDebugInfo?m_strTargetPath+m_strTargetAssembly+".pdb":null));

			// Only errors and warnings treated as errors are passed on; plain warnings do not fail
			// the build.
			if(!result.Success)
			{
                IEnumerable<Microsoft.CodeAnalysis.Diagnostic> failures = result.Diagnostics.Where(diagnostic =>diagnostic.IsWarningAsError|| diagnostic.Severity == Microsoft.CodeAnalysis.DiagnosticSeverity.Error);
				throw new CCompileErrorException(m_sb.ToString(),failures);
			}
			sw.Stop();
		}

		/// <summary>
		/// Writes the using directives and opens the namespace that addFileEnd closes; the version
		/// attribute is written only for two platforms, so a_strAssemblyVersion has no effect for
		/// the others.
		/// </summary>
		private void addFileBegin(string a_strAssemblyVersion)
		{
			m_sb.AppendLine("using System;");
			m_sb.AppendLine("using System.Collections.Generic;");
			m_sb.AppendLine("using System.Linq;");
			m_sb.AppendLine("using IXRIRIO.CoreDatabaseLogic;");
			m_sb.AppendLine("using IXRIRIO.CoreDatabaseLogic.LinkResolver;");
			m_sb.AppendLine("using IXRIRIO.CoreObjects;");
            if  (m_platform == TargetPlatform.TROVIS_VIEW
                || m_platform == TargetPlatform.DTM)
            { 
                m_sb.AppendLine("[assembly: System.Reflection.AssemblyVersion(\"" + a_strAssemblyVersion + "\")]");
            }
			m_sb.AppendLine("namespace "+getNamespace());
			m_sb.AppendLine("{");
		}
		private void addFileEnd()
		{
			m_sb.AppendLine("} //end Namespace "+getNamespace());
		}


		/// <summary>
		/// Emits CDatabase, which registers every generated table and creates one instance per
		/// recorded non-static logic class. Example: type A.B.Logic becomes property _ABLogic.
		/// </summary>
		private void addCDatabaseClass()
		{
			m_sb.AppendLine("public class CDatabase:"+getUsableBaseClass("CBaseDatabase"));
			m_sb.AppendLine("{");
            foreach(var cls in this.m_nonStaticClassTypes)
            {
                // The property name is the full type name without dots, matching the name used
                // when function calls are generated.
                m_sb.AppendLine("public " + cls.FullName + " _" + cls.FullName.Replace(".", "") + "{private set;get;}");
            }
            m_sb.AppendLine();
			m_sb.AppendLine("public CDatabase()");
			m_sb.AppendLine("{");
			// The database version goes in as text that the generated code parses with
			// System.Version.
			m_sb.AppendLine("m_databaseVersion=new Version(\""+m_db._STATIC.databaseVersion.ToString()+"\");");
			m_sb.AppendLine("m_userTables=new Dictionary<string,CBaseUserTable>("+m_db._VERSION.UserTables.Count+");");
			// The dictionary capacity counts all user tables, including the "*" ones that get no
			// class.
			foreach (CUserTable ut in m_db._VERSION.UserTables)
			{
				// User tables whose name starts with "*" get no class and are not registered.
				if (!ut.name.StartsWith("*"))
				{
				    m_sb.Append("m_userTables.Add(\"");
					m_sb.Append(ut.name);
				    m_sb.AppendLine("\",new C" + ut.name + "UserTable(this));");
				}
			}

			m_sb.AppendLine("m_structTables=new Dictionary<string,CBaseStructTable>("+m_db._VERSION.StructTables.Count+");");
			// Struct tables are registered by name, with the class names that addStructTable
			// writes.
			foreach (CStructTable st in m_db._VERSION.StructTables)
			{
			    m_sb.Append("m_structTables.Add(\"");
                m_sb.Append( st.name);
			    m_sb.AppendLine("\",new C" + st.name + "(this));");
            }
			m_sb.AppendLine("m_directoryTable=new CDirectoryTable(this);");
			m_sb.AppendLine("m_separatorTable=new CSeparatorTable(this);");
			m_sb.AppendLine("m_versionTable=new CVersionTable(this);");
		    // Instances of the logic classes are created after all tables are set up in the
		    // generated constructor.
		    foreach (Type cls in this.m_nonStaticClassTypes)
		    {
		        ConstructorInfo[] ctorInfos=cls.GetConstructors();
		        // Only public constructors with no parameter or one database-like parameter are
		        // used. A parameterless constructor ends the search. Several matching
		        // one-parameter constructors would each emit an assignment.
		        foreach (ConstructorInfo ci in ctorInfos)
		        {
		            if (ci.IsPublic)
		            {
		                ParameterInfo[] param=ci.GetParameters();
		                if (param.Length<=1)
		                {
		                    if (param.Length==1)
		                    {
		                        string strParamTypeName=param[0].ParameterType.FullName;
		                        if (
		                            strParamTypeName=="IXRIRIO.CoreObjects.IBaseDatabase"||
		                            strParamTypeName=="IXRIRIO.CoreObjects.IApplicationInfo"||
		                            strParamTypeName=="IXRIRIO.CoreObjects.CBaseDatabase")
		                        {
                                    m_sb.AppendLine(" _" + cls.FullName.Replace(".", "") + "= new " + cls.FullName + "(this);");
		                        }
		                    }
		                    else
		                    {
                                m_sb.AppendLine(" _" + cls.FullName.Replace(".", "") + "= new " + cls.FullName + "();");
		                        break;
		                    }
		                }
		            }
		        }
		    }
			m_sb.AppendLine("}//end Construktor of CDatabase");
			m_sb.AppendLine();
			m_sb.AppendLine("public override string moduleName");
			m_sb.AppendLine("{");
			// The module name is escaped, because it comes from the file name.
			m_sb.AppendLine("get{ return \""+toCSString(m_strModuleName)+"\";}");
			m_sb.AppendLine("}");
			m_sb.AppendLine("}//end CDatabase"+Environment.NewLine);
		}

		/// <summary>
		/// Writes the directory table in two passes over the same entries: registrations of
		/// CDirectory&lt;id&gt; instances in the constructor, then one nested class per entry.
		/// Example: entry 3 gives m_rows.Add(3,new CDirectory3(m_database)).
		/// </summary>
		private void addDirectoryTable()
		{
			m_sb.AppendLine("public class CDirectoryTable:"+getUsableBaseClass("CBaseDirectoryTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public CDirectoryTable(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("m_rows=new Dictionary<int,IBaseDirectory>("+m_db._DIRECTORY.directoryEntries.Count+");");
			foreach (CDirectoryEntry de in m_db._DIRECTORY.directoryEntries.Values)
			{
				m_sb.Append("m_rows.Add(");
                m_sb.Append(de.id);
                m_sb.Append(",");
                m_sb.Append("new CDirectory");
                m_sb.Append(de.id);
                m_sb.AppendLine("(m_database));");
			}
			m_sb.AppendLine("}");
			foreach (CDirectoryEntry de in m_db._DIRECTORY.directoryEntries.Values)
			{
				addDirectory(de);
			}
			m_sb.AppendLine("} //end CDirectroyTable");
		}

		/// <summary>
		/// Each directory class opens its own collection scope with beginNewClassForFunctions and
		/// closes it with endClassForFunctions inside its constructor. Function calls use
		/// "_DIRECTORY", which addFunction accepts in every version.
		/// </summary>
		private void addDirectory(CDirectoryEntry a_dir)
		{
			beginNewClassForFunctions();
			m_sb.Append("private class CDirectory");
            m_sb.Append(a_dir.id);
			m_sb.AppendLine(":"+getUsableBaseClass("CBaseDirectory"));
			m_sb.AppendLine("{");


			m_sb.AppendLine("public override string name");
			m_sb.AppendLine("{");
            m_sb.Append("get{return ");
			addLinkedString(a_dir.name, (CDependencySource)"Name");
			m_sb.AppendLine(";}");
			m_sb.AppendLine("}");

			addActionFunctionCall("_DIRECTORY",null,"preRead",a_dir.preRead,(CDependencySource)"PreRead");
		    addActionFunctionCall("_DIRECTORY", null, "preWrite", a_dir.preWrite, (CDependencySource)"PreWrite");
		    addActionFunctionCall("_DIRECTORY", null, "preEdit", a_dir.preEdit, (CDependencySource)"PreEdit");
		    addActionFunctionCall("_DIRECTORY", null, "postRead", a_dir.postRead, (CDependencySource)"PostRead");
		    addActionFunctionCall("_DIRECTORY", null, "postWrite", a_dir.postWrite, (CDependencySource)"PostWrite");
		    addActionFunctionCall("_DIRECTORY", null, "postEdit", a_dir.postEdit, (CDependencySource)"PostEdit");

			if (!a_dir.view.isEmpty)
			{
				m_sb.AppendLine("public override void view()");
				m_sb.AppendLine("{");
				// The return value is ignored; if nothing is written, the generated body is only
				// an empty statement.
				this.addFunction(a_dir.view, "_DIRECTORY",null,TFunctionType.Draw,(CDependencySource)"View");
				m_sb.AppendLine(";");
				m_sb.AppendLine("}");
			}

            addActionFunctionCall("_DIRECTORY", null, "cyclicAction", a_dir.cyclicAction, (CDependencySource)"cyclicAction");

			// 10 is left to the base class, so only other cycle times get an override.
			if (a_dir.cyclicTime!=10)
			{
				m_sb.AppendLine("public override int cyclicTime");
				m_sb.AppendLine("{");
				m_sb.Append("get{return ");
				m_sb.Append(a_dir.cyclicTime);
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
			}
			if (!string.IsNullOrEmpty(a_dir.SIF_DLL))
			{
				addSIFFunctions(a_dir);
			}

			m_sb.Append("public CDirectory");
            m_sb.Append(a_dir.id);
			m_sb.AppendLine("(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			// Flags and the collected initializers go into the constructor, after every member
			// that may have recorded a call or link.
			setDirectoryFlags(a_dir);
			endClassForFunctions();
			// SIF parameter arrays are set after endClassForFunctions, so they are not part of the
			// function parameter collection of this class.
			if (!string.IsNullOrEmpty(a_dir.SIF_DLL))
			{
				initSIFMembers(a_dir);
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("}//end CDirectory Eintrag");
		}

		/// <summary>
		/// Assigns the five SIF parameter arrays as resolver arrays written inline into the
		/// constructor.
		/// </summary>
		private void initSIFMembers(CDirectoryEntry a_dir)
		{
			m_sb.Append("m_SIFCreateParams=");
			addDynamicParameterArray(a_dir.SIF_Create, (CDependencySource)"SIF_Create");
			m_sb.AppendLine(";");
			m_sb.Append("m_SIFUpdateFromSIFParams=");
			addDynamicParameterArray(a_dir.SIF_UpdateFromSIF, (CDependencySource)"SIF_UpdateFromSIF");
			m_sb.AppendLine(";");
			m_sb.Append("m_SIFUpdateToSIFParams=");
			addDynamicParameterArray(a_dir.SIF_UpdateToSIF, (CDependencySource)"SIF_UpdateToSIF");
			m_sb.AppendLine(";");
			m_sb.Append("m_SIFReadParams=");
			addDynamicParameterArray(a_dir.SIF_Read, (CDependencySource)"SIF_Read");
			m_sb.AppendLine(";");
			m_sb.Append("m_SIFWriteParams=");
			addDynamicParameterArray(a_dir.SIF_Write, (CDependencySource)"SIF_Write");
			m_sb.AppendLine(";");
		}
		/// <summary>
		/// Example: "SifLib,My.Ns.SifClass" gives assembly "SifLib" and class "My.Ns.SifClass"; any
		/// parts after the second are ignored.
		/// </summary>
		private void addSIFFunctions(CDirectoryEntry a_dir)
		{
			// SIF_DLL is expected as "assembly,class". A value without a comma throws
			// IndexOutOfRangeException at index 1.
			string[] strSIFAssemblyAndClassName=a_dir.SIF_DLL.Split(',');
			m_sb.AppendLine("public override string SIFAssemblyName");
			m_sb.AppendLine("{");
			m_sb.AppendLine("get{ return \""+toCSString(strSIFAssemblyAndClassName[0])+"\";}");
			m_sb.AppendLine("}");
			m_sb.AppendLine("public override string SIFClassName");
			m_sb.AppendLine("{");
			m_sb.AppendLine("get{ return \""+toCSString(strSIFAssemblyAndClassName[1])+"\";}");
			m_sb.AppendLine("}");
		}


		/// <summary>
		/// Bit values combined with "|" and emitted as an int cast; the shared bits have the same
		/// values as in TParameterFlags.
		/// </summary>
		private enum TDirectoryFlags : int
		{
			None=0x00000,
			Visible=0x00008,
			Locked=0x00010,
			Read=0x00020,
			Write=0x00040,
			Individual=0x00400
		}

		/// <summary>
		/// Used only through their summed int value in generated code, e.g. Visible|Read gives 40;
		/// the members are not listed in value order.
		/// </summary>
		[Flags]
		private enum TParameterFlags : int
		{
			None=0x00000,
			Invalid=0x00001,
			Modified=0x00002,
			LowerLimit=0x00004,
			UpperLimit=0x04000,
			Visible=0x00008,
			Locked=0x00010,
			Read=0x00020,
			Write=0x00040,
			Status=0x00080,
			Execute=0x00100,
			Communication=0x40000,
			KeepUnchangedByLoadingDefault=0x80000,
			Action=0x800000,
			Info=0x1000000,
			Direct=0x2000000
		}


		/// <summary>
		/// Example: a readable, writable entry gives 8+32+64=104 and emits
		/// m_defaultFlags=(TDirectoryFlags)104;.
		/// </summary>
		private void setDirectoryFlags(CDirectoryEntry a_directory)
		{
			// Directories are always visible. Read, write and individual come from the entry's
			// state.
			TDirectoryFlags df=0;
			df|=TDirectoryFlags.Visible;
			if (a_directory.state.individual)
			{
				df|=TDirectoryFlags.Individual;
			}
			if (a_directory.state.read)
			{
				df|=TDirectoryFlags.Read;
			}
			if (a_directory.state.write)
			{
				df|=TDirectoryFlags.Write;
			}
			m_sb.AppendLine("m_defaultFlags=(TDirectoryFlags)"+((int)df)+";");
		}


		/// <summary>
		/// Overload without implicit parameters (null) and without extra arguments.
		/// </summary>
		private bool addFunction(CFunctionDesc a_functionDesc,String a_strCurrentTableName,IParameter a_parameter,TFunctionType a_functionType,CDependencySource a_source)
		{
			return addFunction(a_functionDesc,a_strCurrentTableName,a_parameter,a_functionType,null,a_source,"");
		}

		/// <summary>
		/// Overload with implicit parameters but no extra arguments.
		/// </summary>
		private bool addFunction(CFunctionDesc a_functionDesc,String a_strCurrentTableName,IParameter a_parameter,TFunctionType a_functionType,String a_strImplizitParamsArray,CDependencySource a_source)
		{
			return addFunction(a_functionDesc,a_strCurrentTableName,a_parameter,a_functionType,a_strImplizitParamsArray,a_source,"");
		}

		/// <summary>
		/// Writes a call expression for a function description and returns whether anything was
		/// written. It emits a direct method call when all versions use the same method, and a
		/// runtime dispatch through the current function table otherwise. a_strImplizitParamsArray
		/// names a generated variable or is null, and a_strAdditionalParamertersString is appended
		/// as extra arguments.
		/// </summary>
		private bool addFunction(CFunctionDesc a_functionDesc,String a_strCurrentTableName,IParameter a_parameter,TFunctionType a_functionType, String a_strImplizitParamsArray,CDependencySource a_source,String a_strAdditionalParamertersString)
		{
			List<CFunctionCall> lFunctionCall=new List<CFunctionCall>();
			// Collects the function from every version whose tables include the current table.
			// "_DIRECTORY" matches every version.
			for (int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
			{
				CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
				bool bIsTable=false;
				// Only the MAIN, PARAMETER, TREE and, when present, MENU table names are compared;
				// any other table name matches only through the "_DIRECTORY" rule.
				bIsTable|=(vts.MAIN.name==a_strCurrentTableName);
				bIsTable|=(vts.PARAMETER.name==a_strCurrentTableName);
				bIsTable|=(vts.TREE.name==a_strCurrentTableName);
				if (vts.MENU!=null)
				{
					bIsTable|=(vts.MENU.name==a_strCurrentTableName);
				}
				bIsTable|=("_DIRECTORY"==a_strCurrentTableName);
				if ((bIsTable)&& vts.FUNCTION.functions.ContainsKey(a_functionDesc.ids[0]))
				{
					lFunctionCall.Add(new CFunctionCall(a_functionDesc,vts.FUNCTION,a_functionType,this.m_strTargetAssembly));
				}
			}
			// The function must be found in at least one version that uses the table.
			if (lFunctionCall.Count==0)
			{
				throw new MissingMethodException("Methode "+a_functionDesc.ids[0]+" wurde nicht gefunden. Bitte überprüfen Sie die Existenz der Methode und vergewissern Sie sich auch dass die Tabelle " + a_strCurrentTableName + " in mind. einer Version verwendet wird.");
			}
			// bVersionInvariant: every version calls the same assembly and function, so a direct
			// call is possible. bVersionInvariantJustLink also needs equal parameter lists, and
			// only then are the per-version parameters used instead of those of the first
			// description.
			bool bVersionInvariant=true;
			bool bVersionInvariantJustLink=true;
			// Neighbouring versions are compared pairwise; a single version leaves both flags
			// true.
			for (int i=0;i<lFunctionCall.Count-1;i++)
			{
				if (!(lFunctionCall[i].Equals(lFunctionCall[i+1])))
				{
					bVersionInvariantJustLink=false;
				}
				if (!(lFunctionCall[i].equalFunctionCall(lFunctionCall[i+1])))
				{
					bVersionInvariant=false;
				}
			}
			if (bVersionInvariant)
			{
				return addDirectFunctionCall(lFunctionCall[0],a_functionDesc,a_parameter,bVersionInvariantJustLink,a_functionType,a_strImplizitParamsArray,a_source,a_strAdditionalParamertersString);
			}
			else
			{
				// The dispatch always writes a call, so true is returned.
				addIndirectFunctionCall(a_functionDesc,a_parameter,a_functionType,a_strImplizitParamsArray,a_source,a_strAdditionalParamertersString);
				return true;
			}
		}

		/// <summary>
		/// Emits a direct call to the resolved method. Returns false when the function has no name,
		/// and throws NotSupportedException for functions not in an external assembly. For
		/// conversions the method name gets a suffix: Ns.Cls.Scale becomes Ns.Cls.ScaleToProcessed
		/// for ConvertIn and Ns.Cls.ScaleToRaw for ConvertOut.
		/// </summary>
		private bool addDirectFunctionCall(CFunctionCall a_functionCall,CFunctionDesc a_functionDesc,IParameter a_parameter,bool a_bVersionInvariant,TFunctionType a_functionType, String a_strImplizitParamsArray,CDependencySource a_source,String a_strAdditionalParamertersString)
		{
			if (a_functionCall.isEmpty)
			{
				return false;
			}
			if (!a_functionCall.isExternalAssembly)
			{
				throw new NotSupportedException();
			}
			else
			{
				String strFunctionName=a_functionCall.functionName;
				if (a_functionType==TFunctionType.ConvertIn)
				{
					strFunctionName+="ToProcessed";
				}
				if (a_functionType==TFunctionType.ConvertOut)
				{
					strFunctionName+="ToRaw";
				}

				// A missing method is not fatal at build time. The call compiles to code that
				// throws NotImplementedException when it runs.
				MethodInfo mi=getFunctionMethodInfo(a_functionCall.assemblyName,strFunctionName);
				if (mi==null)
				{
					switch (a_functionType)
					{
						case TFunctionType.Edit :
							m_sb.Append("new Func<IEditActionResult>(()=>{throw new NotImplementedException(\"Method " + a_functionCall.functionName + " is missing.\");}).Invoke()");
							break;
						case TFunctionType.Action :
							m_sb.Append("new Func<IActionResult>(()=>{throw new NotImplementedException(\"Method " + a_functionCall.functionName + " is missing.\");}).Invoke()");
							break;
						case TFunctionType.Bool :
							m_sb.Append("new Func<bool>(()=>{throw new NotImplementedException(\"Method " + a_functionCall.functionName + " is missing.\");}).Invoke()");
							break;
						case TFunctionType.ConvertIn :
							m_sb.Append("new Func<TConvertInResult>(()=>{throw new NotImplementedException(\"Method " + a_functionCall.functionName + " is missing.\");}).Invoke()");
							break;
						case TFunctionType.ConvertOut :
							m_sb.Append("new Func<string>(()=>{throw new NotImplementedException(\"Method " + a_functionCall.functionName + " is missing.\");}).Invoke()");
							break;
						case TFunctionType.ReturnOne :
							m_sb.Append("new Func<string>(()=>{throw new NotImplementedException(\"Method " + a_functionCall.functionName + " is missing.\");}).Invoke()");
							break;
						case TFunctionType.Draw :
							m_sb.Append("new Action(()=>{throw new NotImplementedException(\"Method " + a_functionCall.functionName + " is missing.\");}).Invoke()");
							break;
						default:
							throw new NotImplementedException();
					}
				}
				else
				{
					// Instance methods are reached through the CDatabase property named after the
					// declaring type without dots, the name that addCDatabaseClass gives it.
					if (!mi.IsStatic)
					{
						m_sb.Append("((CDatabase)m_database)._"+mi.DeclaringType.FullName.Replace(".","")+"."+mi.Name);
					}
					else
					{
						m_sb.Append(mi.DeclaringType.FullName + "." + mi.Name);
					}
					m_sb.Append("(");
					bool bDynamicArray=true;
					CFunctionParameterList actualFunctionDesc;
					// a_bVersionInvariant receives the caller's stricter equal-parameters flag
					// here.
					if (a_bVersionInvariant)
					{
						actualFunctionDesc = a_functionCall.parameters;
					}
					else
					{
						actualFunctionDesc = a_functionDesc.parameterLists[0];
					}
					// Parameters can be passed as a static constant array only if the call is the
					// same in every version and there are no implicit parameters. Any function,
					// link, translated string or struct reference forces the dynamic list.
					if ((a_bVersionInvariant&&a_strImplizitParamsArray==null))
					{
						bDynamicArray=false;
						foreach(CFunctionLinkedString fls in actualFunctionDesc.parameters)
						{
							if (fls.isFunction)
							{
								bDynamicArray=true;
								break;
							}
							if(fls.linkedString.isLink)
							{
								bDynamicArray=true;
								break;
							}
							if (!fls.linkedString.lstring.isInvariant)
							{
								bDynamicArray=true;
								break;
							}
							if (fls.linkedString.lstring.ToString().StartsWith("STRUCT_"))
							{
								bDynamicArray=true;
								break;
							}
						}
					}
					// buildParamList gets the function id, an index into functionCallParameters or
					// null, the parameter ID or -1, and the implicit array or null.
					if (bDynamicArray)
					{
						m_sb.Append("m_database.currentFunctionTable.buildParamList("+a_functionDesc.ids[0]+",");
						addFunctionCallParameters(a_functionDesc.ids[0],actualFunctionDesc,a_source);
						m_sb.Append(",");
						if (a_parameter==null)
						{
							m_sb.Append("-1");
						}
						else
						{
							m_sb.Append(getParameterID(a_parameter));
						}
						m_sb.Append(",");
						if (a_strImplizitParamsArray!=null)
						{
							m_sb.Append(a_strImplizitParamsArray);
						}
						else
						{
							m_sb.Append("null");
						}
						m_sb.Append(")");
					}
					else
					{
						// All parameters are plain constants here, so a fixed array of constant
						// tree items is written inline.
						this.addStaticParameterArray(actualFunctionDesc);
					}
					// Every direct call passes m_database after the parameters, followed by any
					// extra arguments such as a_delayedOperations.
					m_sb.Append(",m_database");
					if (!string.IsNullOrEmpty(a_strAdditionalParamertersString))
					{
						m_sb.Append(",");
						m_sb.Append(a_strAdditionalParamertersString);
					}	
					m_sb.Append(")");
				}
			}
			return true;
		}

		/// <summary>
		/// Replaces a constant "STRUCT_" name with the items of that struct table, recursing into
		/// nested struct names, and appends every other entry unchanged. Throws when no struct
		/// table has that name.
		/// </summary>
		private void resolveAndAddLink(CFunctionLinkedString a_functionLinkedString,CFunctionParameterList a_newList)
		{
			if ((!a_functionLinkedString.isFunction)&&(!a_functionLinkedString.linkedString.isLink)&&(a_functionLinkedString.linkedString.lstring.isInvariant)&&(a_functionLinkedString.linkedString.lstring.ToString().StartsWith("STRUCT_")))
			{
				CStructTable st=null;
				foreach(CStructTable stab in m_db._VERSION.StructTables)
				{
					if (stab.name==a_functionLinkedString.linkedString.lstring.ToString())
					{
						st=stab;
						break;
					}
				}
				if (st==null)
				{
					throw new Exception("Struktur "+a_functionLinkedString.linkedString.lstring.ToString()+" konnte nicht gefunden werden.");
				}
				foreach (CFunctionLinkedString fls in st.items.parameters)
				{
					resolveAndAddLink(fls,a_newList);
				}
			}
			else
			{
				a_newList.parameters.Add(a_functionLinkedString);
			}
		}

		/// <summary>
		/// Emits a runtime dispatch by function id through the current function table, choosing the
		/// dispatch method by function type. Arguments: id, parameter index or null, parameter ID
		/// (plain decimal, -1 without parameter), implicit array or null, then optional extras.
		/// </summary>
		private void addIndirectFunctionCall(CFunctionDesc a_functionDesc,IParameter a_parameter,TFunctionType a_functionType, String a_strImplizitParamsArray,CDependencySource a_source,String a_strAdditionalParamertersString)
		{
			switch (a_functionType)
			{
				case TFunctionType.Action:
					m_sb.Append("m_database.currentFunctionTable.dispatchActionCall(");
					break;
				case TFunctionType.Bool:
					m_sb.Append("m_database.currentFunctionTable.dispatchBoolCall(");
					break;
				case TFunctionType.Edit:
					m_sb.Append("m_database.currentFunctionTable.dispatchEditReturnCall(");
					break;
				case TFunctionType.ReturnOne:
					m_sb.Append("m_database.currentFunctionTable.dispatchReturnOneCall(");
					break;
				case TFunctionType.Draw:
					m_sb.Append("m_database.currentFunctionTable.dispatchViewCall(");
					break;
				case TFunctionType.ConvertIn:
					m_sb.Append("m_database.currentFunctionTable.dispatchConvertInCall(");
					break;
				case TFunctionType.ConvertOut:
					m_sb.Append("m_database.currentFunctionTable.dispatchConvertOutCall(");
					break;
				default:
					throw new NotSupportedException();
			}
			
			m_sb.Append(a_functionDesc.ids[0]);
			m_sb.Append(",");
			addFunctionCallParameters(a_functionDesc.ids[0],a_functionDesc.parameterLists[0],a_source);
			m_sb.Append(",");
		    int parameterID = -1;
		    if( a_parameter != null )
		    {
		        parameterID = a_parameter.id;
		    }
            m_sb.Append(parameterID);
			m_sb.Append(",");
			if (a_strImplizitParamsArray!=null)
			{
				m_sb.Append(a_strImplizitParamsArray);
			}
			else
			{
				m_sb.Append("null");
			}
			if (!string.IsNullOrEmpty(a_strAdditionalParamertersString))
			{
				m_sb.Append(",");
				m_sb.Append(a_strAdditionalParamertersString);
			}	
			m_sb.Append(")");
		}

		/// <summary>
		/// The given strings are C# expressions inserted verbatim, not literals. Example:
		/// {"a_strRawValue"} gives new CBaseLinkResolver[]{new
		/// CStringLinkResolver(a_strRawValue,m_database,false)}.
		/// </summary>
		private void addImplizitParametersAsLinkResolver(string[] a_strImplizipStrParams)
		{
			m_sb.Append("new CBaseLinkResolver[]{");
			foreach (string strImplizImplizitt in a_strImplizipStrParams)
			{
				m_sb.Append("new CStringLinkResolver(");
				m_sb.Append(strImplizImplizitt);
				m_sb.Append(",");
				m_sb.Append("m_database,false),");
			}
			if (a_strImplizipStrParams.Length!=0)
			{
				m_sb.Length--;
			}
			m_sb.Append("}");
		}
		/// <summary>
		/// Only reached when every parameter is a constant invariant string, so
		/// linkedString.lstring can be read directly. Each value is typed by trying int, then
		/// CMathHelper.tryParseDouble, then string, and numbers are copied as source text. Example:
		/// {"5","x"} gives new ITreeItem[]{new TConstIntITreeItem(5),new
		/// TConstStringITreeItem("x")}.
		/// </summary>
		private void addStaticParameterArray(CFunctionParameterList a_functionParameterList)
		{
			m_sb.Append("new ITreeItem[]{");
			int i=0;
			foreach (CFunctionLinkedString fls in a_functionParameterList.parameters)
			{
				string strValue=fls.linkedString.lstring.ToString();
				int nValue;
				if (int.TryParse(strValue,out nValue))
				{
					m_sb.Append("new TConstIntITreeItem(");
					m_sb.Append(strValue);
					m_sb.Append("),");
				}
				else
				{
					double fValue;
					if (CMathHelper.tryParseDouble(strValue,out fValue))
					{
						m_sb.Append("new TConstDoubleITreeItem(");
						m_sb.Append(strValue);
						m_sb.Append("),");
					}
					else
					{
						m_sb.Append("new TConstStringITreeItem(");
						m_sb.Append("\"");
						m_sb.Append(toCSString(strValue));
						m_sb.Append("\"");
						m_sb.Append("),");
					}
				}
			}
			// i stays 0, so this trims only when the list has entries.
			if ((i+a_functionParameterList.parameters.Count)>0)
			{
				m_sb.Length-=1;  //letztes , abschneiden
			}
			m_sb.Append("}");
	}

		/// <summary>
		/// Resets the per-class collections. Every generated class that calls endClassForFunctions
		/// must start with this, or indices from the previous class would leak in.
		/// </summary>
		private void beginNewClassForFunctions()
		{
			m_FunctionCallParameres.Clear();
			m_nFunctionsIDs.Clear();
			m_functionSources.Clear();
			m_directDependencies.Clear();
			m_directDependenciesSources.Clear();
		}

		/// <summary>
		/// Emits the initializer assignments. It must be called inside the generated constructor
		/// body, after every function call and link of the class has been emitted.
		/// </summary>
		private void endClassForFunctions()
		{
			generateCodeForDefaultPropertyInit(getEndClassInits());
		}

		/// <summary>
		/// Builds the initializer entries without writing them: function parameters and IDs first,
		/// then direct dependencies. Parameter tables use the same entries as object initializer
		/// items instead.
		/// </summary>
		private IList<CInitConstDefaultProperty> getEndClassInits()
		{
			List<CInitConstDefaultProperty> initList=new List<CInitConstDefaultProperty>();
			addFunctionIDsAndParameters(initList);
			addDirectDependencies(initList);
			return initList;
		}

		/// <summary>
		/// Writes each entry as an assignment statement in the current constructor.
		/// </summary>
		private void generateCodeForDefaultPropertyInit(IList<CInitConstDefaultProperty> a_initList)
		{
			foreach (CInitConstDefaultProperty propInit in a_initList)
			{
				m_sb.AppendLine(propInit.constDefaultPropertyName+" = "+propInit.constDefaultPropertyValue+";");
			}
		}

		/// <summary>
		/// Emits functionCallParameters and functionIDs as parallel arrays in recording order.
		/// Example: calls with lists [a,b], empty and [c] give {{a,b},{},{c}} and three IDs,
		/// matching the references functionCallParameters[0], null and functionCallParameters[2]
		/// written earlier.
		/// </summary>
		private void addFunctionIDsAndParameters(IList<CInitConstDefaultProperty> a_initList)
		{
			if (m_FunctionCallParameres.Count!=0)
			{
				StringBuilder sb=new StringBuilder();
				sb.Append("new CBaseLinkResolver[][]{");
				int i=0;
				foreach (CFunctionParameterList fpl in m_FunctionCallParameres)
				{
					if (fpl!=null)
					{
						// Uses the source recorded with that call, so each resolver keeps its own
						// context.
						addDynamicParameterArray(sb,fpl,m_functionSources[i]);
					}
					else
					{
						sb.Append("new CBaseLinkResolver[]{}");
					}
					sb.Append(",");
					i++;
				}
				sb.Length--;  //letztes , abschneiden
				sb.Append("}");
				a_initList.Add(new CInitConstDefaultProperty() { constDefaultPropertyName = "functionCallParameters", constDefaultPropertyValue = sb.ToString() });
				sb.Clear();
				sb.Append("new int[]{");
				foreach (int nID in m_nFunctionsIDs)
				{
					sb.Append(nID);
					sb.Append(",");
				}
				sb.Length--;  //letztes , abschneiden
				sb.Append("}");
				a_initList.Add(new CInitConstDefaultProperty() { constDefaultPropertyName = "functionIDs", constDefaultPropertyValue = sb.ToString() });
			}
		}

		/// <summary>
		/// Creates one resolver per recorded link in recording order. A separate builder keeps m_sb
		/// unchanged until the entries are written.
		/// </summary>
		private void addDirectDependencies(IList<CInitConstDefaultProperty> a_initList)
		{
			if (m_directDependencies.Count>0)
			{
				StringBuilder sb=new StringBuilder();
				sb.Append("new CBaseLinkResolver[]{");
				for (int i=0;i<m_directDependencies.Count;i++)
				{
					addNewObjectLink(sb,m_directDependencies[i],m_directDependenciesSources[i]);
					sb.Append(",");
				}
				sb.Length--;  //letztes , abschneiden
				sb.Append("}");
				a_initList.Add(new CInitConstDefaultProperty() { constDefaultPropertyName = "directDependencies", constDefaultPropertyValue = sb.ToString() });
			}
		}

		private void addFunctionCallParameters(int a_nFunctionID,CFunctionParameterList a_functionParameterList,CDependencySource a_source)
		{
			// With no parameters, "null" is emitted instead of an index, but an entry is still
			// recorded so the function IDs and sources stay parallel.
			if (a_functionParameterList.parameters.Count==0)
			{
				m_FunctionCallParameres.Add(null);
				m_nFunctionsIDs.Add(a_nFunctionID);
				// The source is cloned because the caller may reuse or change the same source
				// object for later calls.
				m_functionSources.Add(a_source.clone());
				m_sb.Append("null");
				return;
			}
			// The emitted index refers to the functionCallParameters array that
			// addFunctionIDsAndParameters builds from m_FunctionCallParameres. An empty list is
			// stored as null and becomes an empty resolver array there, so the indices stay
			// aligned.
			m_sb.Append("functionCallParameters[");
			m_sb.Append(m_FunctionCallParameres.Count);
			m_sb.Append("]");
			m_FunctionCallParameres.Add(a_functionParameterList);
			m_nFunctionsIDs.Add(a_nFunctionID);
			m_functionSources.Add(a_source.clone());
		}

		private void addDynamicParameterArray(CFunctionParameterList a_functionParameterList,CDependencySource a_source)
		{
			addDynamicParameterArray(m_sb,a_functionParameterList,a_source);
		}

		/// <summary>
		/// Writes a resolver array with one resolver per entry; an empty list gives "new
		/// CBaseLinkResolver[]{}". Nested function entries are written inline through
		/// addNewObjectFunctionLinkedString and are not recorded in functionCallParameters.
		/// </summary>
		private void addDynamicParameterArray(StringBuilder a_sb,CFunctionParameterList a_functionParameterList,CDependencySource a_source)
		{
			a_sb.Append("new CBaseLinkResolver[]{");
			foreach (CFunctionLinkedString fls in a_functionParameterList.parameters)
			{
				addNewObjectFunctionLinkedString(a_sb,fls,a_source);
				a_sb.Append(",");
			}
			if (a_functionParameterList.parameters.Count>0)
			{
				a_sb.Length--;  //letztes , abschneiden
			}
			a_sb.Append("}");
		}

		#region FunctionCall Mgmg

		/// <summary>
		/// One version's view of a function call: method name, assembly name and the effective
		/// parameter list.
		/// </summary>
		private class CFunctionCall
		{
			private CFunctionParameterList m_params;
			private string m_strFunctionName;
			private string m_strAssemblyName;
			private string m_strSourceCode;
			private TFunctionType m_functionType;


            /// <summary>
            /// Example: assembly "Lib.Sub" and function "Ns.Cls.Fn" give "Lib_Sub_Ns.Cls.Fn"; only
            /// the dots of the assembly name are replaced.
            /// </summary>
            public string getFunctionWrapperName()
			{
				return (this.assemblyName.Replace(".","_")+"_"+this.functionName);
			}

			public CFunctionParameterList parameters
			{
				get
				{
					return m_params;
				}
			}

			public string sourceCode
			{
				get
				{
					return m_strSourceCode;
				}
			}

			public string functionName
			{
				get
				{
					return m_strFunctionName;
				}
			}

			public string assemblyName
			{
				get
				{
					return m_strAssemblyName;
				}
			}

			public TFunctionType functionType
			{
				get
				{
					return m_functionType;
				}
			}

			public CFunctionCall(CFunctionDesc a_functionDesc,CFunctionTable a_functionTable, TFunctionType a_functionType, string a_strHomeAssembly)
			{
				m_functionType=a_functionType;
				// Parameters given at the call site take precedence over the function's default
				// parameter list.
				CFunction f=a_functionTable.functions[a_functionDesc.ids[0]];
				if (a_functionDesc.parameterLists[0].parameters.Count!=0)
				{
					m_params=a_functionDesc.parameterLists[0];
				}
				else
				{
					m_params=f.parameterList;
				}

				m_strFunctionName=f.name;
				m_strAssemblyName=f.fileName;
				// An empty file name means the function lives in the target assembly. "@" marks an
				// external DLL, and its ".dll" suffix is dropped. Any other form is rejected.
				if (m_strAssemblyName=="")
				{
					isExternalAssembly=false;
					m_strSourceCode=m_strAssemblyName;
					m_strAssemblyName=a_strHomeAssembly;
				}
				else if (m_strAssemblyName.StartsWith("@"))
				{
					isExternalAssembly=true;
					m_strAssemblyName=m_strAssemblyName.Substring(1);
					if (m_strAssemblyName.ToLowerInvariant().EndsWith(".dll"))
					{
						m_strAssemblyName=m_strAssemblyName.Substring(0,m_strAssemblyName.Length-4);
					}
				}
				else
				{
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// Set once in the constructor from the form of the file name.
			/// </summary>
			public bool isExternalAssembly {get;private set;}

			/// <summary>
			/// True when the function entry has no method name; addDirectFunctionCall then writes
			/// nothing.
			/// </summary>
			public bool isEmpty
			{
				get
				{
					return string.IsNullOrEmpty(this.m_strFunctionName);
				}
			}

			/// <summary>
			/// Equal when assembly, method name and parameter list are equal; any other object type
			/// falls back to reference equality.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj is CFunctionCall)
				{
					CFunctionCall fc=(CFunctionCall)obj;
					if (fc.m_strAssemblyName!=this.m_strAssemblyName)
						return false;
					if (fc.m_strFunctionName!=this.m_strFunctionName)
						return false;
					if (!fc.m_params.Equals(this.m_params))
						return false;
					return true;
				}
				else
				{
					return base.Equals (obj);
				}
			}

			/// <summary>
			/// Compares only assembly and function name, and ignores parameters.
			/// </summary>
			public bool equalFunctionCall(CFunctionCall a_fcall)
			{
				if (a_fcall.assemblyName!=this.assemblyName)
					return false;
				if (a_fcall.functionName!=this.functionName)
					return false;
				return true;
			}

			public override int GetHashCode()
			{
				// The hash uses assembly and function name only, which stays consistent with
				// Equals, because equal objects share both names.
				return this.getFunctionWrapperName().GetHashCode();
			}
		}

		/// <summary>
		/// A name with an optional parent of the same type, forming a chain up to an entry whose
		/// parent is null.
		/// </summary>
		private class CTI
		{
			private CTI m_parent;
			private string m_strName="";

			public CTI parent
			{
				get
				{
					return m_parent;
				}
				set
				{
					m_parent=value;
				}
			}

			public string name
			{
				get
				{
					return m_strName;
				}
				set
				{
					m_strName=value;
				}
			}

			public CTI()
			{
			}

			public CTI(string a_strName)
			{
				m_strName=a_strName;
			}

			public CTI(string a_strName,CTI a_parent)
			{
				m_strName=a_strName;
				m_parent=a_parent;
			}
		}

		#endregion

		#region FunctionTable



		/// <summary>
		/// Returns the file name unchanged unless the standard variant is requested. Only "\"
		/// counts as a directory separator here.
		/// </summary>
		private String getFunctionAssemblyName(String a_strFileName,Boolean a_bNETStandardDll)
		{
			if (a_bNETStandardDll)
			{
				string strPath="";
				// Prefixes the file part, not the path, with "Standard", unless it already starts
				// with it. Example: "lib\\Foo" becomes "lib\\StandardFoo".
				if (a_strFileName.Contains("\\"))
				{
					strPath=a_strFileName.Substring(0,a_strFileName.LastIndexOf('\\')+1);
				}
				string strFileName=a_strFileName.Substring(strPath.Length);
				if (!strFileName.StartsWith("Standard"))
				{
					strFileName="Standard"+strFileName;
				}
				a_strFileName=strPath+strFileName;
			}
			return a_strFileName;
		}

		/// <summary>
		/// Example: "Ns.Calc.Scale" is looked up as method Scale of type Ns.Calc. Returns null when
		/// neither assembly variant holds it. GetMethod by name alone throws
		/// AmbiguousMatchException if the type has several overloads with that name.
		/// </summary>
		private MethodInfo getFunctionMethodInfo(String a_strAssemblyName,String a_strFunctionName)
		{
			MethodInfo mi=null;

			Assembly assembly=getAssemblyForReflection(a_strAssemblyName,false);
			// The text after the last "." is the method name, and the text before it is the type
			// name. The lookup first tries the given assembly. It then tries the
			// "Standard"-prefixed variant, with "IXRIRIO." in the type name replaced by
			// "IXRIRIO.Standard".
			try
			{
				mi=getFunctionClassType(a_strFunctionName,assembly)?.GetMethod(a_strFunctionName.Substring(a_strFunctionName.LastIndexOf('.')+1));
			}
			catch (TypeLoadException)
			{
				// A class whose members need an assembly this runtime lacks (WPF under Mono) cannot
				// be looked into; its methods count as missing (a call to one throws when it runs).
				return null;
			}
			if (mi!=null)
			{
				return mi;
			}
			// The second lookup loads the "Standard"-prefixed assembly and uses the "Standard"
			// type name.
			assembly=getAssemblyForReflection(a_strAssemblyName,true);
			mi=getFunctionClassType(a_strFunctionName.Replace("IXRIRIO.","IXRIRIO.Standard"),assembly)?.GetMethod(a_strFunctionName.Substring(a_strFunctionName.LastIndexOf('.')+1));
			return mi;
		}

		/// <summary>
		/// Returns null for a missing assembly or type or a non-class type, but throws when the
		/// class exists and is not public.
		/// </summary>
		private static Type getFunctionClassType(string a_strFunctionName, Assembly assembly)
		{
            if (assembly==null)
            {
                return null;
            }
			Type t=assembly.GetType(a_strFunctionName.Substring(0,a_strFunctionName.LastIndexOf('.')));
			if (t==null)
			{
				return null;
			}
			if (!t.IsClass)
			{
				return null;
			}
			if (!t.IsPublic)
			{
				throw new Exception("Methode "+a_strFunctionName+" in "+assembly.FullName+" ist nicht public.");
			}
			return t;
		}		

		/// <summary>
		/// Loads an assembly for reflection, optionally in its "Standard"-prefixed variant, and
		/// records its path as a compile reference. Example: "lib\Foo.dll" with the standard
		/// variant becomes "lib\StandardFoo" and is loaded from "lib\StandardFoo.dll". A bare name
		/// not found in any load path returns null and is not cached.
		/// </summary>
		private Assembly getAssemblyForReflection(String a_strAssemblyName,Boolean a_bNETStandard)
		{
			a_strAssemblyName=getFunctionAssemblyName(a_strAssemblyName,a_bNETStandard);
			if ( a_strAssemblyName.ToLowerInvariant().EndsWith(".dll"))
			{
				a_strAssemblyName=a_strAssemblyName.Substring(0,a_strAssemblyName.Length-4);
			}
			// Loaded assemblies are cached by their name without ".dll". Each one is also added to
			// the reference list for compilation.
			if( m_loadedAssemblies.ContainsKey(a_strAssemblyName))
			{
				return m_loadedAssemblies[a_strAssemblyName];
			}
			Assembly assembly=null;
			// A name that contains a directory is loaded directly. A bare name is searched in
			// assemblyLoadPathes in order, and returns null if not found there.
			if (Path.GetDirectoryName(a_strAssemblyName) != "")
			{
			    assembly = Assembly.LoadFrom(a_strAssemblyName + ".dll");
			}
			else
			{
				foreach (string strAssemblyLoadPath in this.assemblyLoadPathes)
				{
					string strFullAssemblyName = Path.Combine(strAssemblyLoadPath, a_strAssemblyName + ".dll");
					if (File.Exists(strFullAssemblyName))
					{
						assembly = Assembly.LoadFrom(strFullAssemblyName);
						if (assembly != null)
						{
							break;
						}
					}
				}
                if (assembly == null)
                {
					return null;
                }
			}
		    if (assembly==null)
		    {
		        throw new FileNotFoundException(a_strAssemblyName);
		    }
		    this.m_strAssemblies.Add(assembly.Location);
			// The assemblies beside it that it references are referenced too: the base classes and
			// interfaces of its types come from them.
			foreach (AssemblyName referencedName in assembly.GetReferencedAssemblies())
			{
				string strReferenced = Path.Combine(Path.GetDirectoryName(assembly.Location), referencedName.Name + ".dll");
				if (File.Exists(strReferenced) && !this.m_strAssemblies.Contains(strReferenced))
				{
					this.m_strAssemblies.Add(strReferenced);
				}
			}
			this.m_loadedAssemblies.Add(a_strAssemblyName , assembly);
			return assembly;
		}

		/// <summary>
		/// Assemblies loaded during the current generation, keyed by name without ".dll";
		/// generateSourceCode clears it.
		/// </summary>
		private Dictionary<String,Assembly> m_loadedAssemblies = new Dictionary<string,Assembly>();

		private void addFunctionTables()
		{
			foreach(CFunctionTable ft in m_db._VERSION.FUNCTIONTables)
			{
				addFunctionTable(ft);
			}
		}

		/// <summary>
		/// Writes one function table class whose constructor fills dispatch dictionaries keyed by
		/// function id, chosen by each method's return type, and default parameter arrays.
		/// Functions without a name are skipped entirely, and names without a "." throw.
		/// </summary>
		private void addFunctionTable(CFunctionTable a_ftable)
		{
			m_sb.AppendLine("public class C" + a_ftable.name + ":" + getUsableBaseClass("CBaseFunctionTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public C"+a_ftable.name+"(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("m_actionMethods=new Dictionary<int,TActionDelegate>();");
			m_sb.AppendLine("m_boolMethods=new Dictionary<int,TBoolDelegate>();");
			m_sb.AppendLine("m_returnOneMethods=new Dictionary<int,TReturnOneDelegate>();");
			m_sb.AppendLine("m_viewMethods=new Dictionary<int,TViewDelegate>();");
			m_sb.AppendLine("m_convertInMethods=new Dictionary<int,TConnvertInDelegate>();");
			m_sb.AppendLine("m_convertInStringMethods=new Dictionary<int,TReturnOneDelegate>();");
			m_sb.AppendLine("m_convertOutMethods=new Dictionary<int,TReturnOneDelegate>();");
			m_sb.AppendLine("m_editReturnMethods=new Dictionary<int,TEditReturnDelegate>();");

			m_sb.AppendLine("m_defaultParams=new Dictionary<int,CBaseLinkResolver[]>("+a_ftable.functions.Count+");");
			foreach (CFunction cfunction in a_ftable.functions.Values)
			{
				if (string.IsNullOrEmpty(cfunction.name))
				{
					continue;
				}
				else
				{
					if (cfunction.name.IndexOf(".")<0)
					{
						throw new Exception("Funktionsname "+cfunction.name+" muss vollst. angegeben werden.");
					}
					// Substring(1) drops the "@" marker from the file name.
					MethodInfo mi=this.getFunctionMethodInfo(cfunction.fileName.Substring(1),cfunction.name);
					// Without a plain method, the function is a conversion pair: XToProcessed is
					// required, and XToRaw is optional. Both must be public, static and
					// non-abstract.
					if (mi==null)
					{
						mi=this.getFunctionMethodInfo(cfunction.fileName.Substring(1),cfunction.name+"ToProcessed");
						if (mi!=null)
						{
							if (!mi.IsStatic)
							{
								throw new Exception("Methode "+cfunction.name+"ToProcessed in "+cfunction.fileName+" ist nicht static.");
							}
							if (mi.IsAbstract)
							{
								throw new Exception("Methode "+cfunction.name+"ToProcessed in "+cfunction.fileName+" ist abstrakt.");
							}
							if (!mi.IsPublic)
							{
								throw new Exception("Methode "+cfunction.name+"ToProcessed in "+cfunction.fileName+" ist nicht public.");
							}

							// A ToProcessed method returning TConvertInResult goes to
							// m_convertInMethods; any other return type goes to the string
							// variant.
							if (mi.ReturnType.Name=="TConvertInResult")
							{
								m_sb.Append("m_convertInMethods");
							}
							else
							{
								m_sb.Append("m_convertInStringMethods");
							}
							m_sb.AppendLine(".Add("+cfunction.id+", "+mi.DeclaringType.FullName+"."+mi.Name+"); ");


							mi=this.getFunctionMethodInfo(cfunction.fileName.Substring(1),cfunction.name+"ToRaw");
							if (mi!=null)
							{
								if (!mi.IsStatic)
								{
									throw new Exception("Methode "+cfunction.name+"ToRaw in "+cfunction.fileName+" ist nicht static.");
								}
								if (mi.IsAbstract)
								{
									throw new Exception("Methode "+cfunction.name+"ToRaw in "+cfunction.fileName+" ist abstrakt.");
								}
								if (!mi.IsPublic)
								{
									throw new Exception("Methode "+cfunction.name+"ToRaw in "+cfunction.fileName+" ist nicht public.");
								}
								m_sb.AppendLine("m_convertOutMethods.Add("+cfunction.id+", "+mi.DeclaringType.FullName+"."+mi.Name+"); ");
							}
						}
					}
					else
					{
						// Instance methods are called through a property of CDatabase, so their
						// declaring type is recorded and gets an instance created in the CDatabase
						// constructor.
						if (!mi.IsStatic)
						{
							addNonStaticClassType(mi.DeclaringType);
						}
						if (mi.IsAbstract)
						{
							throw new Exception("Methode "+cfunction.name+" in "+cfunction.fileName+" ist abstrakt.");
						}
						if (!mi.IsPublic)
						{
							throw new Exception("Methode "+cfunction.name+" in "+cfunction.fileName+" ist nicht public.");
						}
						// The return type decides which dispatch dictionary the function goes
						// into. Example: bool goes to m_boolMethods, and types implementing
						// IActionResult go to m_actionMethods.
						switch(mi.ReturnType.Name)
						{
							case "Void":
								m_sb.Append("m_viewMethods");
								break;
							case "Boolean":
								m_sb.Append("m_boolMethods");
								break;
							case "String":
								m_sb.Append("m_returnOneMethods");
								break;
							default:
								// Interfaces are matched by simple name only. Edit results are
								// checked before action results, so a type implementing both goes
								// to m_editReturnMethods.
								if (mi.ReturnType.Name=="IEditActionResult" || mi.ReturnType.GetInterfaces().Any(t=>t.Name=="IEditActionResult"))
								{
									m_sb.Append("m_editReturnMethods");
								}
								else if (mi.ReturnType.Name=="IActionResult" || mi.ReturnType.GetInterfaces().Any(t=>t.Name=="IActionResult"))
								{
									m_sb.Append("m_actionMethods");
								}
								else
								{
									throw new Exception("Methode "+cfunction.name+" in "+cfunction.fileName+" hat keinen passenden Return-Wert.");
								}
								break;
						}
						// The method group is converted to the dictionary's delegate type when the
						// generated code compiles; instance methods go through the CDatabase
						// property.
						if (mi.IsStatic)
						{
							m_sb.AppendLine(".Add("+cfunction.id+", "+mi.DeclaringType.FullName+"."+mi.Name+"); ");
						}
						else
						{
							m_sb.AppendLine(".Add("+cfunction.id+",((CDatabase)m_database)._"+mi.DeclaringType.FullName.Replace(".","")+"."+mi.Name+"); ");
						}
					}
					// Default parameters are written for every named function, including
					// conversion pairs.
					m_sb.AppendLine("m_defaultParams.Add("+cfunction.id+",");
					this.addDynamicParameterArray(cfunction.parameterList,(CDependencySource)"");
					m_sb.AppendLine(");");
				}
			}

			m_sb.AppendLine("}//end Construktor");

			m_sb.AppendLine("public override string name");
			m_sb.AppendLine("{");
			m_sb.AppendLine("get{return \""+a_ftable.name+"\";}");
			m_sb.AppendLine("}");

			m_sb.AppendLine("}//end C"+a_ftable.name+Environment.NewLine);
		}
		#endregion FunctionTable
		#region LevelTable

		private void addLevelTables()
		{
			foreach (CLevelTable lt in m_db._VERSION.LEVELTables)
			{
				addLevelTable(lt);
			}
		}

		/// <summary>
		/// Writes the names and ids arrays from the same level filter, then one visibility row per
		/// kept level. Example: for the DTM platform only levels with includeInDTM appear.
		/// </summary>
		private void addLevelTable(CLevelTable a_ltable)
		{
			m_sb.AppendLine("public class C"+a_ltable.name+":"+getUsableBaseClass("CBaseLevelTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public override string[] names");
			m_sb.AppendLine("{");
			m_sb.Append("get{return new string[]{");

            List<CLevel> vl = new List<CLevel>();
			foreach (CLevel lev in a_ltable.levels.Values)
            {
				// The platform filter keeps a level for TROVIS_VIEW, TROVIS_VIEW_APP and NET_CORE
				// only when includeInTV is set, and for DTM only when includeInDTM is set.
				// TROVIS_VIEW_CORE keeps all levels. The ids loop below must use the same filter
				// to stay parallel.
				if ((this.m_platform!=TargetPlatform.TROVIS_VIEW || lev.includeInTV) && (this.m_platform!=TargetPlatform.TROVIS_VIEW_APP || lev.includeInTV) && (this.m_platform!=TargetPlatform.NET_CORE || lev.includeInTV) && (this.m_platform!=TargetPlatform.DTM || lev.includeInDTM))
				{
					addLString(lev.userName);
					m_sb.Append(",");
                    vl.Add(lev);
				}
			}
		    if (vl.Count > 0)
		    {
		        m_sb.Length -= 1; //letztes , abschneiden
		    }
		    m_sb.AppendLine("};}");
			m_sb.AppendLine("}");

			m_sb.AppendLine("public override int[] ids");
			m_sb.AppendLine("{");
			m_sb.Append("get{return new int[]{");
			foreach (CLevel lev in a_ltable.levels.Values)
            {
				if ((this.m_platform!=TargetPlatform.TROVIS_VIEW || lev.includeInTV) && (this.m_platform!=TargetPlatform.TROVIS_VIEW_APP || lev.includeInTV) && (this.m_platform!=TargetPlatform.NET_CORE || lev.includeInTV) && (this.m_platform!=TargetPlatform.DTM || lev.includeInDTM))
				{
					m_sb.Append(lev.levelID + ",");
				}
			}
		    if (vl.Count > 0)
		    {
		        m_sb.Length -= 1; //letztes , abschneiden
		    }
		    m_sb.AppendLine("};}");
			m_sb.AppendLine("}");

			// The visibility arrays span level IDs from 0 to the highest ID over all level tables.
			// Before 4.2 every level counts. From 4.2 only levels kept for the platform count.
			int nHighesLevelID=0;
			foreach (CLevelTable cltab in m_db._VERSION.LEVELTables)
			{

				foreach (CLevel cl in cltab.levels.Values)
				{
					// The level's own _STATIC, reached through three parents, decides whether the
					// platform filter applies to this width.
					if (!cl.parent.parent.parent._STATIC.isVersion42OrNewer)
					{
						nHighesLevelID=Math.Max(nHighesLevelID,cl.levelID);
					}
					else
					{
						if ((this.m_platform!=TargetPlatform.TROVIS_VIEW || cl.includeInTV) && (this.m_platform!=TargetPlatform.TROVIS_VIEW_APP || cl.includeInTV) && (this.m_platform!=TargetPlatform.NET_CORE || cl.includeInTV) && (this.m_platform!=TargetPlatform.DTM || cl.includeInDTM))
						{
							nHighesLevelID=Math.Max(nHighesLevelID,cl.levelID);
						}
					}
				}
			}

			m_sb.AppendLine("public C"+a_ltable.name+"(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			// The rows follow the kept levels, in the same order as names and ids.
			m_sb.AppendLine("m_bVisible=new bool["+vl.Count+"][];");
			for (int i=0;i<vl.Count;i++)
			{
				m_sb.Append("m_bVisible["+i+"]=new bool[]{");
                // Each row has nHighesLevelID+1 entries, indexed by level ID. Example: a highest
                // ID of 3 gives 4 booleans.
                for (int j = 0; j <= nHighesLevelID; j++)
                {
					// Entry j tells whether level ID j is in this level's visible set.
					m_sb.Append(vl[i].visible.isMember(j).ToString().ToLowerInvariant());
					m_sb.Append(",");
                }
                m_sb.Length -= 1; //letztes , abschneiden
				m_sb.AppendLine("};");
			}
			m_sb.AppendLine("}//end Konstruktor");
			m_sb.AppendLine("} //end C"+a_ltable.name);
		}
		#endregion LevelTable
		#region MainTable
		private void addMainTables()
		{
			foreach(CMainTable mt in m_db._VERSION.MAINTables)
			{
				addMainTable(mt);
			}
		}

		/// <summary>
		/// Writes the main table class: fixed settings as getters, the optional conversion,
		/// validation, help, infobar and write hooks, then a constructor that creates the protocol
		/// tables and icons and writes the collected initializers.
		/// </summary>
		private void addMainTable(CMainTable a_mtable)
		{
			beginNewClassForFunctions();
			m_sb.AppendLine("public class C"+a_mtable.name+":"+getUsableBaseClass("CBaseMainTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public override bool onlineModus");
			m_sb.AppendLine("{");
			// bool.ToString gives "True" or "False"; lowering it yields a C# literal.
			m_sb.AppendLine("get{return "+(a_mtable.onlinemode.ToString().ToLowerInvariant())+";}");
			m_sb.AppendLine("}");
			m_sb.AppendLine("public override bool autoTreeDep");
			m_sb.AppendLine("{");
			m_sb.AppendLine("get;set;");
			// Unlike the other settings, autoTreeDep is an auto-property initialised with the
			// database value, so it can be changed at runtime.
			m_sb.AppendLine("}="+(a_mtable.treeAutoDep.ToString().ToLowerInvariant())+";");
			m_sb.AppendLine("public override bool alarmSystem");
			m_sb.AppendLine("{");
			m_sb.AppendLine("get{return "+(a_mtable.alarmsystem.ToString().ToLowerInvariant())+";}");
			m_sb.AppendLine("}");
			m_sb.AppendLine("public override double precision");
			m_sb.AppendLine("{");
			// The precision is reduced by 1e-13 and clamped at 0, presumably so that comparisons
			// at exactly the precision boundary still pass. Example: 0.1 becomes about
			// 0.0999999999999.
			double f = Math.Max(0, a_mtable.precision - 1e-13);
			m_sb.AppendLine("get{return " + f.ToString("r",System.Globalization.NumberFormatInfo.InvariantInfo) + ";}");
			m_sb.AppendLine("}");

			m_sb.AppendLine("public override string invalidVersion");
			m_sb.AppendLine("{");
			m_sb.Append("get{return ");
			addLString(a_mtable.invalidVersion);
			m_sb.AppendLine(";}");
			m_sb.AppendLine("}");
			
			if (!a_mtable.conversion.isEmpty)
			{
				// Conversion always uses runtime dispatch by the conversion function's first id,
				// with the version table's parameters and the from and to versions as implicit
				// strings.
				m_sb.AppendLine("public override IActionResult convertVersion(int a_nFrom,int a_nTo,IList<IDelayedOperation> a_delayedOperations)");
				m_sb.AppendLine("{");
				m_sb.AppendLine("CBaseLinkResolver[] paramList=m_database.versionTableInternal.convertParameters;");
				m_sb.Append("CBaseLinkResolver[] implizitParams=");
				addImplizitParametersAsLinkResolver(new []{"a_nFrom.ToString()","a_nTo.ToString()"});
				m_sb.AppendLine(";");
                m_sb.AppendLine("return m_database.currentFunctionTable.dispatchActionCall(" + a_mtable.conversion.ids[0] + ",paramList,-1,implizitParams,a_delayedOperations);");
				m_sb.AppendLine("}");
			}

			// globalValidate becomes globalValidateInternal and, like the hooks below, looks up
			// functions by this main table's name.
			addActionFunctionCall(a_mtable.name,null,"globalValidateInternal",a_mtable.globalValidate,(CDependencySource)"GLOBAL_ACTION");

			m_sb.AppendLine("public override IBaseParameter[] fileNameParameters");
			m_sb.AppendLine("{");
			m_sb.Append("get{return new IBaseParameter[]{");
			foreach (CLink link in a_mtable.setFilenames)
			{
				m_sb.Append("m_database.currentParameterTable.parameters["+link.linkedID+"],");
			}
			if (a_mtable.setFilenames.Count>0)
			{
				m_sb.Length-=1;  //das überflüssige "," wieder entfernen
			}
			m_sb.AppendLine("};}");
			m_sb.AppendLine("}");



			// The three help loops walk the same entries in the same order, so files, names and
			// groups are parallel arrays.
			foreach (CHelpTable ht in m_db._VERSION.HelpTables)
			{
				if (ht.name==a_mtable.helpTable)
				{
					m_sb.AppendLine("public override string[] helpFiles");
					m_sb.AppendLine("{");
					m_sb.Append("get {return new string[]{");
					foreach (CHelpEntry he in ht.helpEntries.Values)
					{
						addLinkedString(he.file,(CDependencySource)"");
						m_sb.Append(",");
					}
					if (ht.helpEntries.Count>0)
					{
						m_sb.Length-=1;
					}
					m_sb.AppendLine("};}");
					m_sb.AppendLine("}");
				}
			}
			
			foreach (CHelpTable ht in m_db._VERSION.HelpTables)
			{
				if (ht.name==a_mtable.helpTable)
				{
					m_sb.AppendLine("public override string[] helpNames");
					m_sb.AppendLine("{");
					m_sb.Append("get {return new string[]{");
					foreach (CHelpEntry he in ht.helpEntries.Values)
					{
						addLString(he.name);
						m_sb.Append(",");
					}
					if (ht.helpEntries.Count>0)
					{
						m_sb.Length-=1;
					}
					m_sb.AppendLine("};}");
					m_sb.AppendLine("}");
				}
			}

			foreach (CHelpTable ht in m_db._VERSION.HelpTables)
			{
				if (ht.name==a_mtable.helpTable)
				{
					m_sb.AppendLine("public override string[] helpGroups");
					m_sb.AppendLine("{");
					m_sb.Append("get {return new string[]{");
					foreach (CHelpEntry he in ht.helpEntries.Values)
					{
						if (string.IsNullOrEmpty(he.group))
						{
							// Help entries without a group get a unique generated group. The
							// counter is never reset, so the names stay unique across all main
							// tables.
							this.addString(m_strHelpGroupGUID+"_"+m_nHelpGroupCounter);
							m_nHelpGroupCounter++;
						}
						else
						{
							this.addString(he.group);
						}
						m_sb.Append(",");
					}
					if (ht.helpEntries.Count>0)
					{
						m_sb.Length-=1;
					}
					m_sb.AppendLine("};}");
					m_sb.AppendLine("}");
				}
			}

			
			// A negative linkedID means no version parameter. Otherwise the link must point to a
			// whole parameter, not to a column.
			if (a_mtable.versionParameter.linkedID>=0)
			{
				if (a_mtable.versionParameter.target!=CLink.TARGET.PARAMETER)
				{
					throw new Exception("Bei VERSION_PARAMETER in einer _MAIN Tabelle muss ein Parameterverweis stehen.");
				}
				if (a_mtable.versionParameter.column!="")
				{
					throw new Exception("Bei VERSION_PARAMETER in einer _MAIN Tabelle muss ein Parameterverweis stehen.");
				}
				// The version parameter is read from the current parameter table by its linked ID.
				m_sb.AppendLine("public override IBaseParameter versionParameter");
				m_sb.AppendLine("{");
				m_sb.AppendLine("get{return  m_database.currentParameterTable.parameters["+a_mtable.versionParameter.linkedID+"];}");
				m_sb.AppendLine("}");
			}

			// The infobar view is a Draw call whose value is discarded.
			if (!a_mtable.infobarView.isEmpty)
			{
				m_sb.AppendLine("public override void infobarView()");
				m_sb.AppendLine("{");
				this.addFunction(a_mtable.infobarView,a_mtable.name,null,TFunctionType.Draw,(CDependencySource)"View");
				m_sb.AppendLine(";");
				m_sb.AppendLine("}");
			}

			if (!a_mtable.globalPreWrite.isEmpty)
			{
				this.addGlobalPrePostWriteFunction(a_mtable,a_mtable.globalPreWrite,"globalPreWrite");
			}

			if (!a_mtable.globalPostWrite.isEmpty)
			{
				this.addGlobalPrePostWriteFunction(a_mtable,a_mtable.globalPostWrite,"globalPostWrite");
			}

			// Each protocol name becomes an instance of the class that addProtocolTable wrote,
			// named "C" plus the table name.
			m_sb.AppendLine("public C"+a_mtable.name+"(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			m_sb.Append("m_SdcTables=new CBaseSdcTable[]{");
			foreach (CLinkedString prot in a_mtable.protocols)
			{
				m_sb.Append("new C"+prot+"(m_database),");
			}
			if (a_mtable.protocols.Count>0)
			{
				m_sb.Length-=1;
			}
			m_sb.AppendLine("};");

            foreach (CIconTable it in m_db._VERSION.IconTables)
			{
				if (it.name==a_mtable.iconTable)
				{
					m_sb.AppendLine("m_iconDictionary=new Dictionary<int,string>("+it.iconEntries.Count+");");
					// Icon file names are escaped as literals and keyed by icon id.
					foreach(CIconEntry entry in it.iconEntries.Values)
					{
						m_sb.AppendLine("m_iconDictionary.Add("+entry.id+",\""+toCSString(entry.fileName)+"\");");
					}
				}
			}

			endClassForFunctions();
			m_sb.AppendLine("}//end Konstruktor");
			m_sb.AppendLine("} //end C"+a_mtable.name);
		}

		/// <summary>
		/// Wraps each changed parameter as a parameter link resolver with an empty column and
		/// passes that array as the implicit parameters of the action call.
		/// </summary>
		private void addGlobalPrePostWriteFunction(CMainTable a_mtable,CFunctionDesc a_FunctionDesc,string a_strName)
		{
			m_sb.Append("public override ");
			m_sb.Append("IActionResult ");
			m_sb.AppendLine(a_strName+"(IList<IBaseParameter> a_parameterList,IList<IDelayedOperation> a_delayedOperations)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("CBaseLinkResolver[] implizitParams=new CBaseLinkResolver[a_parameterList.Count];");
			m_sb.AppendLine("for (int i=0;i<implizitParams.Length;i++)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("implizitParams[i]=new CParameterLinkLinkResolver(a_parameterList[i].id,string.Empty,m_database);");
			m_sb.AppendLine("}");

			m_sb.Append("return ");
			if (!this.addFunction(a_FunctionDesc,a_mtable.name,null,TFunctionType.Action,"implizitParams",(CDependencySource)"GLOBAL_ACTION","a_delayedOperations"))
			{
				m_sb.Append("((CSimpleActionResult)true)");
			}
			m_sb.AppendLine(";");

			m_sb.AppendLine("}");
		}
		#endregion MainTable
		#region MenuTable
		private void addMenuTables()
		{
			foreach(CMenuTable mt in m_db._VERSION.MENUTables)
			{
				addMenuTable(mt);
			}
		}

		/// <summary>
		/// Writes names, a doMenuAction switch, and per-entry flag and visibility arrays, all
		/// indexed by the entry's position in menuEntries.
		/// </summary>
		private void addMenuTable(CMenuTable a_mtable)
		{
			beginNewClassForFunctions();
			m_sb.AppendLine("public class C"+a_mtable.name+":"+getUsableBaseClass("CBaseMenuTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public override string[] names");
			m_sb.AppendLine("{");
			m_sb.Append("get{return new string[]{");
			foreach (CMenuEntry me in a_mtable.menuEntries)
			{
				addLString(me.name);
				m_sb.Append(",");
			}
			if (a_mtable.menuEntries.Count>0)
			{
				m_sb.Length-=1;
			}
			m_sb.AppendLine("};}");
			m_sb.AppendLine("}");
			m_sb.AppendLine("public override IActionResult doMenuAction(int a_nIndex, IList<IDelayedOperation> a_delayedOperations)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("switch (a_nIndex)");
			m_sb.AppendLine("{");
			int i=0;
			foreach (CMenuEntry me in a_mtable.menuEntries)
			{
				if (!me.type.separator)
				{
					// Case labels count every entry, separators included, so an index matches the
					// position in names. Separator indices fall to the default and throw.
					m_sb.AppendLine("case "+i+":");
					m_sb.Append("return ");
					// The "||" stops before addFunction for empty entries, so they record no
					// function parameters and return success.
					if (me.function.isEmpty || !this.addFunction(me.function,a_mtable.name,null,TFunctionType.Action,null,(CDependencySource)"GLOBAL_ACTION","a_delayedOperations"))
					{
						m_sb.Append("((CSimpleActionResult)true)");
					}
					m_sb.AppendLine(";");
				}
				i++;
			}
			m_sb.AppendLine("default:throw new ArgumentOutOfRangeException();");
			m_sb.AppendLine("}");
			m_sb.AppendLine("}");

			m_sb.AppendLine("public C"+a_mtable.name+"(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");

			m_sb.Append("m_bSeparator=new bool[]{");
			foreach (CMenuEntry me in a_mtable.menuEntries)
			{
				m_sb.Append(me.type.separator.ToString().ToLowerInvariant());
				m_sb.Append(",");
			}
			if (a_mtable.menuEntries.Count>0)
			{
				m_sb.Length-=1;
			}
			m_sb.AppendLine("};");
			m_sb.Append("m_bDeviceCommunication=new bool[]{");
			foreach (CMenuEntry me in a_mtable.menuEntries)
			{
				m_sb.Append(me.type.device.ToString().ToLowerInvariant());
				m_sb.Append(",");
			}
			if (a_mtable.menuEntries.Count>0)
			{
				m_sb.Length-=1;
			}
			m_sb.AppendLine("};");
			m_sb.Append("m_bButton=new bool[]{");
			foreach (CMenuEntry me in a_mtable.menuEntries)
			{
				m_sb.Append(me.type.button.ToString().ToLowerInvariant());
				m_sb.Append(",");
			}
			if (a_mtable.menuEntries.Count>0)
			{
				m_sb.Length-=1;
			}
			m_sb.AppendLine("};");

			// The menu visibility width covers every level in every table, with no platform
			// filter, unlike the level tables.
			int nHighesLevelID=0;
			foreach (CLevelTable cltab in m_db._VERSION.LEVELTables)
			{
				foreach (CLevel cl in cltab.levels.Values)
				{
					nHighesLevelID=Math.Max(nHighesLevelID,cl.levelID);
				}
			}
			m_sb.AppendLine("m_bVisible=new bool["+a_mtable.menuEntries.Count+"][];");
			for (i=0;i<a_mtable.menuEntries.Count;i++)
			{
				// Each visibility row has one entry per level ID from 0 to the highest. Example:
				// highest ID 2 gives three booleans.
				m_sb.Append("m_bVisible["+i+"]=new bool[]{");
				for (int j=0;j<=nHighesLevelID;j++)
				{
					m_sb.Append(a_mtable.menuEntries[i].visible.isMember(j).ToString().ToLowerInvariant());
					m_sb.Append(",");
				}
				m_sb.Length-=1;
				m_sb.AppendLine("};");
			}

			endClassForFunctions();
			m_sb.AppendLine("}//end Konstruktor");
			m_sb.AppendLine("}");
		}

		#endregion MenuTable
		#region ObjektParameter

		/// <summary>
		/// Older databases have no object parameter tables.
		/// </summary>
		private void addObjectParameterTables()
		{
			if (this.m_db._STATIC.isVersion42OrNewer)
			{
				foreach (CObjectParameterTable optab in m_db._VERSION.OBJECT_PARAMETERTables)
				{
					addObjectParameterTable(optab);
				}
			}
		}

		/// <summary>
		/// Writes a "Data" class per object parameter table, with one link per entry in
		/// objectParameters order. initObjectParameterLink refers to these links by position, and
		/// the "Data" suffix keeps the name apart from the parameter table class written from the
		/// same table.
		/// </summary>
		private void addObjectParameterTable(CObjectParameterTable a_optable)
		{
			m_sb.AppendLine("public class C"+a_optable.name+"Data:"+getUsableBaseClass("CBaseObjectParameterTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public C"+a_optable.name+"Data()");
			m_sb.AppendLine("{");
			foreach (CObjectParameterEntry optab in a_optable.objectParameters.Values)
			{
				m_sb.Append("links.Add(new "+getUsableBaseClass("CBaseObjectParameterLink")+"(");
				m_sb.Append(optab.id);
				m_sb.Append(",\"" + toCSString(optab.name)+"\"");
				m_sb.Append(",\"" + toCSString(optab.groupName) + "\"");
				m_sb.Append(",this");
				m_sb.AppendLine("));");
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("};");
		}
		#endregion ObjektParameter
		#region ParameterTable


		/// <summary>
		/// From 4.2 on, the object parameter tables also serve as parameter tables; older databases
		/// use the PARAMETER tables.
		/// </summary>
		private void addParameterTables()
		{
			if (this.m_db._STATIC.isVersion42OrNewer)
			{
				foreach (IParameterTable ptable in m_db._VERSION.OBJECT_PARAMETERTables)
				{
					addParameterTable(ptable);
				}
			}
			else
			{
				foreach(IParameterTable ptable in m_db._VERSION.PARAMETERTables)
				{
					addParameterTable(ptable);
				}
			}
		}


        /// <summary>
        /// Initializer entries per parameter id for the table being written.
        /// </summary>
        private Dictionary<int,List<CInitConstDefaultProperty>> m_initConstDefaultDict = new Dictionary<int, List<CInitConstDefaultProperty>>();
        /// <summary>
        /// Per parameter, whether addParameterClass kept a derived class for it.
        /// </summary>
        private Dictionary<IParameter,bool> m_derivedParameterTypeDict = new Dictionary<IParameter, bool>();

		/// <summary>
		/// Writes the table class: first a derived class per parameter where needed, then a
		/// constructor that calls the initParametersN methods and fills the status parameters, then
		/// those methods, which create each parameter with its initializer entries. Both
		/// dictionaries belong to one table and are cleared here.
		/// </summary>
		private void addParameterTable(IParameterTable a_ptable)
		{
            m_initConstDefaultDict.Clear();
		    m_derivedParameterTypeDict.Clear();
			m_sb.AppendLine("public class C"+a_ptable.name+":"+getUsableBaseClass("CBaseParameterTable"));
			m_sb.AppendLine("{");
			foreach (IParameter p in a_ptable.parameters.Values)
			{
				this.parameterCount++;
				addParameterClass(p);
                if (m_derivedParameterTypeDict[p])
                {
                    this.paramterTypeCount++;
                }
			}
			// The constructor is written after all parameter classes, so the buffer holds the
			// classes, then the constructor, then the init methods.
			m_sb.AppendLine("public C"+a_ptable.name+"(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
		    List<IParameter> statusParameters=new List<IParameter>();
		    foreach(IParameter p in a_ptable.parameters.Values)
            {
                if (p.state.status)
                {
                    statusParameters.Add(p);
                }
            }
			m_sb.AppendLine("m_parameters=new Dictionary<int,IBaseParameter>("+a_ptable.parameters.Count+");");
            // Status parameters are assigned after all initParameters calls, because they are read
            // from m_parameters.
            m_sb.AppendLine("m_statusParameters=new IBaseParameter["+statusParameters.Count+"];");
			// One initParametersN method per 100 parameters, which keeps each generated method
			// small. Example: 250 parameters give (250+99)/100 = 3 methods, initParameters0 to
			// initParameters2.
			int nNumMethods=((a_ptable.parameters.Values.Count+PARAMETERS_INITS_PER_FUNCTION-1)/PARAMETERS_INITS_PER_FUNCTION);
			for (int j=0;j<nNumMethods;j++)
			{
				m_sb.AppendLine("initParameters"+j+"();");
			}
            int nStatusParameterIndex=0;
            foreach(IParameter p in statusParameters)
            {
                m_sb.AppendLine("m_statusParameters["+nStatusParameterIndex+"]=m_parameters["+getParameterID(p)+"];");
                nStatusParameterIndex++;
            }
			m_sb.AppendLine("}//end Constructor of C"+a_ptable.name);

			int x=0;
			foreach (IParameter p in a_ptable.parameters.Values)
			{
				// Closes the current init method and opens the next one every 100 parameters. This
				// must match the method count emitted in the constructor above.
				if ((x%PARAMETERS_INITS_PER_FUNCTION)==0)
				{
					if (x>0)
					{
						m_sb.AppendLine("}");
						m_sb.AppendLine();
					}
					m_sb.AppendLine("private void initParameters"+(x/PARAMETERS_INITS_PER_FUNCTION)+"()");
					m_sb.AppendLine("{");
				}
				// A derived parameter is created as CParameter<id> and any other as the usable
				// base class, both with the entries gathered in saveParameterDefaults.
				m_sb.AppendLine("m_parameters.Add("+getParameterID(p)+",new "+getParameterTypeName(p)+"(this){");
				foreach (CInitConstDefaultProperty propInit in m_initConstDefaultDict[p.id])
                {
                    m_sb.AppendLine(propInit.constDefaultPropertyName + " = " + propInit.constDefaultPropertyValue + ",");
                }
                // Strips the trailing "," together with the line break that AppendLine added after
                // it. The list always has at least the defaultConstID entry, so there is always a
                // comma to remove.
                m_sb.Length -= Environment.NewLine.Length + 1;
				x++;
				m_sb.AppendLine("});");
				m_sb.AppendLine();
			}
			m_sb.AppendLine("}"); 
			m_sb.AppendLine();
			m_sb.AppendLine("public override string name");
			m_sb.AppendLine("{");
			m_sb.AppendLine("get{return \""+a_ptable.name+"\";}");
			m_sb.AppendLine("}");

			m_sb.AppendLine("}//end C"+a_ptable.name+Environment.NewLine);
		}

		/// <summary>
		/// Writes the class text for one parameter, then collects its initializer entries. The
		/// dictionary entry starts false, and every writer of an override sets it true.
		/// </summary>
		private void addParameterClass(IParameter a_parameter)
		{
            m_derivedParameterTypeDict[a_parameter] = false;
		    // Remembers the buffer length so that a class turned out to be unneeded can be cut
		    // back later.
		    int nOldLength=m_sb.Length;
			beginNewClassForFunctions();
            // The per-protocol link lists are rebuilt for each parameter by initProtocolColumns.
            m_communicationParameterLinks.Clear();
			switch (a_parameter.Class.classtype)
			{
				case CClass.CLASSES.COMBO:
				case CClass.CLASSES.TOGGLE:
		            addComboParameterClass(a_parameter);
					break;
				case CClass.CLASSES.STRING:
				case CClass.CLASSES.PASSWORD:
		            addStringParameterClass(a_parameter);
					break;
				case CClass.CLASSES.VALUE:
		            addValueParameterClass(a_parameter);
					break;
				default:
					throw new Exception("Unbekannte Klasse:"+a_parameter.Class.ToString());
			}
			saveParameterDefaults(a_parameter);
		    // A parameter that needs no override is created from its base type, so the CParameterN
		    // class text written for it is cut off again. If any "override" appeared in that text,
		    // a flag was not set and the base type would lose behaviour, so this throws.
		    if (!m_derivedParameterTypeDict[a_parameter])
		    {
		        // nOldLength marks where this parameter's class text began.
		        string strCode=m_sb.ToString(nOldLength,m_sb.Length-nOldLength);
		        if (strCode.Contains("override"))
		        {
		            throw new InvalidOperationException();
		        }
		        m_sb.Length = nOldLength;
		    }
		}

		/// <summary>
		/// Combo and toggle parameters: range, linked table, value and name columns, the edit
		/// function and the toggle marker become overrides unless they are constant defaults.
		/// </summary>
		private void addComboParameterClass(IParameter a_parameter)
		{
			m_sb.AppendLine("private class CParameter"+getParameterID(a_parameter) + ":"+getUsableBaseClass("CComboParameter"));
			m_sb.AppendLine("{");

			addParameterClassBasics(a_parameter);

			CRange range=getRange(a_parameter);
			if (isRangeConst(a_parameter))
			{
                // Only the first language string of a constant range is stored.
                this.addInitConstDefault(a_parameter, "defaultConstRangeString","\""+ toCSString(range.beginString.linkedString.lstring.getString(0))+"\"");
			}
			else
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override string rangeString");
				m_sb.AppendLine("{get{");
				m_sb.Append("return ");
				addFunctionLinkedString(range.beginString,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Range");
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
			}

			if (isLinkedTableConst(a_parameter))
			{
				this.addInitConstDefault(a_parameter,"defaultConstLinkedTableName","\"" + toCSString(a_parameter.conversion.conversion.linkedString.lstring.getString(0))+"\"");
			}
			else
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override IBaseUserTable getLinkedTable()");
				m_sb.AppendLine("{");
				m_sb.Append("string strTable=");
				this.addLinkedString(a_parameter.conversion.conversion.linkedString,a_parameter,(CDependencySource)"Conversion");
				m_sb.AppendLine(";");
				// The generated getter returns null when the name is null or no user table has it.
				m_sb.AppendLine("if (strTable==null) return null;");
				m_sb.AppendLine("if (!m_database.userTables.ContainsKey(strTable)) return null;");
				m_sb.AppendLine("return m_database.userTables[strTable];");
				m_sb.AppendLine("}");
			}

			// "Value" and "Name" are the default columns and need no override.
			if(a_parameter.conversion.valueColumnName!="Value")
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override string getValueColumn()");
				m_sb.AppendLine("{");
				m_sb.AppendLine("return \""+toCSString(a_parameter.conversion.valueColumnName)+"\";");
				m_sb.AppendLine("}");
			}

			if(a_parameter.conversion.nameColumnName!="Name")
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override string getNameColumn()");
				m_sb.AppendLine("{");
				m_sb.AppendLine("return \""+toCSString(a_parameter.conversion.nameColumnName)+"\";");
				m_sb.AppendLine("}");
			}

			if (a_parameter.edit.isFunction)
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				addDoEditFunction(a_parameter);
			}			
			
			if( a_parameter.Class.classtype==CClass.CLASSES.TOGGLE)
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override bool isToggle");
				m_sb.AppendLine("{");
				m_sb.AppendLine("get{return true;}");
				m_sb.AppendLine("}");
			}


			m_sb.AppendLine("public CParameter"+getParameterID(a_parameter)+"(CBaseParameterTable a_parameterTable):base(a_parameterTable)");
			m_sb.AppendLine("{");
			m_sb.AppendLine(Environment.NewLine+"}");
			m_sb.AppendLine("}//end CParameter"+getParameterID(a_parameter)+Environment.NewLine);
		}

		/// <summary>
		/// Always becomes a derived class, because maxStringByteLength is always overridden;
		/// password parameters get int.MaxValue as their limit.
		/// </summary>
		private void addStringParameterClass(IParameter a_parameter)
		{
			m_sb.AppendLine("private class CParameter"+getParameterID(a_parameter)+ ":"+getUsableBaseClass("CStringParameter"));
			m_sb.AppendLine("{");
		    addParameterClassBasics(a_parameter);

			m_sb.AppendLine("public override int maxStringByteLength");
			m_sb.AppendLine("{");
		    m_derivedParameterTypeDict[a_parameter] = true;
            if (a_parameter.Class.classtype == CClass.CLASSES.STRING)
			{
				m_sb.AppendLine("get{return "+a_parameter.Class.stringLength+";}");
			}
			else
			{
				m_sb.AppendLine("get{return "+int.MaxValue+";}");
			}
			m_sb.AppendLine("}");

			// ASCII parameters also get a rangeString when a range is set; UTF parameters never
			// do.
			switch (a_parameter.range.stringType)
			{
				case CRange.StringType.ASCII:
					if (a_parameter.range.ToString()!="")
					{
						m_derivedParameterTypeDict[a_parameter] = true;
						m_sb.AppendLine("public override string rangeString");
						m_sb.AppendLine("{get{");
						m_sb.AppendLine("return \""+toCSString(a_parameter.range.ToString())+"\";");
						m_sb.AppendLine("}}");
					}
					m_derivedParameterTypeDict[a_parameter] = true;
					m_sb.AppendLine("public override StringType stringType");
					m_sb.AppendLine("{get{");
					m_sb.AppendLine("return StringType.ASCII;");
					m_sb.AppendLine("}}");
					break;
				case CRange.StringType.UTF:
					m_derivedParameterTypeDict[a_parameter] = true;
					m_sb.AppendLine("public override StringType stringType");
					m_sb.AppendLine("{get{");
					m_sb.AppendLine("return StringType.UTF8;");
					m_sb.AppendLine("}}");
					break;
				default:
					throw new Exception("Unknown stringType!");
			}

			if (a_parameter.edit.isFunction)
			{
				addDoEditFunction(a_parameter);
			}
			

			if (a_parameter.conversion.conversion.isFunction)
			{
				this.addParameterConversionFunction(a_parameter);
			}

			m_sb.AppendLine("public CParameter"+getParameterID(a_parameter)+"(CBaseParameterTable a_parameterTable):base(a_parameterTable)");
			m_sb.AppendLine("{");
			m_sb.AppendLine(Environment.NewLine+"}");
			m_sb.AppendLine("}//end CParameter"+getParameterID(a_parameter)+Environment.NewLine);
		}

		/// <summary>
		/// Writes both conversion overrides with the same function description; ConvertIn and
		/// ConvertOut make a direct call append ToProcessed or ToRaw. The raw or processed value
		/// reaches the function as the single implicit parameter.
		/// </summary>
		private void addParameterConversionFunction(IParameter a_parameter)
		{
            m_derivedParameterTypeDict[a_parameter] = true;
			m_sb.AppendLine("public override TConvertInResult getProcessedFromRaw(string a_strRawValue)");
			m_sb.AppendLine("{");
				
			m_sb.Append("CBaseLinkResolver[] implizitParams=");
			this.addImplizitParametersAsLinkResolver(new string[]{"a_strRawValue"});
			m_sb.AppendLine(";");
				
			m_sb.Append("return new TConvertInResult(");
			// The call result is passed to the TConvertInResult constructor; if addFunction writes
			// nothing, the constructor is called with no arguments.
			this.addFunction(a_parameter.conversion.conversion.function,a_parameter.parent.name,a_parameter,TFunctionType.ConvertIn,"implizitParams",(CDependencySource)"Conversion");
			m_sb.AppendLine(");");
			m_sb.AppendLine("}");

			m_sb.AppendLine("public override string getRawFromProcessed(string a_strProcValue)");
			m_sb.AppendLine("{");

			m_sb.Append("CBaseLinkResolver[] implizitParams=");
			this.addImplizitParametersAsLinkResolver(new string[]{"a_strProcValue"});
			m_sb.AppendLine(";");

			m_sb.Append("return ");
			this.addFunction(a_parameter.conversion.conversion.function,a_parameter.parent.name,a_parameter,TFunctionType.ConvertOut,"implizitParams",(CDependencySource)"Conversion");
			m_sb.AppendLine(";");
	
			m_sb.AppendLine("}");
		}

		/// <summary>
		/// Value parameters: min and max, step width or edit function, conversion format or
		/// function, and conversion factor become overrides or constant defaults.
		/// </summary>
		private void addValueParameterClass(IParameter a_parameter)
		{
			m_sb.AppendLine("private class CParameter"+getParameterID(a_parameter)+ ":"+getUsableBaseClass("CValueParameter"));
			m_sb.AppendLine("{");
		    addParameterClassBasics(a_parameter);

		    CRange range=getRange(a_parameter);
			// A complete-function range calls the same function in both getters. Example: a result
			// "0..100" gives minValue 0 and maxValue 100.
			if (range.isCompleteFunction)
			{
				if (range.beginString.ToString()!="")
				{
                    m_derivedParameterTypeDict[a_parameter] = true;
					m_sb.AppendLine("public override double minValue");
					m_sb.AppendLine("{get{");
					m_sb.AppendLine("double ret;");
					m_sb.Append("string strFunctionValue=");
					addFunctionLinkedString(range.beginString,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Range");
					m_sb.AppendLine(";");
					// A complete-function range returns one "min..max" string. The getters split
					// it at "..".
					m_sb.AppendLine("CMathHelper.tryParseDouble(strFunctionValue.Substring(0,strFunctionValue.IndexOf(\"..\")),out ret);");
					m_sb.AppendLine("return ret;");
					m_sb.AppendLine("}}");
					m_sb.AppendLine("public override double maxValue");
					m_sb.AppendLine("{get{");
					m_sb.AppendLine("double ret;");
					m_sb.Append("string strFunctionValue=");
					addFunctionLinkedString(range.beginString,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Range");
					m_sb.AppendLine(";");
					m_sb.AppendLine("CMathHelper.tryParseDouble(strFunctionValue.Substring(strFunctionValue.IndexOf(\"..\")+2),out ret);");
					m_sb.AppendLine("return ret;");
					m_sb.AppendLine("}}");
				}
			}
			else
			{
				if (isMinValueConst(a_parameter))
				{
					// An empty constant bound writes no entry, which leaves the base default.
					string strValue=range.beginString.linkedString.lstring.ToString();
					if (strValue!="")
					{
						addInitConstDefault(a_parameter,"defaultConstMinValue",strValue);
					}
				}
				else
				{
                    m_derivedParameterTypeDict[a_parameter] = true;
					m_sb.AppendLine("public override double minValue");
					m_sb.AppendLine("{get{");
					m_sb.AppendLine("double ret;");
					m_sb.Append("CMathHelper.tryParseDouble(");
					addFunctionLinkedString(range.beginString,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Range");
					m_sb.AppendLine(",out ret);");
					m_sb.AppendLine("return ret;");
					m_sb.AppendLine("}}");
				}
				if (isMaxValueConst(a_parameter))
				{
					string strValue=range.endString.linkedString.lstring.ToString();
					if (strValue!="")
					{
						addInitConstDefault(a_parameter,"defaultConstMaxValue",strValue);
					}
				}
				else
				{
                    m_derivedParameterTypeDict[a_parameter] = true;
					m_sb.AppendLine("public override double maxValue");
					m_sb.AppendLine("{get{");
					m_sb.AppendLine("double ret;");
					m_sb.Append("CMathHelper.tryParseDouble(");
					addFunctionLinkedString(range.endString,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Range");
					m_sb.AppendLine(",out ret);");
					m_sb.AppendLine("return ret;");
					m_sb.AppendLine("}}");
				}
			}
			if (a_parameter.edit.isFunction)
			{
				addDoEditFunction(a_parameter);
			}
			else
			{
				// A non-function edit entry is the step width; a value that does not parse gives 1
				// at runtime.
				if (a_parameter.edit.ToString()!="")
				{
					m_derivedParameterTypeDict[a_parameter] = true;
					m_sb.AppendLine("public override double stepWidth");
					m_sb.AppendLine("{");
					m_sb.AppendLine("get{");
					m_sb.AppendLine("double fRet;");
					m_sb.Append("string strRet=");
					this.addLinkedString(a_parameter.edit.linkedString,a_parameter,(CDependencySource)"Edit");
					m_sb.AppendLine(";");
					m_sb.AppendLine("if (CMathHelper.tryParseDouble(strRet,out fRet)) return fRet;");
					m_sb.AppendLine("return 1;");
					m_sb.AppendLine("}}");
				}
			}


			if (a_parameter.conversion.conversion.isFunction)
			{
				this.addParameterConversionFunction(a_parameter);
			}
			else
			{
				if (this.isConversionFormatConst(a_parameter))
				{
					if (isConstConversionFormatRequired(a_parameter))
					{
						this.addInitConstDefault(a_parameter, "defaultConstFormatEditValue","\"" + toCSString(a_parameter.conversion.valueFormat.lstring.getString(0))+"\"");
					}
				}
				else
				{
					m_derivedParameterTypeDict[a_parameter] = true;
					m_sb.AppendLine("protected override string formatEditValue");
					m_sb.AppendLine("{");
					m_sb.AppendLine("get{");
					m_sb.Append("return ");
					addLinkedString(a_parameter.conversion.valueFormat,a_parameter,(CDependencySource)"Conversion");
					m_sb.AppendLine(";}");
					m_sb.AppendLine("}");
				}
			}
			// Functions, links and translated strings need a runtime getter that parses the text;
			// only a plain constant can become an initializer entry.
			if (a_parameter.conversion.conversionFactor.isFunction||a_parameter.conversion.conversionFactor.linkedString.isLink||(!a_parameter.conversion.conversionFactor.linkedString.lstring.isInvariant))
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("protected override double conversionFactor");
				m_sb.AppendLine("{");
				m_sb.AppendLine("get{");
				m_sb.AppendLine("double fRet=1.0;");
				m_sb.Append("CMathHelper.tryParseDouble(");
				addFunctionLinkedString(a_parameter.conversion.conversionFactor,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Conversion");
				m_sb.AppendLine(",out fRet);");
				m_sb.AppendLine("return fRet;");
				m_sb.AppendLine("}");
				m_sb.AppendLine("}");
			}
			else
			{
				String strConversionFactor=a_parameter.conversion.conversionFactor.linkedString.lstring.getString(0);
				// A constant factor of 1 or empty is the default and is not emitted.
				if ((strConversionFactor!="1")&&(strConversionFactor!=""))
				{
					addInitConstDefault(a_parameter,"defaultConstConversionFactor",strConversionFactor);
				}
			}

			m_sb.AppendLine("public CParameter"+getParameterID(a_parameter)+"(CBaseParameterTable a_parameterTable):base(a_parameterTable)");
			m_sb.AppendLine("{");
			m_sb.AppendLine(Environment.NewLine+"}");
			m_sb.AppendLine("}//end CParameter"+getParameterID(a_parameter)+Environment.NewLine);
		}

		/// <summary>
		/// Needs the entry that addParameterClass set for the parameter; the dictionary indexer
		/// throws KeyNotFoundException otherwise.
		/// </summary>
		private String getParameterTypeName(IParameter a_parameter)
		{
			if (m_derivedParameterTypeDict[a_parameter])
			{
				return "CParameter"+this.getParameterID(a_parameter);
			}
			switch (a_parameter.Class.classtype)
			{
				case CClass.CLASSES.VALUE:
					return getUsableBaseClass("CValueParameter");
				case CClass.CLASSES.STRING:
				case CClass.CLASSES.PASSWORD:
					return getUsableBaseClass("CStringParameter");
				case CClass.CLASSES.COMBO:
				case CClass.CLASSES.TOGGLE:
					return getUsableBaseClass("CComboParameter");
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Example: id 255 gives "0x000000ff" in hex-saved databases and "255" otherwise; both are
		/// emitted as integer literals.
		/// </summary>
		private string getParameterID(IParameter a_parameter)
		{
			if (this.m_db.saveWithHex)
			{
				return "0x"+(a_parameter.id).ToString("x8");
			}
			else
			{
				return ""+(a_parameter.id);
			}	
		}

		private string getParameterID(int a_nID)
		{
			if (this.m_db.saveWithHex)
			{
				return "0x"+(a_nID).ToString("x8");
			}
			else
			{
				return ""+(a_nID);
			}	
		}

		/// <summary>
		/// Writes a doEdit override. If addFunction writes nothing, the buffer is cut back to
		/// nLength so no partial method remains, while the derived flag stays set. A successful
		/// edit without an edit object marks the value as changed and sets the modified flag.
		/// </summary>
		private void addDoEditFunction(IParameter a_parameter)
		{
            m_derivedParameterTypeDict[a_parameter] = true;
            int nLength=m_sb.Length;
			m_sb.AppendLine("public override IEditActionResult doEdit(IBaseTreeNode a_treeNode,IList<IDelayedOperation> a_delayedOperations)");
			m_sb.AppendLine("{");
			m_sb.Append("IEditActionResult ret=");
			if (!this.addFunction(a_parameter.edit.function,a_parameter.parent.name,a_parameter,TFunctionType.Edit,null,(CDependencySource)"Edit","a_delayedOperations"))
			{
				m_sb.Length=nLength;
				return;
			}
			m_sb.AppendLine(";");
			m_sb.AppendLine("if ((ret.result==TResult.OK)&&(ret.editObject==null))");
			m_sb.AppendLine("    {");
			m_sb.AppendLine("    onParameterValueChanged();");
			m_sb.AppendLine("    if (!this.modifiedFlag) this.modifiedFlag=true;");
			m_sb.AppendLine("    }");
			m_sb.AppendLine("return ret;");
			m_sb.AppendLine("}");
		}

		private bool isEmpty(CFunctionLinkedString a_fls)
		{
			if (a_fls.isFunction)
			{
				return false;
			}
			else
			{
				return this.isEmpty(a_fls.linkedString);
			}
		}

		/// <summary>
		/// Links and translated strings count as non-empty; only an invariant string whose first
		/// text is empty or null is empty.
		/// </summary>
		private bool isEmpty(CLinkedString a_linkedString)
		{
			if (a_linkedString.isLink)
			{
				return false;
			}
			if (!a_linkedString.lstring.isInvariant)
			{
				return false;
			}
			return string.IsNullOrEmpty(a_linkedString.lstring.getString(0));
		}

		/// <summary>
		/// Writes overrides for name, shortName, default value, unit, comment, help and the six
		/// action hooks whenever they are not constant; constant ones become initializer entries in
		/// saveParameterDefaults.
		/// </summary>
		private void addParameterClassBasics(IParameter a_parameter)
		{
			if (!isNameConst(a_parameter))
			{
			    m_derivedParameterTypeDict[a_parameter] = true;
                m_sb.AppendLine("public override string name");
				m_sb.AppendLine("{get{");
				m_sb.Append("return ");
				this.addFunctionLinkedString(a_parameter.name,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Name");
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
			}
			
			if(!isShortNameConst(a_parameter))
			{
                m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override string shortName");
				m_sb.AppendLine("{get{");
				m_sb.Append("return ");
				addLinkedString(a_parameter.shortName,a_parameter,(CDependencySource)"ShortName");
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
			}

			// A default of "0" is not emitted, presumably because it is the base class default.
			if (!isDefaultValueConst(a_parameter)&&getDefaultValue(a_parameter).ToString()!="0")
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override string defaultValue");
				m_sb.AppendLine("{get{");
				m_sb.Append("return ");
				this.addFunctionLinkedString(getDefaultValue(a_parameter),a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Default");
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
			}

			// Only the raw Default is checked here, not a dependency default.
			if ((a_parameter.Default.isFunction)||(a_parameter.Default.linkedString.isLink))
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override bool isDefaultValueConst");
				m_sb.AppendLine("{get{return false;}}");
			}
			
			if (!isUnitConst(a_parameter))
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override string unit");
				m_sb.AppendLine("{get{");
				m_sb.Append("return ");
				this.addFunctionLinkedString(a_parameter.unit,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Unit");
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
			}

			if (!isCommentConst(a_parameter))
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override string comment");
				m_sb.AppendLine("{get{");
				m_sb.Append("return ");
				this.addFunctionLinkedString(a_parameter.comment,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Comment");
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
			}

			if (!isHelpConst(a_parameter))
			{
				m_derivedParameterTypeDict[a_parameter] = true;
				m_sb.AppendLine("public override string help");
				m_sb.AppendLine("{get{");
				m_sb.Append("return ");
				this.addFunctionLinkedString(a_parameter.help,a_parameter,a_parameter.parent.name,TFunctionType.ReturnOne,(CDependencySource)"Help");
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
			}

		    if (this.addActionFunctionCall(a_parameter.parent.name,a_parameter,"preRead",a_parameter.preRead,(CDependencySource)"PreRead"))
		    {
                m_derivedParameterTypeDict[a_parameter] = true;
            }
			if (this.addActionFunctionCall(a_parameter.parent.name,a_parameter,"preWrite",a_parameter.preWrite,(CDependencySource)"PreWrite"))
            {
                m_derivedParameterTypeDict[a_parameter] = true;
            }
			if (this.addActionFunctionCall(a_parameter.parent.name,a_parameter,"preEdit",a_parameter.preEdit,(CDependencySource)"PreEdit"))
            {
                m_derivedParameterTypeDict[a_parameter] = true;
            }
			if (this.addActionFunctionCall(a_parameter.parent.name,a_parameter,"postRead",a_parameter.postRead,(CDependencySource)"PostRead"))
            {
                m_derivedParameterTypeDict[a_parameter] = true;
            }
			if (this.addActionFunctionCall(a_parameter.parent.name,a_parameter,"postWrite",a_parameter.postWrite,(CDependencySource)"PostWrite"))
            {
                m_derivedParameterTypeDict[a_parameter] = true;
            }
			if (this.addActionFunctionCall(a_parameter.parent.name,a_parameter,"postEdit",a_parameter.postEdit,(CDependencySource)"PostEdit"))
            {
                m_derivedParameterTypeDict[a_parameter] = true;
            }
		}

		/// <summary>
		/// Builds the communicationColumns entry: one text per protocol, taken from the parameter's
		/// column named after that protocol. Example: a column "CMD" gives "CMD", while two plain
		/// entries such as "A,B" throw.
		/// </summary>
		private void initProtocolColumns(IParameter a_parameter)
		{
			StringBuilder sb=new StringBuilder();
			sb.Append("new string[]{");
		    int i=0;
			foreach(string strIndex in this.m_sdcNameIndexes)
			{
				// Adds one link list per protocol in the same order as m_sdcNameIndexes, so index
				// i lines up with the protocol at i. The lists are cleared for each parameter in
				// addParameterClass.
				this.m_communicationParameterLinks.Add(new List<int>());
			    bool bCommAdded=false;
			    int j=a_parameter.getOtherColumnIndex(strIndex);
				if (j>=0)
				{
					string strCommOrPLinks=a_parameter.otherColumns[j];
					if (!string.IsNullOrEmpty(strCommOrPLinks))
					{
						// Entries are split on ","; each one is either a parameter link or a
						// command.
						string[] strCommands=strCommOrPLinks.Split(',');
						for (int k=0;k<strCommands.Length;k++)
						{
							// Entries starting with "&" are parameter links. Any other entry is
							// the single communication command allowed per column.
							if (strCommands[k].StartsWith("&"))
							{
								CLink link=new CLink(strCommands[k],a_parameter.parent.parent.parent,false);
								if (link==null)
								{
							    throw new Exception("In Kommunikationsspalten dürfen nur Verweise auf Parameter stehen (ID:"+this.getParameterID(a_parameter)+")");
								}
								if (link.column!="")
								{
							    throw new Exception("In Kommunikationsspalten dürfen nur Verweise auf Parameter stehen und nicht auf Parametereigenschaften (ID:"+this.getParameterID(a_parameter)+")");
								}
								if (link.target!=CLink.TARGET.PARAMETER)
								{
							    throw new Exception("In Kommunikationsspalten dürfen nur Verweise auf Parameter stehen und nicht z.B. &T Verweise (ID:"+this.getParameterID(a_parameter)+")");
								}
								this.m_communicationParameterLinks[i].Add(link.linkedID);
							}
							else if(bCommAdded)
							{
								throw new Exception("In Kommunikationsspalten darf max. 1 Kommunikationsbefehl stehen, nicht mehrere. (ID:"+this.getParameterID(a_parameter)+")");
							}
							else
							{
								sb.Append("\""+strCommands[k]+"\",");
								bCommAdded=true;
							}
						}
					}
				}
			    // With no explicit command in the column, 4.2+ databases use the parameter's
			    // commID, and older ones emit null.
			    if (!bCommAdded)
			    {
					if (m_db._STATIC.isVersion42OrNewer)
					{
						// The cast assumes a CAbsolutObjectParameter, whose commID serves as the
						// fallback command.
						string strAbsolutCommand=((CAbsolutObjectParameter)a_parameter).commID;
						if (string.IsNullOrEmpty(strAbsolutCommand))
						{
							sb.Append("null,");
						}
						else
						{
							sb.Append("\""+strAbsolutCommand+"\",");
						}
					}
					else
					{
						sb.Append("null,");
					}
			    }
			    i++;
			}
			if (m_sdcNameIndexes.Count>0)
			{
				sb.Length-=1;  //entferne Komme an letzter stelle
			}
			sb.Append("}");
			addInitConstDefault(a_parameter,"communicationColumns",sb.ToString());
		}

		/// <summary>
		/// Adds every dependency link to each protocol's list, after the links from the
		/// communication columns. A link with a column throws; in 4.2+ databases the link is
		/// resolved from the parameter and its target's ID is used.
		/// </summary>
		private void initDependencyParams(IParameter a_parameter)
		{
			for(int i=0;i<this.m_sdcNameIndexes.Count;i++)
			{
				List<int> CommParamLinks = this.m_communicationParameterLinks[i];
				foreach (CLink lk in a_parameter.dependencyParams)
				{
					if (lk.column!="")
					{
						throw new Exception("In der DependencyParams-Spalte dürfen nur Verweise auf Parameter stehen und nicht auf Parametereigenschaften (ID:"+this.getParameterID(a_parameter)+")");
					}
					if (m_db._STATIC.isVersion42OrNewer)
					{
						// From 4.2 links are resolved relative to the parameter. Before that, only
						// direct parameter links are accepted.
						CAbsolutObjectParameter link=lk.resolveParameterLink((CAbsolutObjectParameter)a_parameter,true);
						CommParamLinks.Add(link.id);
					}
					else
					{
						if (lk.target!=CLink.TARGET.PARAMETER)
						{
							throw new Exception("In der DependencyParams-Spalte dürfen nur Verweise auf Parameter stehen und nicht z.B. &T Verweise (ID:"+this.getParameterID(a_parameter)+")");
						}
						CommParamLinks.Add(lk.linkedID);
					}
				}
			}
		}

		/// <summary>
		/// Example: a 4.2+ status parameter gives Visible 8 + Read 32 + Write 64 + Status 128 =
		/// 232, emitted as "(TParameterFlags)232".
		/// </summary>
		private void setParameterFlags(IParameter a_parameter)
		{
			// Parameters are always visible. 4.2+ databases always get read and write, and older
			// ones take them from state. Execute also sets Write, and Direct is used only for DTM.
			TParameterFlags pf=0;
			pf|=TParameterFlags.Visible;
			if (m_db._STATIC.isVersion42OrNewer)
			{
				pf|=TParameterFlags.Read;
				pf|=TParameterFlags.Write;
			}
			else
			{
                if (a_parameter.state.read) { pf |= TParameterFlags.Read; }
                if (a_parameter.state.write) { pf |= TParameterFlags.Write; }
			}
			if (a_parameter.state.action) { pf |= TParameterFlags.Action; }
			if (a_parameter.state.checkDeviceBeforeOpening) { pf |= TParameterFlags.Communication; }
			if (a_parameter.state.execute) { pf |= TParameterFlags.Write | TParameterFlags.Execute; }

			if (a_parameter.state.keepUnchangedByLoadingDefaults) { pf|=TParameterFlags.KeepUnchangedByLoadingDefault; }
			if (a_parameter.state.status) { pf|=TParameterFlags.Status ; }
			if (a_parameter.state.info) { pf|=TParameterFlags.Info ; }
			if ((m_platform == TargetPlatform.DTM) && a_parameter.state.direct) { pf|=TParameterFlags.Direct ; }
			
			addInitConstDefault(a_parameter, "defaultFlags", "(TParameterFlags)" + (int)pf);
		}

		/// <summary>
		/// Emits directCommunicationDependentParameters only when some protocol has links, with
		/// rows in m_sdcNameIndexes order. Example: two protocols with [5] and [] give new
		/// int[][]{new int[]{5},new int[]{}}, with the IDs formatted by getParameterID.
		/// </summary>
		private void addDirectCommunicationParameterLinks(IParameter a_parameter)
		{
		    int nNumLinks=0;
			if (m_communicationParameterLinks.Count>0)
			{
		        foreach(List<int> liCommandDepLinks in m_communicationParameterLinks)
		        {
		            nNumLinks+=liCommandDepLinks.Count;
		        }
			}
		    if (nNumLinks>0)
		    {
                StringBuilder sb = new StringBuilder();
                sb.Append("new int[][]{");
                for (int i=0; i<this.m_sdcNameIndexes.Count; i++)
                {
                    List<int> liCommandDepLinks=m_communicationParameterLinks[i];
                    sb.Append("new int[]{");
                    foreach(int nID in liCommandDepLinks)
                    {
                        sb.Append(getParameterID(nID)+",");
                    }
                    if (liCommandDepLinks.Count>0)
                    {
                        sb.Length--; //entferne letztes ,
                    }
                    sb.Append("},");
                }

                // Removes the trailing "}," separator of the last protocol array. This is reached
                // only when at least one protocol exists, because nNumLinks>0.
                sb.Length -= 1;
                sb.Append("}");
                addInitConstDefault(a_parameter, "directCommunicationDependentParameters", sb.ToString());
		    }
        }

        /// <summary>
        /// Only 4.2+ parameters link to their object parameter entry.
        /// </summary>
        private void initObjectParameterLink(IParameter a_parameter)
        {
			if (m_db._STATIC.isVersion42OrNewer)
			{
				// The link index is the entry's position in the sorted object parameter
				// collection, which must match the order in the generated links list.
				int objectParameterLinkIndex = ((CObjectParameterTable)a_parameter.parent).objectParameters.IndexOfKey(((CAbsolutObjectParameter)a_parameter).objectParameterEntry.id);
				addInitConstDefault(a_parameter, "objectParameterLink", "m_database.currentObjectParameterTable.links[" + objectParameterLinkIndex + "]");
			}
        }

		/// <summary>
		/// A non-empty dependency default overrides the normal default.
		/// </summary>
		private CFunctionLinkedString getDefaultValue(IParameter a_parameter)
		{
			if (a_parameter.dependencyDefault.ToString()!="")
			{
				return a_parameter.dependencyDefault;
			}
			return a_parameter.Default;
		}

		/// <summary>
		/// Constant means no function, no link and an invariant text; translated defaults count as
		/// non-constant.
		/// </summary>
		private bool isDefaultValueConst(IParameter a_parameter)
		{
			CFunctionLinkedString ddefault=getDefaultValue(a_parameter);
			if (ddefault.isFunction)
			{
				return false;
			}
			if (ddefault.linkedString.isLink)
			{
				return false;
			}
			return ddefault.linkedString.lstring.isInvariant;
		}

		private bool isUnitConst(IParameter a_parameter)
		{
			CFunctionLinkedString unit=a_parameter.unit;
			if (unit.isFunction)
			{
				return false;
			}
			if (unit.linkedString.isLink)
			{
				return false;
			}
			return unit.linkedString.lstring.isInvariant;
		}

		/// <summary>
		/// Non-value parameters and complete-function ranges count as non-constant.
		/// </summary>
		private bool isMinValueConst(IParameter a_parameter)
		{
			if (a_parameter.Class.classtype!=CClass.CLASSES.VALUE)
			{
				return false;
			}
			CRange range=getRange(a_parameter);
			if (range.isCompleteFunction)
			{
				return false;
			}
			else
			{
				if (range.beginString.isFunction)
				{
					return false;
				}
				if (range.beginString.linkedString.isLink)
				{
					return false;
				}
				return range.beginString.linkedString.lstring.isInvariant;
			}
		}
		
		private bool isMaxValueConst(IParameter a_parameter)
		{
			if (a_parameter.Class.classtype!=CClass.CLASSES.VALUE)
			{
				return false;
			}
			CRange range=getRange(a_parameter);
			if (range.isCompleteFunction)
			{
				return false;
			}
			else
			{
				if (range.endString.isFunction)
				{
					return false;
				}
				if (range.endString.linkedString.isLink)
				{
					return false;
				}
				return range.endString.linkedString.lstring.isInvariant;
			}
		}
		
		
		/// <summary>
		/// Matches the override rule in addParameterClassBasics: a default of "0" writes neither an
		/// override nor an entry.
		/// </summary>
		private void setConstDefaultValue(IParameter a_parameter)
		{
			if ((isDefaultValueConst(a_parameter))&&getDefaultValue(a_parameter).ToString()!="0")
			{
				addInitConstDefault(a_parameter,"defaultConstDefaultValue","\"" +
					toCSString(getDefaultValue(a_parameter).linkedString.lstring.getString(0))+"\"");
			}
		}

		private void setConstUnit(IParameter a_parameter)
		{
			if ((isUnitConst(a_parameter))&&a_parameter.unit.ToString()!="")
			{
				addInitConstDefault(a_parameter, "defaultConstUnit","\"" + toCSString(a_parameter.unit.linkedString.lstring.getString(0))+"\"");
			}
		}

		/// <summary>
		/// Dimension and ID increment are written only for arrays, meaning a dimension above 1.
		/// </summary>
		private void setDimension(IParameter a_parameter)
		{
			if (a_parameter.Class.dimension>1)
			{
				addInitConstDefault(a_parameter,"dimension",a_parameter.Class.dimension+"");
				addInitConstDefault(a_parameter,"dimensionIDInc",a_parameter.Class.dimensionIDInc+"");
			}
		}

		/// <summary>
		/// Name, comment and help count as constant even when translated; setConstName then stores
		/// the language id instead of the text.
		/// </summary>
		private bool isNameConst(IParameter a_parameter)
		{
			if (a_parameter.name.isFunction)
			{
				return false;
			}
			return (!a_parameter.name.linkedString.isLink);
		}
		
		/// <summary>
		/// shortName is a plain linked string, and translated ones count as non-constant.
		/// </summary>
		private bool isShortNameConst(IParameter a_parameter)
		{
			if (a_parameter.shortName.isLink)
			{
				return false;
			}
			return a_parameter.shortName.lstring.isInvariant;
		}

		private bool isCommentConst(IParameter a_parameter)
		{
			if (a_parameter.comment.isFunction)
			{
				return false;
			}
			return (!a_parameter.comment.linkedString.isLink);
		}

		private bool isHelpConst(IParameter a_parameter)
		{
			if (a_parameter.help.isFunction)
			{
				return false;
			}
			return (!a_parameter.help.linkedString.isLink);
		}

		private void setConstName(IParameter a_parameter)
		{
			if (isNameConst(a_parameter))
			{
				if (a_parameter.name.linkedString.lstring.isInvariant)
				{
                    this.addInitConstDefault(a_parameter, "defaultConstName","\""+toCSString(a_parameter.name.linkedString.lstring.getString(0))+"\"");
                }
				else
				{
					this.addInitConstDefault(a_parameter,"defaultConstNameLangID",a_parameter.name.linkedString.lstring.id+"");
				}
			}
		}

		private void setConstShortName(IParameter a_parameter)
		{
			if (isShortNameConst(a_parameter)&&(a_parameter.shortName.lstring.getString(0)!=""))
			{
                this.addInitConstDefault(a_parameter, "defaultConstShortName","\""+toCSString(a_parameter.shortName.lstring.getString(0))+"\"");
			}
		}

		private void setConstComment(IParameter a_parameter)
		{
			if (isCommentConst(a_parameter))
			{
				
				if (a_parameter.comment.linkedString.lstring.isInvariant)
				{
					if (a_parameter.comment.linkedString.lstring.getString(0)!="")
					{
		                this.addInitConstDefault(a_parameter, "defaultConstComment", "\"" +
			                toCSString(a_parameter.comment.linkedString.lstring.getString(0))+"\"");
					}
				}
				else
				{
		            this.addInitConstDefault(a_parameter, "defaultConstCommentLangID",
			            a_parameter.comment.linkedString.lstring.id+"");
					
				}
			}
		}

		private void setConstHelp(IParameter a_parameter)
		{
			if (isHelpConst(a_parameter))
			{
				if (a_parameter.help.linkedString.lstring.isInvariant)
				{
					if (a_parameter.help.linkedString.lstring.getString(0)!="")
					{
		                this.addInitConstDefault(a_parameter, "defaultConstHelp", "\"" +
			                toCSString(a_parameter.help.linkedString.lstring.getString(0))+"\"");
					}
				}
				else
				{
		            this.addInitConstDefault(a_parameter, "defaultConstHelpLangID",
			            a_parameter.help.linkedString.lstring.id+"");
				}
			}
		}

		/// <summary>
		/// Only the begin text of the range is checked.
		/// </summary>
		private bool isRangeConst(IParameter a_parameter)
		{
			CRange range=getRange(a_parameter);
			if(range.beginString.isFunction)
			{
				return false;
			}
			if (range.beginString.linkedString.isLink)
			{
				return false;
			}
			return (range.beginString.linkedString.lstring.isInvariant);
		}

		/// <summary>
		/// Example: an empty dependency range falls back to range.
		/// </summary>
		private CRange getRange(IParameter a_parameter)
		{
			// A non-empty dependency range overrides the normal range. getDefaultValue applies the
			// same rule to defaults.
			if (a_parameter.dependencyRange.ToString()!="")
			{
				return a_parameter.dependencyRange;
			}
			else
			{
				return a_parameter.range;
			}
		}

		private bool isLinkedTableConst(IParameter a_parameter)
		{
			if ( a_parameter.conversion.conversion.isFunction)
			{
				return false;
			}
			if (a_parameter.conversion.conversion.linkedString.isLink)
			{
				return false;
			}
			return a_parameter.conversion.conversion.linkedString.lstring.isInvariant;
		}

		/// <summary>
		/// The conversion format is constant when it is neither a link nor translated; an empty
		/// constant writes no entry.
		/// </summary>
		private bool isConversionFormatConst(IParameter a_parameter)
		{
			if (a_parameter.conversion.valueFormat.isLink)
			{
				return false;
			}
			return a_parameter.conversion.valueFormat.lstring.isInvariant;
		}

		private bool isConstConversionFormatRequired(IParameter a_parameter)
		{
			return a_parameter.conversion.valueFormat.lstring.getString(0)!="";
		}

		/// <summary>
		/// Written first for every parameter, so the initializer list is never empty.
		/// </summary>
		private void setConstID(IParameter a_parameter)
		{
            addInitConstDefault(a_parameter, "defaultConstID",getParameterID(a_parameter) + "");
		}

		/// <summary>
		/// The entries are appended in call order, which becomes the order of the generated
		/// initializer.
		/// </summary>
		private void saveParameterDefaults(IParameter a_parameter)
		{
			setConstID(a_parameter);
			setConstName(a_parameter);
			setConstShortName(a_parameter);
			setConstComment(a_parameter);
			setConstHelp(a_parameter);
			setConstDefaultValue(a_parameter);
			setConstUnit(a_parameter);
			setDimension(a_parameter);
			setParameterFlags(a_parameter);
			// Must run before addDirectCommunicationParameterLinks, which reads the per-protocol
			// lists this fills. initDependencyParams appends to those same lists.
			initProtocolColumns(a_parameter);
		    initObjectParameterLink(a_parameter);
		    initDependencyParams(a_parameter);
            // Function parameters and direct dependencies gathered while the parameter class was
            // generated become object initializer entries. They have to be collected before the
            // next parameter clears those lists.
            foreach (CInitConstDefaultProperty initCDefProp in this.getEndClassInits())
            {
                if (!m_initConstDefaultDict.ContainsKey(a_parameter.id))
                {
                    m_initConstDefaultDict.Add(a_parameter.id, new List<CInitConstDefaultProperty>());
                }
                m_initConstDefaultDict[a_parameter.id].Add(initCDefProp);
            }
            addDirectCommunicationParameterLinks(a_parameter);
        }

        /// <summary>
        /// Appends an entry for the parameter and creates its list on first use.
        /// </summary>
        private void addInitConstDefault(IParameter a_parameter,string a_strProperyName,string a_strPropertyValue)
        {
            if (!m_initConstDefaultDict.ContainsKey(a_parameter.id))
            {
                m_initConstDefaultDict.Add(a_parameter.id,new List<CInitConstDefaultProperty>());
            }
            m_initConstDefaultDict[a_parameter.id].Add(new CInitConstDefaultProperty() { constDefaultPropertyName = a_strProperyName, constDefaultPropertyValue = a_strPropertyValue });
		}
		#endregion ParameterTable
		#region ProtocolTables

		private void addSdcTables()
		{
			foreach (CProtocolTable pt in m_db._VERSION.ProtocolTables)
			{
				addProtocolTable(pt);
			}
		}

		/// <summary>
		/// Writes a protocol table class: fixed texts, communication parameter names and values,
		/// sdcNr, and a constructor holding the collected initializers. The texts are escaped, and
		/// the protocol name may be translated.
		/// </summary>
		private void addProtocolTable(CProtocolTable a_ptable)
		{
			beginNewClassForFunctions();
			m_sb.AppendLine("public class C"+a_ptable.tableName+":"+getUsableBaseClass("CBaseSdcTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public override string protocolName");
			m_sb.AppendLine("{");
			m_sb.Append("get{return ");
			addLString(a_ptable.protocolName);
			m_sb.AppendLine(";}");
			m_sb.AppendLine("}");
			
			
			m_sb.AppendLine("public override string library");
			m_sb.AppendLine("{");
			m_sb.Append("get{return \"");
			m_sb.Append(toCSString(a_ptable.library));
			m_sb.AppendLine("\";}");
			m_sb.AppendLine("}");
			
			m_sb.AppendLine("public override string dataSource");
			m_sb.AppendLine("{");
			m_sb.Append("get{return \"");
			m_sb.Append(toCSString(a_ptable.dataSource));
			m_sb.AppendLine("\";}");
			m_sb.AppendLine("}");
			
			m_sb.AppendLine("public override bool hidden");
			m_sb.AppendLine("{");
			if (a_ptable.hidden)
			{
				m_sb.AppendLine("get{return true;}");
			}
			else
			{
				m_sb.AppendLine("get{return false;}");
			}
			m_sb.AppendLine("}");
			
			
			
			m_sb.AppendLine("public override bool addressInfobar");
			m_sb.AppendLine("{");
			m_sb.AppendLine("get{return "+(a_ptable.addressInfoBar.ToString().ToLowerInvariant())+";}");
			m_sb.AppendLine("}");
			
			// A negative linked ID means no address; otherwise the address must be a whole
			// parameter link.
			if (a_ptable.address.linkedID>=0)
			{
				if (a_ptable.address.target!=CLink.TARGET.PARAMETER)
				{
					throw new Exception("Bei ADDRESS in einer _MAIN Tabelle muss ein Parameterverweis stehen.");
				}
				if (a_ptable.address.column!="")
				{
					throw new Exception("Bei ADDRESS in einer _MAIN Tabelle muss ein Parameterverweis stehen.");
				}
				m_sb.AppendLine("public override IBaseParameter address");
				m_sb.AppendLine("{");
				m_sb.AppendLine("get{return  m_database.currentParameterTable.parameters["+a_ptable.address.linkedID+"];}");
				m_sb.AppendLine("}");
			}
					
			m_sb.AppendLine("public override string[] getCommunicationParameterNames()");
			m_sb.AppendLine("{");
			m_sb.AppendLine("return new string[]{");
			// The names and the value switch enumerate communicationParameters in the same order.
			foreach (KeyValuePair<String,CFunctionLinkedString> kvp in a_ptable.communicationParameters)
			{
				m_sb.AppendLine("\""+toCSString(kvp.Key)+"\",");
			}
			
			if (a_ptable.communicationParameters.Count>0)
			{
				// Removes the last "," together with its line break.
				m_sb.Length=m_sb.Length-1-Environment.NewLine.Length;
			}
			
			m_sb.AppendLine("};");
			m_sb.AppendLine("}");
			
			
			m_sb.AppendLine("public override string getCommunicationParameterValue(string a_strParameterName)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("switch(a_strParameterName)");
			m_sb.AppendLine("{");
			foreach (KeyValuePair<String,CFunctionLinkedString> kvp in a_ptable.communicationParameters)
			{
				m_sb.AppendLine("case \""+toCSString(kvp.Key)+"\":");
				m_sb.Append("return ");
				// Values are looked up with the protocol table's name as the current table and no
				// parameter.
				this.addFunctionLinkedString(kvp.Value,null,a_ptable.tableName,TFunctionType.ReturnOne,(CDependencySource)"");
				m_sb.AppendLine(";");
			}
			
			
			m_sb.AppendLine("default: return null;");
			m_sb.AppendLine("}");
			
			m_sb.AppendLine("}");
			
			
			
			
			
			m_sb.AppendLine("public override int sdcNr");
			m_sb.AppendLine("{");
			m_sb.Append("get{return ");
			m_sb.Append(m_nSdcNr);
			m_sb.AppendLine(";}");
			m_sb.AppendLine("}");
			m_sb.AppendLine("public C"+a_ptable.tableName+"(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			this.endClassForFunctions();
			m_sb.AppendLine("}//end Konstruktor");
			m_sb.AppendLine("}// End C"+a_ptable.tableName);
			// The protocol index and sdcNr follow the order in which tables are generated.
			// Protocol tables are generated before parameter tables, which rely on
			// m_sdcNameIndexes.
			this.m_sdcNameIndexes.Add(a_ptable.tableName);
			m_nSdcNr++;
		}
		#endregion ProtocolTables
		#region SeparatorTable
		/// <summary>
		/// Each separator entry gets a registration in the constructor and a nested class with a
		/// name getter, both keyed by the entry id.
		/// </summary>
		private void addSeparatorTable()
		{
			m_sb.AppendLine("public class CSeparatorTable:"+getUsableBaseClass("CBaseSeparatorTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public CSeparatorTable(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("m_rows=new Dictionary<int,IBaseSeparator>("+m_db._SEPARATOR.separatorEntries.Count+");");
			foreach (CSeparatorEntry se in m_db._SEPARATOR.separatorEntries.Values)
			{
				m_sb.Append("m_rows.Add(");
				m_sb.Append(se.id);
				m_sb.Append(",");
				m_sb.Append("new CSeparator");
				m_sb.Append(se.id);
				m_sb.AppendLine("(m_database));");
			}
			m_sb.AppendLine("}");
			foreach (CSeparatorEntry se in m_db._SEPARATOR.separatorEntries.Values)
			{
				m_sb.Append("private class CSeparator");
				m_sb.Append(se.id);
				m_sb.AppendLine(":"+getUsableBaseClass("CBaseSeparator"));
				m_sb.AppendLine("{");
				m_sb.Append("public CSeparator");
				m_sb.Append(se.id);
				m_sb.AppendLine("(CBaseDatabase a_database):base(a_database)");
				m_sb.AppendLine("{");
				m_sb.AppendLine("}");
				m_sb.AppendLine("public override string name");
				m_sb.AppendLine("{");
				m_sb.Append("get{return ");
				this.addLString(se.name);
				m_sb.AppendLine(";}");
				m_sb.AppendLine("}");
				m_sb.AppendLine("}//end CSeparator Eintrag");
			}
			m_sb.AppendLine("} //end CSeparatorTable");
		}
		#endregion SeparatorTable
		#region StructTable

		private void addStructTables()
		{
			foreach (CStructTable st in m_db._VERSION.StructTables)
			{
				addStructTable(st);
			}
		}

		/// <summary>
		/// A struct table class holds its items as one resolver array.
		/// </summary>
		private void addStructTable(CStructTable a_stable)
		{
			m_sb.AppendLine("public class C"+a_stable.name+":"+getUsableBaseClass("CBaseStructTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public C"+a_stable.name+"(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("m_links=");
			this.addDynamicParameterArray(a_stable.items,(CDependencySource)"");
			m_sb.AppendLine(";");
			m_sb.AppendLine("}//end Construktor");
			m_sb.AppendLine("}//end C"+a_stable.name+Environment.NewLine);
		}
		#endregion StructTable
		#region TreeTables
		/// <summary>
		/// Example: a tree "T" shared by versions 1 and 2, both limiting it, yields "T_1" and
		/// "T_2", each without the nodes outside its version, and "T" itself is removed.
		/// </summary>
		private void createVersionTreeTables()
		{
			// Tree tables limited to versions are replaced by one filtered copy per version, named
			// "<name>_<version>". The originals are removed after the loop, because several
			// versions may share one.
			HashSet<CTreeTable> toRemove=new HashSet<CTreeTable>();
			foreach (CVersionTableSet vts in m_db._VERSION.versionTableSets)
			{
				if (vts.TREE.versionIncludeIDs.Count>0)
				{
					if (!toRemove.Contains(vts.TREE))
					{
						toRemove.Add(vts.TREE);
					}
					// The new table is copied, then its nodes are replaced by copies it owns, so
					// deleting nodes leaves the shared original untouched.
					CTreeTable ttable=new CTreeTable(m_db._VERSION,vts.TREE);
					ttable.TREENodes.Clear();
					for (int i=0;i<vts.TREE.TREENodes.Count;i++)
					{
						ttable.TREENodes.Add(new CTreeNode(ttable,vts.TREE.TREENodes[i]));
					}
					ttable.rebuildTree();
					ttable.name=ttable.name+"_"+vts.version;
					// Iterates over a snapshot, because deleting nodes changes TREENodes.
					ICollection<CTreeNode> nodesToRemove=ttable.TREENodes.ToArray();
					foreach(CTreeNode tn in nodesToRemove)
					{
						if (!tn.isIncludedInVersion(vts.version))
						{
							ttable.deleteNodeWithChilds(tn);
						}
					}
					ttable.rebuildTree();
					m_db._VERSION.TREETables.Add(ttable);
					vts.TREE=ttable;
				}
			}
			foreach (CTreeTable ttable in toRemove)
			{
				m_db._VERSION.TREETables.Remove(ttable);
			}
		}

		/// <summary>
		/// For each tree, the static class is written first so its permissions are registered in
		/// the manager; the table class then uses the same manager to write the permission methods
		/// and names every static tree it initialises.
		/// </summary>
		private void addTreeTables()
		{
			// The optimize list is cleared before generating, so only entries that
			// addStaticTreeTable adds during this run are used.
			m_db._VERSION.treeOptimizeList.Clear();
			foreach (CTreeTable ttable in m_db._VERSION.TREETables)
			{
				CTreeNodePermissionMethodManager tnpmm=new CTreeNodePermissionMethodManager();
				this.addStaticTreeTable(ttable,tnpmm);
				List<string> staticTrees=new List<string>();
				foreach (CTreeOptimizeItem toi in m_db._VERSION.treeOptimizeList)
				{
					foreach (string str in toi.treeTables)
					{
						if (str==ttable.name)
						{
							staticTrees.Add(toi.newTableName);
							break;
						}
					}
				}
				staticTrees.Add(ttable.name);
				addTreeTable(ttable,staticTrees.ToArray(),tnpmm);
			}
		}

		private void addTreeTable(CTreeTable a_ttable,String[] a_strStaticTrees,CTreeNodePermissionMethodManager a_tnpmm)
		{
			beginNewClassForFunctions();
			m_sb.Append("public class C"+a_ttable.name+":");
			m_sb.AppendLine(getUsableBaseClass("CBaseTreeTable"));
			m_sb.AppendLine("{");
			
			m_sb.AppendLine("public override string name");
			m_sb.AppendLine("{");
			m_sb.AppendLine("get{return \""+a_ttable.name+"\";}");
			m_sb.AppendLine("}");
			if (this.m_db._STATIC.isVersion42OrNewer)
			{
				generatePermissionCallbackMethods(a_tnpmm,a_ttable.name);
			}
			m_sb.AppendLine("public C"+a_ttable.name+"(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			foreach (String strTreeTable in a_strStaticTrees)
			{
                 // The optimized static trees are initialised first and the table's own tree last,
                 // all into one node list.
                 m_sb.AppendLine("C" + strTreeTable + "_Static.initTree(m_database,m_treeNodeList,this);");
			}
    
			m_sb.AppendLine("m_treeNodeDictionary=new Dictionary<int,IBaseTreeNode>(m_treeNodeList.Count);");
			m_sb.AppendLine("foreach(IBaseTreeNode node in m_treeNodeList)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("m_treeNodeDictionary.Add(node.id,node);");
			m_sb.AppendLine("}");
				
			m_sb.AppendLine("foreach(CBaseTreeNode node in m_treeNodeList)");
			m_sb.AppendLine("{");
			// A node with a negative parentID is the root. Every other node is linked to its
			// parent through the dictionary, so parents must be in the list.
			m_sb.AppendLine("if (node.parentID<0) {m_rootNode=(IBaseDirectoryTreeNode)node;continue;}");
			m_sb.AppendLine("node.setParentTreeNode(m_treeNodeDictionary[node.parentID]);");
			m_sb.AppendLine("}");
			this.endClassForFunctions();
			m_sb.AppendLine("}//end Construktor");
			m_sb.AppendLine("}//end C"+a_ttable.name+Environment.NewLine);
		}

		/// <summary>
		/// Writes one internal bool method per registered permission. Example: parts "(", link A,
		/// "&gt;=", link B, ")" give parse checks for "double f0;" and "double f1;", then "return
		/// (f0&gt;=f1);". A user level part reads m_database.userLevel.
		/// </summary>
		private void generatePermissionCallbackMethods(CTreeNodePermissionMethodManager a_tnpmm,string a_strTableName)
		{
			foreach(CTreeNodePermission permission in a_tnpmm.getTreeNodePermissions())
			{
				m_sb.AppendLine("internal bool "+a_tnpmm.getMethodNameOfPermission(permission)+"()");
				m_sb.AppendLine("{");
				if (permission.permissionKind==CTreeNodePermission.PermissionKind.BOOLEAN_EXPRESSION)
				{
					int i=0;
					// First pass: each link becomes a parsed double f0, f1… Second pass: the
					// expression is rebuilt, with links replaced by those variables in the same
					// order.
					foreach(object an in permission.booleanExpression.getParts())
					{
						if (an is CLink)
						{
							m_sb.AppendLine("double f"+i+";");
							m_sb.Append("if (!CMathHelper.tryParseDouble(");
							this.addLink(an as CLink,null,a_tnpmm.getSourceOfPermission(permission));
							m_sb.AppendLine(",out f"+i+")) throw new Exception(\"Link:"+an+" not valid\");");
							i++;
						}
					}
					i=0;
					m_sb.Append("return ");
					foreach(object an in permission.booleanExpression.getParts())
					{
						if (an is string)
						{
							m_sb.Append(an.ToString());
						}
						else if (an is CLink)
						{
							m_sb.Append("f"+i);
							i++;
						}
						else if (an is CUserLevelLink)
						{
							m_sb.Append("m_database.userLevel");
						}
						else
						{
							throw new NotSupportedException();
						}
					}
					m_sb.AppendLine(";");
				}
				else
				{
					m_sb.Append("return ");
					// Function permissions call the function as a bool, with the permission's
					// source.
					this.addFunction(permission.functionCall,a_strTableName,null,TFunctionType.Bool,a_tnpmm.getSourceOfPermission(permission));
					m_sb.AppendLine(";");
				}
				m_sb.AppendLine("}");
			}
		}

		/// <summary>
		/// Writes C&lt;name&gt;_Static with initTreeN methods that create every node kept by the
		/// include filter, and an initTree that calls them in order. Example: 250 kept nodes give
		/// initTree0 with 99, initTree1 with 100 and initTree2 with 51 nodes.
		/// </summary>
		private void addStaticTreeTable(CTreeTable a_ttable,CTreeNodePermissionMethodManager a_tnpmm)
		{
			m_sb.AppendLine("public class C"+a_ttable.name+"_Static");
			m_sb.AppendLine("{");
			int nCurrentPartialInitMethodIndex=0;
			m_sb.AppendLine("private static void initTree0(CBaseDatabase m_database,CListDict<IBaseTreeNode> a_list,C"+a_ttable.name+" a_treeTable){");
			m_sb.AppendLine("CBaseTreeNode node;");
			int nNodeIndex=0;
			foreach (CTreeNode tn in a_ttable.TREENodes)
			{
			    if (!(tn.parent.parent.parent._STATIC.isVersion42OrNewer) || tn.isIncludedIn(m_strIncludeIn))
			    {
			        nNodeIndex++;
			        // The method is split when the counter reaches a multiple of 100. The first
			        // method therefore holds 99 nodes and later ones 100.
			        if ((nNodeIndex%MAX_TREE_ITEMS_PER_METHOD)==0)
			        {
			            m_sb.AppendLine("}");
			            m_sb.AppendLine("private static void initTree"+(nNodeIndex/MAX_TREE_ITEMS_PER_METHOD)+"(CBaseDatabase m_database,CListDict<IBaseTreeNode> a_list,C"+a_ttable.name+" a_treeTable){");
			            m_sb.AppendLine("CBaseTreeNode node;");
			            nCurrentPartialInitMethodIndex++;
			        }
			        switch (tn.source)
			        {
			            case CTreeNode.SOURCE._DIRECTORY:
			                m_sb.Append("node=new " + this.getUsableBaseClass("CDirectoryTreeNode") + "(");
			                break;
			            case CTreeNode.SOURCE._SEPARATOR:
			                m_sb.Append("node=new " + this.getUsableBaseClass("CSeparatorTreeNode") + "(");
			                break;
			            case CTreeNode.SOURCE._PARAMETER:
			                m_sb.Append("node=new " + this.getUsableBaseClass("CParameterTreeNode") + "(");
			                break;
			            default:
			                throw new Exception("Unbekannter Treenode Typ.");
			        }
			        // Constructor arguments: id, parent ID, item ID, four permission texts, help
			        // resolver, child count, database, and for 4.2+ four permission delegates.
			        m_sb.Append(tn.id + "");
			        m_sb.Append(",");
			        m_sb.Append(tn.parentID + "");
			        m_sb.Append(",");
			        m_sb.Append(tn.itemID + "");
			        m_sb.Append(",\"");
			        // In 4.2+ databases only constant range permissions are written as text; the
			        // others leave an empty string and use a delegate. The third text is edit
			        // there and locked in older databases.
			        if (tn.parent.parent.parent._STATIC.isVersion42OrNewer)
			        {
			            if(tn.read.permissionKind==CTreeNodePermission.PermissionKind.INT_RANGE)
			            {
			                m_sb.Append(tn.read.ToString());
			            }
			            m_sb.Append("\",\"");
			            if(tn.write.permissionKind==CTreeNodePermission.PermissionKind.INT_RANGE)
			            {
			            m_sb.Append(tn.write.ToString());
			            }
			            m_sb.Append("\",\"");
			            if(tn.edit.permissionKind==CTreeNodePermission.PermissionKind.INT_RANGE)
			            {
			            m_sb.Append(tn.edit.ToString());
			            }
			            m_sb.Append("\",\"");
			            if(tn.visible.permissionKind==CTreeNodePermission.PermissionKind.INT_RANGE)
			            {
			            m_sb.Append(tn.visible.ToString());
			            }
			        }
			        else
			        {
			            m_sb.Append(tn.read.ToString());
			            m_sb.Append("\",\"");
			            m_sb.Append(tn.write.ToString());
			            m_sb.Append("\",\"");
			            m_sb.Append(tn.locked.ToString());
			            m_sb.Append("\",\"");
			            m_sb.Append(tn.visible.ToString());
			        }
					
			        m_sb.Append("\",");
			        addNewObjectLinkedString(tn.Help,new CDependencySource(tn.id,"Help"));
					
			        m_sb.Append("," + tn.childNodes.Count);
			        m_sb.Append(",m_database");
			        if (this.m_db._STATIC.isVersion42OrNewer)
			        {
			            m_sb.Append(",");
			            // Each permission column gets its delegate argument, and the column name
			            // is recorded as the source when the permission is registered.
			            this.addPermissionDelegate(tn.read,a_tnpmm,"READ",tn.id);
			            m_sb.Append(",");
			            this.addPermissionDelegate(tn.write,a_tnpmm,"WRITE",tn.id);
			            m_sb.Append(",");
			            this.addPermissionDelegate(tn.edit,a_tnpmm,"LOCKED",tn.id);
			            m_sb.Append(",");
			            this.addPermissionDelegate(tn.visible,a_tnpmm,"VISIBLE",tn.id);
			        }
			        m_sb.AppendLine(");");
			        m_sb.Append("a_list.Add(");
			        m_sb.AppendLine("node);");
			    }
			}

			m_sb.AppendLine("}//end initTreeX");
			m_sb.AppendLine("public static void initTree(CBaseDatabase a_database,CListDict<IBaseTreeNode> a_list,C"+a_ttable.name+" a_treeTable)");
			m_sb.AppendLine("{");
			// Capacity grows by all nodes, including those filtered out by the include check.
			m_sb.AppendLine("a_list.Capacity+="+a_ttable.TREENodes.Count+";");
			for (int i=0;i<=nCurrentPartialInitMethodIndex;i++)
			{
				m_sb.AppendLine("initTree"+i+"(a_database,a_list,a_treeTable);");
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("} //end C"+a_ttable.name+"_Static");
		}

		/// <summary>
		/// A constant range writes null; otherwise the permission is registered once and bound to
		/// its method on the tree table instance passed as a_treeTable.
		/// </summary>
		private void addPermissionDelegate(CTreeNodePermission a_TreeNodePermission,CTreeNodePermissionMethodManager a_tnpmm,string a_sourceCol,int a_nTID)
		{
			// Constant permissions are passed as text, so no delegate is needed.
			if (a_TreeNodePermission.permissionKind==CTreeNodePermission.PermissionKind.INT_RANGE)
			{
				m_sb.Append("null");
				return;
			}
			a_tnpmm.addPermissionIfNew(a_TreeNodePermission,a_nTID,a_sourceCol);
			m_sb.Append("new CBaseTreeNode.TTreePermissionDelegate(a_treeTable."+a_tnpmm.getMethodNameOfPermission(a_TreeNodePermission)+")");
		}
		#endregion TreeTables
		#region UserTables

		private void addUserTables()
		{
			foreach(CUserTable ut in m_db._VERSION.UserTables)
			{
				if (!ut.name.StartsWith("*"))
				{
					this.addUserTableClass(ut);
				}
			}
		}

		/// <summary>
		/// Writes a user table class: a column name map with "ICON" last when icons exist, a
		/// resolver array per row, and tree and parameter link arrays for each of the five flag
		/// kinds.
		/// </summary>
		private void addUserTableClass(CUserTable a_userTable)
		{
			m_sb.AppendLine("public class C"+a_userTable.name+"UserTable:"+getUsableBaseClass("CBaseUserTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public C"+a_userTable.name+"UserTable(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");

			int nNumColumns=a_userTable.columns.Count;
            if (a_userTable.hasIcons)
            {
                nNumColumns++;
            }
			m_sb.AppendLine("m_ColumnNames=new Dictionary<string,int>("+nNumColumns+");");
			int i=0;
			foreach(string str in a_userTable.columns)
			{
				m_sb.Append("m_ColumnNames.Add(\"");
				m_sb.Append(toCSString(str));
				m_sb.Append("\",");
				m_sb.Append(i+"");
				m_sb.AppendLine(");");
				i++;
			}
            if (a_userTable.hasIcons)
            {
				m_sb.Append("m_ColumnNames.Add(\"");
				m_sb.Append(toCSString("ICON"));
				m_sb.Append("\",");
				m_sb.Append(i+"");
				m_sb.AppendLine(");");
                i++;
            }
			m_sb.AppendLine("m_rows=new List<CBaseLinkResolver[]>("+a_userTable.rows.Count+");");
			for (i=0;i<a_userTable.rows.Count;i++)
			{
				// Rows are taken by position, which serves as both the row index and the source
				// row number.
				CUserTableRow row=a_userTable.rows.Values[i];
				m_sb.AppendLine("m_rows.Add(new CBaseLinkResolver[]{");
				for (int j=0;j<a_userTable.columns.Count;j++)
				{
					CFunctionParameterListLinkedString fplls=row.userColumns[j];
					this.addNewObjectFunctionParameterListLinkedString(fplls,new CDependencySource(i,a_userTable.columns[j]));
					m_sb.AppendLine(",");
				}
                if (a_userTable.hasIcons)
                {
					CFunctionLinkedString fls=row.ICON;
					this.addNewObjectFunctionLinkedString(fls,new CDependencySource(i,"ICON"));
					m_sb.AppendLine(",");
                }
				// Strips the final "," and line break. A table with no columns and no icon would
				// cut into "{" instead.
				m_sb.Length-=Environment.NewLine.Length+1; //lösche das überflüssige , am ende
				m_sb.AppendLine("});");
			}

			// Flag arrays have one slot per row; rows without links of that kind keep null.
			m_sb.AppendLine("m_nVisibleTreeIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_nVisibleParameterIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bVisibleTreeNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bVisibleParameterNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			
			this.initFlagUserColumnVisible(a_userTable);

			m_sb.AppendLine("m_nLockedTreeIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_nLockedParameterIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bLockedTreeNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bLockedParameterNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			
			this.initFlagUserColumnLocked(a_userTable);
			
			m_sb.AppendLine("m_nReadTreeIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_nReadParameterIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bReadTreeNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bReadParameterNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			
			this.initFlagUserColumnRead(a_userTable);

			m_sb.AppendLine("m_nWriteTreeIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_nWriteParameterIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bWriteTreeNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bWriteParameterNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			
			this.initFlagUserColumnWrite(a_userTable);

			m_sb.AppendLine("m_nInvalidTreeIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_nInvalidParameterIDs=new int["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bInvalidTreeNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			m_sb.AppendLine("m_bInvalidParameterNegativLink=new bool["+(a_userTable.rows.Count)+"][];");
			
			this.initFlagUserColumnInvalid(a_userTable);
			


			m_sb.AppendLine("}//end Construktor");
			m_sb.AppendLine("}//end C"+a_userTable.name+ "UserTabelle" + Environment.NewLine);

		}

		private void initFlagUserColumnVisible(CUserTable a_userTable)
		{
			for (int j=0;j<a_userTable.rows.Count;j++)
			{
				if (a_userTable.rows.Values[j].VISIBLE.Count>0)
				{
					addUserTableFlagLinks("Visible",j,a_userTable.rows.Values[j].VISIBLE);
				}
			}
		}

		private void initFlagUserColumnLocked(CUserTable a_userTable)
		{
			for (int j=0;j<a_userTable.rows.Count;j++)
			{
				if (a_userTable.rows.Values[j].LOCKED.Count>0)
				{
					addUserTableFlagLinks("Locked",j,a_userTable.rows.Values[j].LOCKED);
				}
			}
		}

		private void initFlagUserColumnRead(CUserTable a_userTable)
		{
			for (int j=0;j<a_userTable.rows.Count;j++)
			{
				if (a_userTable.rows.Values[j].READ.Count>0)
				{
					addUserTableFlagLinks("Read",j,a_userTable.rows.Values[j].READ);
				}
			}
		}

		private void initFlagUserColumnWrite(CUserTable a_userTable)
		{
			for (int j=0;j<a_userTable.rows.Count;j++)
			{
				if (a_userTable.rows.Values[j].WRITE.Count>0)
				{
					addUserTableFlagLinks("Write",j,a_userTable.rows.Values[j].WRITE);
				}
			}
		}

		private void initFlagUserColumnInvalid(CUserTable a_userTable)
		{
			for (int j=0;j<a_userTable.rows.Count;j++)
			{
				if (a_userTable.rows.Values[j].INVALID.Count>0)
				{
					addUserTableFlagLinks("Invalid",j,a_userTable.rows.Values[j].INVALID);
				}
			}
		}

		/// <summary>
		/// Writes tree IDs and their negative flags, then parameter IDs and their flags, in two
		/// passes with matching order; other link targets are ignored. Example: tree 3, negative
		/// parameter 7 and a caller link give TreeIDs {3}, TreeNegativLink {false}, ParameterIDs
		/// {7,-1} and ParameterNegativLink {true,false}.
		/// </summary>
		private void addUserTableFlagLinks(string a_strName,int a_nRow,CLinkCollection a_LinkCollection)
		{
			bool bAdded=false;
			foreach (CLink link in a_LinkCollection)
			{
				if (link.target==CLink.TARGET.TREE)
				{
					if (!bAdded)
					{
						m_sb.Append("m_n"+a_strName+"TreeIDs["+a_nRow+"]=new int[]{");
					}
					// Tree and parameter links are written to separate arrays. A CALLER link is
					// stored as parameter ID -1.
					m_sb.Append(link.linkedID);
					m_sb.Append(",");
					bAdded=true;
				}
			}
			if (bAdded)
			{
				m_sb.Length-=1;
				m_sb.AppendLine("};");
				m_sb.Append("m_b"+a_strName+"TreeNegativLink["+a_nRow+"]=new bool[]{");
				foreach(CLink link in a_LinkCollection)
				{
					if (link.target==CLink.TARGET.TREE)
					{
						m_sb.Append(link.negativLink.ToString().ToLowerInvariant());
						m_sb.Append(",");
					}
				}
				m_sb.Length-=1;
				m_sb.AppendLine("};");
			}
			bAdded=false;
			foreach (CLink link in a_LinkCollection)
			{
				if (link.target==CLink.TARGET.PARAMETER)
				{
					if (!bAdded)
					{
						m_sb.Append("m_n"+a_strName+"ParameterIDs["+a_nRow+"]=new int[]{");
					}
					m_sb.Append(link.linkedID);
					m_sb.Append(",");
					bAdded=true;
				}
				if (link.target==CLink.TARGET.CALLER)
				{
					if (!bAdded)
					{
						m_sb.Append("m_n"+a_strName+"ParameterIDs["+a_nRow+"]=new int[]{");
					}
					m_sb.Append("-1");
					m_sb.Append(",");
					bAdded=true;
				}
			}
			if (bAdded)
			{
				m_sb.Length-=1;
				m_sb.AppendLine("};");
				m_sb.Append("m_b"+a_strName+"ParameterNegativLink["+a_nRow+"]=new bool[]{");
				foreach(CLink link in a_LinkCollection)
				{
					if (link.target==CLink.TARGET.PARAMETER)
					{
						m_sb.Append(link.negativLink.ToString().ToLowerInvariant());
						m_sb.Append(",");
					}
					if (link.target==CLink.TARGET.CALLER)
					{
						m_sb.Append(link.negativLink.ToString().ToLowerInvariant());
						m_sb.Append(",");
					}
				}
				m_sb.Length-=1;
				m_sb.AppendLine("};");
			}
		}
		#endregion UserTables
		#region VersionTable





		/// <summary>
		/// Writes the version table with one slot per version set in each array: numbers, ranges,
		/// release state, compatibility lists, parameter table type names, user columns and
		/// conversion parameters. The factory methods and getVersionName follow.
		/// </summary>
		private void addVersionTableClass()
		{
			m_sb.AppendLine("public class CVersionTable:"+getUsableBaseClass("CBaseVersionTable"));
			m_sb.AppendLine("{");
			m_sb.AppendLine("public CVersionTable(CBaseDatabase a_database):base(a_database)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("m_nVersionNrs=new int["+m_db._VERSION.versionTableSets.Count+"];");
			m_sb.AppendLine("m_nVersionRangeMin=new int["+m_db._VERSION.versionTableSets.Count+"];");
			m_sb.AppendLine("m_nVersionRangeMax=new int["+m_db._VERSION.versionTableSets.Count+"];");
			m_sb.AppendLine("m_nVersionCompatibilityRangeMin=new int["+m_db._VERSION.versionTableSets.Count+"];");
			m_sb.AppendLine("m_nVersionCompatibilityRangeMax=new int["+m_db._VERSION.versionTableSets.Count+"];");
			m_sb.AppendLine("m_bReleasedVersion=new bool["+m_db._VERSION.versionTableSets.Count+"];");
			m_sb.AppendLine("m_strParameterTableTypeNames=new string["+m_db._VERSION.versionTableSets.Count+"];");
			m_sb.AppendLine("m_userColumnNames=new Dictionary<string,int>("+m_db._VERSION.otherColumns.Count+");");
			// One extra column at index otherColumns.Count holds the version number under the name
			// "VER".
			m_sb.AppendLine("m_userColumns=new CBaseLinkResolver[" + m_db._VERSION.versionTableSets.Count + "," + (m_db._VERSION.otherColumns.Count+1)+"];");
			m_sb.AppendLine("m_convertFunctionParameters=new CBaseLinkResolver["+m_db._VERSION.versionTableSets.Count+"][];");
			m_sb.AppendLine("m_nCompatibility=new int[" + m_db._VERSION.versionTableSets.Count + "][];");
			for (int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
			{
				CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
				m_sb.AppendLine("m_nVersionNrs["+i+"]="+vts.version+";");
				// A range is "min" or "min..max". Splitting on '.' gives 3 parts for the second
				// form. Example: "5..9" gives min 5 and max 9, and "7" gives 7 and 7.
				string[] strRange=vts.range.Split('.');
				string strRangeMin;
				string strRangeMax;
				strRangeMin=strRange[0];
				strRangeMax=strRange[0];
				if (strRange.Length==3)
				{
					strRangeMax=strRange[2];
				}
				// Range texts are copied as source text, so they have to be integer literals.
				m_sb.AppendLine("m_nVersionRangeMin["+i+"]="+strRangeMin+";");
				m_sb.AppendLine("m_nVersionRangeMax["+i+"]="+strRangeMax+";");

				strRange=vts.compatibilityRange.Split('.');
				strRangeMin=strRange[0];
				strRangeMax=strRange[0];
				if (strRange.Length==3)
				{
					strRangeMax=strRange[2];
				}
				m_sb.AppendLine("m_nVersionCompatibilityRangeMin["+i+"]="+strRangeMin+";");
				m_sb.AppendLine("m_nVersionCompatibilityRangeMax["+i+"]="+strRangeMax+";");
				m_sb.AppendLine("m_bReleasedVersion["+i+"]="+(vts.released?"true":"false")+";");
				
				m_sb.Append("m_nCompatibility["+i+"]=new int[]{");
				foreach (int nNr in vts.compatibility)
				{
					m_sb.Append(nNr+"");
					m_sb.Append(",");
				}
				if (vts.compatibility.Length!=0)
				{
					m_sb.Length-=1;  //das überflüssige "," wieder entfernen
				}
				m_sb.AppendLine("};");

				// The type name is fully qualified with the generated namespace.
				m_sb.AppendLine("m_strParameterTableTypeNames["+i+"]=\""+toCSString(getNamespace()+".C"+vts.PARAMETER.name)+"\";");
				for (int j = 0; j < m_db._VERSION.otherColumns.Count; j++)
                {
					m_sb.Append("m_userColumns["+i+","+j+"]=");
                    this.addNewObjectFunctionParameterListLinkedString(vts.otherColumns[j],(CDependencySource)m_db._VERSION.otherColumns[j]);
					m_sb.AppendLine(";");
                }
                m_sb.Append("m_userColumns[" + i + "," + m_db._VERSION.otherColumns.Count + "]=");
                // The version number is wrapped as a column value and written through the same
                // resolver path as the other columns.
                this.addNewObjectFunctionParameterListLinkedString(new CFunctionParameterListLinkedString("" + vts.version, m_db._LANGUAGE, lstring.Source.Other, true),(CDependencySource)"VER");
				m_sb.AppendLine(";");
				
				
				m_sb.Append("m_convertFunctionParameters["+i+"]=");
				this.addDynamicParameterArray(vts.versionConversionParameter,(CDependencySource)"Parameter");
				m_sb.AppendLine(";");
			}
			int j1=0;
			foreach (string str in m_db._VERSION.otherColumns)
			{
				m_sb.AppendLine("m_userColumnNames.Add(\"" + toCSString(str) + "\","+j1+");");
				j1++;
			}
			// VER gets the index after the last other column, which matches the extra array
			// column.
			m_sb.AppendLine("m_userColumnNames.Add(\"VER\"," + j1+");");
			m_sb.AppendLine("}");
			addVersionDependetTableCreation();
			// Maps a version index to its name; any other index throws ArgumentException.
			m_sb.AppendLine("public override string getVersionName(int a_nIndex)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("switch (a_nIndex)");
			m_sb.AppendLine("{");
			for (int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
			{
				CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
				m_sb.Append("case "+i+":return ");
				this.addLString(vts.name);
				m_sb.AppendLine(";");
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("throw new ArgumentException();");
			m_sb.AppendLine("}");
			m_sb.AppendLine("}//end CVersion Table"+Environment.NewLine);
		}

		#region Versionabhängige Tabellenerzeugung

		/// <summary>
		/// Writes one factory per table kind, each a switch from version index to a new instance of
		/// that version's table class; unknown indices return null. The object parameter factory
		/// has cases only for 4.2+ databases.
		/// </summary>
		private void addVersionDependetTableCreation()
		{
			m_sb.AppendLine("protected override CBaseParameterTable createParameterTable(int a_nVersionIndex)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("switch(a_nVersionIndex)");
			m_sb.AppendLine("{");
			for(int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
			{
				CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
				m_sb.AppendLine("case "+i+": return new "+getNamespace()+".C"+vts.PARAMETER.name+"(m_database);");
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("return null;");
			m_sb.AppendLine("}");

			m_sb.AppendLine("protected override CBaseObjectParameterTable createObjectParameterTable(int a_nVersionIndex)");
			m_sb.AppendLine("{");
			if (this.m_db._STATIC.isVersion42OrNewer)
			{
				m_sb.AppendLine("switch(a_nVersionIndex)");
				m_sb.AppendLine("{");
				for(int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
				{
					CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
					m_sb.AppendLine("case "+i+": return new "+getNamespace()+".C"+vts.OBJECT_PARAMETER.name+"Data();");
				}
				m_sb.AppendLine("}");
			}
			m_sb.AppendLine("return null;");
			m_sb.AppendLine("}");


			m_sb.AppendLine("protected override CBaseTreeTable createTreeTable(int a_nVersionIndex)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("switch(a_nVersionIndex)");
			m_sb.AppendLine("{");
			for(int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
			{
				CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
				m_sb.AppendLine("case "+i+": return new "+getNamespace()+".C"+vts.TREE.name+"(m_database);");
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("return null;");
			m_sb.AppendLine("}");


			m_sb.AppendLine("protected override CBaseFunctionTable createFunctionTable(int a_nVersionIndex)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("switch(a_nVersionIndex)");
			m_sb.AppendLine("{");
			for(int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
			{
				CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
				m_sb.AppendLine("case "+i+": return new "+getNamespace()+".C"+vts.FUNCTION.name+"(m_database);");
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("return null;");
			m_sb.AppendLine("}");

			m_sb.AppendLine("protected override CBaseMainTable createMainTable(int a_nVersionIndex)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("switch(a_nVersionIndex)");
			m_sb.AppendLine("{");
			for(int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
			{
				CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
				m_sb.AppendLine("case "+i+": return new "+getNamespace()+".C"+vts.MAIN.name+"(m_database);");
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("return null;");
			m_sb.AppendLine("}");

			m_sb.AppendLine("protected override CBaseLevelTable createLevelTable(int a_nVersionIndex)");
			m_sb.AppendLine("{");
			m_sb.AppendLine("switch(a_nVersionIndex)");
			m_sb.AppendLine("{");
			for(int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
			{
				CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
				m_sb.AppendLine("case "+i+": return new "+getNamespace()+".C"+vts.LEVEL.name+"(m_database);");
			}
			m_sb.AppendLine("}");
			m_sb.AppendLine("return null;");
			m_sb.AppendLine("}");

			m_sb.AppendLine("protected override CBaseMenuTable createMenuTable(int a_nVersionIndex)");
			m_sb.AppendLine("{");
			// Menu tables are optional per version. Versions without one fall through to return
			// null.
			if (m_db._VERSION.versionTableSets.Any(vts=>vts.MENU!=null))
			{
				m_sb.AppendLine("switch(a_nVersionIndex)");
				m_sb.AppendLine("{");
				for(int i=0;i<m_db._VERSION.versionTableSets.Count;i++)
				{
					CVersionTableSet vts=m_db._VERSION.versionTableSets[i];
					if (vts.MENU!=null)
					{
						m_sb.AppendLine("case "+i+": return new "+getNamespace()+".C"+vts.MENU.name+"(m_database);");
					}
				}
				m_sb.AppendLine("}");
			}
			m_sb.AppendLine("return null;");
			m_sb.AppendLine("}");
		}
		#endregion Versionabhängige Tabellenerzeugung
		#endregion VersionTable
	}
}
