using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseResourceManager
{
	[DebuggerDisplay("Quelle = {sourceDebug}; Ak.Sprache = {currentLanguage}; Sprachen = {availableLangDebug}")]
	public class CBaseLanguageResourceManager
	{
		protected CTurboDataTable m_mainTable;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string sourceDebug
		{
			get
			{
				if (m_strFilename!="") return "Datei:"+m_strFilename;
				return "CTurboDataTable";
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string availableLangDebug
		{
			get
			{
				string res = String.Empty;
				foreach (CultureInfo ci in getAvailableLanguages()) {
					if (res != String.Empty) res += ",";
					res += ci.DisplayName+"("+ci.ThreeLetterISOLanguageName+")";
				}
				return res;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string m_strLanguage = "eng"; //aktuelle Sprache (Spaltenname in der Tabelle)
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string m_strFilename = "";

	

		/// <summary>
		/// Setting a different value raises languageChangedEvent; assigning the same value again
		/// raises nothing.
		/// </summary>
		protected string language
		{
			get{return m_strLanguage;}
			set
			{
				if (value != m_strLanguage)
				{
					m_strLanguage = value;
					if (languageChangedEvent != null) languageChangedEvent(this, EventArgs.Empty);
				}
			}
		}

		public string getLanguage()
		{
			return language;
		}

		static IBaseResourceProvider m_turboDataSetProvider = null;

		/// <summary>
		/// On Windows the getter creates a CWindowsBaseResourceManagerProvider on first use if none
		/// was set; on other platforms it stays null until assigned, so loading and lookups would
		/// fail on the null provider.
		/// </summary>
		public static IBaseResourceProvider provider
		{
			private get
			{
				if ((m_turboDataSetProvider == null) && System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
				{
					m_turboDataSetProvider = new CWindowsBaseResourceManagerProvider();
				}
				return m_turboDataSetProvider;
			}

			set { m_turboDataSetProvider = value; }
		}

		/// <summary>
		/// Shared by all instances; paths added here are searched by every later loadFromXMLFile
		/// call, after the provider's paths.
		/// </summary>
		static List<string> m_strAddLookPathes = new List<string>();

		/// <summary>
		/// Fügt einen Pfad hinzu, der beim Laden automatisch auf enthaltene Sprachdateien
		/// überprüft wird.
		/// </summary>
		/// <param name="a_strPath">der Pfad</param>
		public static void addLanguagePath(string a_strPath)
		{
			m_strAddLookPathes.Add(a_strPath);
		}

		


		#region Konstruktoren
		public CBaseLanguageResourceManager(CTurboDataTable a_LanguageTable)
		{
			loadFromTable(a_LanguageTable);
		}

		/// <summary>
		/// Requires a non-null table with an "ID" column and at least two columns. The language
		/// falls back from the UI culture to "eng" and then to column 1, so column 0 is taken to be
		/// the ID column.
		/// </summary>
		void loadFromTable(CTurboDataTable a_LanguageTable)
		{
			m_mainTable = a_LanguageTable;
			
			if (m_mainTable == null) throw new Exception();
			if (m_mainTable.containsColumn("ID") == false) throw new Exception();
			if (m_mainTable.getColumnCount() < 2) throw new Exception();

			//aktuelle Sprache setzen
			language = System.Globalization.CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
			//testen, ob diese Sprache auch in unserer Datei vorhanden ist
			if (m_mainTable.containsColumn(language) == false)
				language = "eng";	//Fallback auf Englisch (sollte ueblicherweise vorhanden sein

			//Falls englisch auch nicht in der Datei existiert, dann nehmen wir einfach die erste moegliche Spalte.
			if (m_mainTable.containsColumn(language) == false)
				language = m_mainTable.getColumnName(1);
		}

		public CBaseLanguageResourceManager()
		{
		}

		/// <summary>
		/// Tries the provider's stream first. Otherwise candidates are searched in order: the name
		/// as given, provider paths, static extra paths, and, for a bare file name only, the caller
		/// assemblies' directories and the process directory with up to five parent levels each.
		/// The first file that loads wins.
		/// </summary>
		public void loadFromXMLFile(string a_strXMLFile)
		{
			Stream sr = provider.getResourceStream(a_strXMLFile);
			if (sr != null)
			{
				IXRIRIO.TurboDataSet.CTurboDataSet tds = new IXRIRIO.TurboDataSet.CTurboDataSet();
				tds.readXml(sr);
				loadFromTable(tds.getTable(0));
				m_strFilename = a_strXMLFile;
				return;
			}

			string strPath = "";
			string strFilename = a_strXMLFile;
			// Only the platform separator counts here; a name with the other slash kind is treated
			// as a bare file name.
			if (a_strXMLFile.Contains(""+Path.DirectorySeparatorChar))
			{
				strPath = Path.GetDirectoryName(a_strXMLFile);
				strFilename = Path.GetFileName(a_strXMLFile);
			}
			// ohne Pfad -> suchen wie gehabt
			List<string> listPaths = new List<string>() { a_strXMLFile };

			foreach (string l in provider.languagePathes)
				listPaths.Add(Path.Combine(l, a_strXMLFile));

			foreach (string l in m_strAddLookPathes)
				listPaths.Add(Path.Combine(l, a_strXMLFile));

			if (strPath == "")
			{
				int nStripLength = 8;	//file:/// ist hier enthalten.
				// Skips this frame and looks at up to three callers, so language files beside the
				// calling assemblies are found.
				StackTrace st = new StackTrace(1, false);
				for (int i = 0; i < Math.Min(3, st.FrameCount); i++)
				{
					if (st.GetFrame(i).GetMethod().DeclaringType != null)
					{
						string strMethodDir = st.GetFrame(i).GetMethod().DeclaringType.Assembly.CodeBase;
						strMethodDir = strMethodDir.Replace('/', '\\');
						//file:/// und das letzte Segment abschneiden.
						if (strMethodDir.Length > nStripLength)
							strPath = strMethodDir.Substring(nStripLength, strMethodDir.LastIndexOf('\\') - nStripLength);

						addPath(listPaths, strPath, strFilename);
					}
				}

				string strAppPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
				// Cuts at the last slash or backslash, leaving the executable's directory.
				strAppPath = strAppPath.Substring(0, strAppPath.LastIndexOfAny(new char[] { '\\', '/' }));
				addPath(listPaths, strAppPath, strFilename);
			}

			bool bFound = false;
			Exception exOpen = null;

			foreach (string strPathName in listPaths)
			{
				if (File.Exists(strPathName))
				{
					try
					{
						IXRIRIO.TurboDataSet.CTurboDataSet tds = new IXRIRIO.TurboDataSet.CTurboDataSet();
						tds.readXml(strPathName, false);

						// Unlike loadFromTable, the table is taken by the name "Strings", not by
						// position.
						m_mainTable = tds.getTable("Strings");
						
						if (m_mainTable == null) throw new Exception();
						if (m_mainTable.containsColumn("ID") == false) throw new Exception();
						if (m_mainTable.getColumnCount() < 2) throw new Exception();

						//aktuelle Sprache setzen
						language = System.Globalization.CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
						//testen, ob diese Sprache auch in unserer Datei vorhanden ist
						if (m_mainTable.containsColumn(language) == false)
							language = "eng";	//Fallback auf Englisch (sollte üblicherweise vorhanden sein

						//Falls englisch auch nicht in der Datei existiert, dann nehmen wir einfach die erste mögliche Spalte.
						if (m_mainTable.containsColumn(language) == false)
							language = m_mainTable.getColumnName(1);

						bFound = true;
						m_strFilename = a_strXMLFile;
						break;
					}
					catch (Exception exc)
					{
						// A file that exists but cannot be read is remembered and the search goes
						// on; only the last such error is rethrown if no file loads.
						exOpen = exc;
					}
				}
			}

			if (bFound == false) 
			{
				if (exOpen != null) throw exOpen;
				string strMessage = "Die Datei :" + strFilename + " konnte nicht gefunden werden. Untersucht wurden:";
				foreach (string strPathName in listPaths)
					strMessage += "\r\n" + strPathName;
				// Lists every path tried so a missing file can be tracked down.
				throw new FileNotFoundException(strMessage);
			}
		}

		public CBaseLanguageResourceManager(String a_strXMLFile)
		{
			loadFromXMLFile(a_strXMLFile);
		}

		/// <summary>
		/// Adds the directory and its "Languages" subfolder, then the same for up to five parents.
		/// Example: C:\a\b gives C:\a\b, C:\a\b\Languages, C:\a, C:\a\Languages, C:, C:\Languages.
		/// </summary>
		void addPath(List<string> a_Paths, string a_strPath, string a_strFilename)
		{	
			a_Paths.Add(a_strPath + "\\" + a_strFilename);
			a_Paths.Add(a_strPath + "\\" + "Languages" + "\\" + a_strFilename);

			for (int i = 0; i < 5; i++)
			{
				int nPos = a_strPath.LastIndexOf("\\");
				if (nPos < 0) break;
				a_strPath = a_strPath.Substring(0, nPos);

				a_Paths.Add(a_strPath + "\\" + a_strFilename);
				a_Paths.Add(a_strPath + "\\" + "Languages" + "\\" + a_strFilename);
			}
		}

		#endregion Konstruktoren


		#region Zeichenfolgen auslesen

		/// <summary>
		/// Gibt die Zeichenkette einer bestimmten ID zurück wobei automatisch auch die verwendzete Sprache 
		/// für die Ausgabe verwendet wird
		/// </summary>
		/// <param name="a_strDesc">die ID der Zeichenkette wie definiert in der TDS/XML Datei</param>
		/// <returns>die Zeichenkette</returns>
		public string getString(string a_strDesc)
		{
			return getString(a_strDesc, false);
		}

		/// <summary>
		/// Gibt die Zeichenkette einer bestimmten ID zurück wobei automatisch auch die verwendzete Sprache 
		/// für die Ausgabe verwendet wird. Wenn a_bReturnNull gesetzt und die Zeichenfolge nicht gefunden
		/// wird, dann wird null zurückgegeben.
		/// </summary>
		/// <param name="a_strDesc">die ID der Zeichenkette wie definiert in der TDS/XML Datei</param>
		/// <param name="a_bReturnNull">wenn true und id nicht gefunden wird, null zurückliefern</param>
		/// <returns>die Zeichenkette</returns>
		protected string getString(string a_strDesc, bool a_bReturnNull)
		{
			// With no table loaded the ID marker is returned even when a_bReturnNull is set, so
			// containsString is true for any ID in that state.
			if (m_mainTable == null)
			{
				return "<ID:" + a_strDesc + ">";
			}

			string[] strRow = m_mainTable.findRow("ID", a_strDesc);
			if (strRow == null)
			{
				if (a_bReturnNull) return null;
				return "<ID:"+a_strDesc+">";
			}

			if (m_mainTable.containsColumn(language) == false)
			{
				if (a_bReturnNull) return null;
				return "<NOT FOUND Language:" + language + ">";
			}

			int nIdxCol = m_mainTable.indexOfColumn(language);
			// A row shorter than the language column gives an empty string.
			if (nIdxCol >= strRow.Length)
			{
				if (a_bReturnNull) return null;
				return "";
			}

			//Falls der Eintrag in dieser Sprache ein Platzhalter ist, dann verwenden wir englisch
			string strRes = strRow[nIdxCol];
			// "$$" marks an entry with no translation; the English text is used instead.
			if (strRes == "$$")
				return getString(a_strDesc, "eng");

			if (provider.showStringIDs)
				return "<ID:"+a_strDesc+">"+strRes;
			
			return strRes;
		}

		/// <summary>
		/// Gibt die Zeichenkette einer bestimmten ID zurück wobei hier eine Sprache für die Ausgabe verwendet wird,
		/// die für die Ausgabe verwendet wird und nicht die aktuelle Sprache.
		/// </summary>
		/// <param name="a_strDesc">die ID der Zeichenkette wie definiert in der TDS/XML Datei</param>
		/// <param name="a_strLanguage">die Sprache wie definiert durch die Spaltenbezeichnung in der TDS/XML Datei</param>
		/// <returns>die Zeichenkette</returns>
		public string getString(string a_strDesc, string a_strLanguage)
		{
			// Requires a loaded table; unlike the other overload there is no null check.
			string[] strRow = m_mainTable.findRow("ID", a_strDesc);
			if (strRow == null)
			{
				return "<ID:"+a_strDesc+">";
			}

			if (m_mainTable.containsColumn(a_strLanguage) == false)
			{
				// The message shows the current language, not the requested one.
				return "<NOT FOUND Language:" + language + ">";
			}

			int nIdxCol = m_mainTable.indexOfColumn(a_strLanguage);
			if (nIdxCol >= strRow.Length)
			{
				return "<NOT FOUND ID:"+a_strDesc+"> in Language:" + a_strLanguage + ">";
			}

			//Falls der Eintrag in dieser Sprache ein Platzhalter ist, dann verwenden wir englisch
			string strRes = strRow[nIdxCol];
			// The "eng" check ends the recursion when the English cell is itself "$$"; "$$" is
			// then returned as the text.
			if ((strRes == "$$") && (a_strLanguage != "eng"))
				return getString(a_strDesc, "eng");

			if (provider.showStringIDs)
				return "<ID:"+a_strDesc+">"+strRes;

			return strRes;
		}

		#endregion Zeichenfolgen auslesen

		#region Sprache einstellen
		/// <summary>
		/// Setzt die aktuell verwendete Sprache für die Uebersetzung von Zeichenfolgen
		/// Wird diese ID von der Datenbank nicht unterstüzzrt, so wird false zurückgegeben
		/// und auf die Standardvariante umgeschaltet
		/// </summary>
		/// <param name="a_strLanguage">Name der Spalte innerhalb der Zeichenfolgendatenbank</param>
		/// <returns>true/falls die Sprache vorhanden sind.</returns>
		public bool setLanguage(string a_strLanguage)
		{
			// With no table every name is accepted, so a language can be set before loading.
			if (m_mainTable == null)
			{
				language = a_strLanguage;
				return true;
			}
			if (m_mainTable.containsColumn(a_strLanguage))
			{
				language = a_strLanguage;
				return true;
			}

			// An unknown language switches to "eng", or column 1 if "eng" is absent, and returns
			// false.
			language = "eng";	//Fallback auf Englisch (sollte üblicherweise vorhanden sein
			if (m_mainTable.containsColumn(language) == false)
				language = m_mainTable.getColumnName(1);
			return false;
		}

		/// <summary>
		/// Setzt mehrere Sprachen aus einem String-Array, wobei versucht wird
		/// die bevorzugte wenn nicht vorhanden die erste in der Liste zu nehmen
		/// </summary>
		/// <param name="a_strLanguages">Name der Sprachen innerhalb der Datenbank</param>
		/// <param name="a_strPreferedLanguage">die bevorzugte Sprache (Name der Spalte innerhalb der TDS-Datei)</param>
		public void setLanguages(string[] a_strLanguages, string a_strPreferedLanguage)
		{
			// Without a table only the preferred language is kept; a_strLanguages is ignored.
			if (m_mainTable == null)
			{
				//falls noch keine Datei geladen ist, dann nur die Zeichenfodlge merken
				//erfolgt die Initialiserung erst im Nachhinein aus der Datei...
				language = a_strPreferedLanguage;
				return;
			}

			//erst die bevorzugte Sprache probieren
			if (a_strPreferedLanguage != "")
			{
				if (setLanguage(a_strPreferedLanguage)) return;
			}

			//falls nicht vorhanden, dann den Reihe nach die bevorzugte Sprache aus der Datenbank absuchen
			foreach (string strLanguage in a_strLanguages)
			{
				if (setLanguage(strLanguage)) return;
			}

			//sollte nix gefunden worden sein, dann auf englisch schalten
			setLanguage("eng");
		}

		/// <summary>
		/// gibt die aktuelle verwendete Sprache zurück
		/// </summary>
		public string currentLanguage
		{
			get
			{
				return getLanguage();
			}
		}


		public event EventHandler languageChangedEvent = null;

		
		/// <summary>
		/// Gibt die Sprachen der Datenbank laut ISO technischen Namen zurück
		/// </summary>
		public CultureInfo[] getAvailableLanguages()
		{
			// Only three-letter column names count as languages, which skips "ID". A name not
			// known to CISOSupport is skipped as well.
			ArrayList ar = new ArrayList();
			
			//erste Spalte ist IDENTIFIER
			for (int i = 0; i < m_mainTable.getColumnCount(); i++)
			{
				string strColumnName = m_mainTable.getColumnName(i);
				if (strColumnName.Length != 3) 
					continue;

				CultureInfo ci = CISOSupport.getFromISO(strColumnName);
				if (ci != null)
					ar.Add(ci);
			}

			return (CultureInfo[])ar.ToArray(typeof(CultureInfo));
		}
		#endregion Sprache einstellen

		#region Übersetzungen für Objektklassen durchführen ( TranslationSet ) 

		/// <summary>
		/// Übersetzt die Eigenschaften eines Objekts sowie die seiner Felder.
		/// </summary>
		/// <param name="a_TranslateObject">das Objekt, das übersetzt werden soll</param>
		public void translateObject(object a_TranslateObject)
		{
			// Keys are grouped as "Type.Path". The object's own type name selects paths applied to
			// the object itself; a field name selects paths applied to that field's value.
			if (m_mainTable == null) return;
			//einmalig ein Dictionary erstellen, um zu bestimmen, welche Schlüssel wir für welche Felder brauchen
			Dictionary<string, List<string>> dicTypesAndProps = createTypeDict();

			//alle Felder in der klasse übersetzen...
			if (dicTypesAndProps.ContainsKey(a_TranslateObject.GetType().Name)) //check for a setting
			{
				foreach (string strProperty1 in dicTypesAndProps[a_TranslateObject.GetType().Name])
				{
					translateField(a_TranslateObject.GetType().Name, strProperty1, a_TranslateObject);
				}
			}
			
			//untergeordnete Felder...
			foreach (FieldInfo fi in a_TranslateObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				//check for a setting
				if (dicTypesAndProps.ContainsKey(fi.Name))
				{
					foreach (string strProperty in dicTypesAndProps[fi.Name])
					{
						translateField(fi.Name, strProperty, fi.GetValue(a_TranslateObject));
					}
				}
			}
		}

		/// <summary>
		/// hilfsfunktion, um die Schlüssel in der Tabelle nach Typen zu gruppieren, damit wir das nicht jedesmal 
		/// bei jeder Zeile in den Übersetzungsfunktionen tun bzw. den gesamten Text dafür aufbereiten müssen...
		/// </summary>
		protected Dictionary<string, List<string>> createTypeDict()
		{
			// Maps the part before the first dot to the list of remainders. An ID without a dot
			// adds a null remainder, which translateField skips.
			Dictionary<string, List<string>> tmp = new Dictionary<string, List<string>>(m_mainTable.rowCount);
			//jeder schlüssel wird nach seinem typ-anteil in das Dictionary eingetragen
			for (int i = 0; i < m_mainTable.rowCount; i++)
			{
				string strKey = m_mainTable.getItem("ID", i);

				string strType = strKey;
				//typ: type.property oder type.property.eigenschaft.-----  -> aufteilen in 2 teile
				if (strType.Contains("."))
				{
					int nFirstComma = strType.IndexOf('.');
					strType = strType.Substring(0, nFirstComma);
					//der rest wird nachher verwendet, um die eigentliche property zu finden
					strKey = strKey.Substring(nFirstComma + 1);

				}
				else
				{
					strKey = null;
				}

				//nach dem typ gruppieren...
				if (tmp.ContainsKey(strType))
				{
					tmp[strType].Add(strKey);
				}
				else
				{
					tmp.Add(strType, new List<string>() { strKey });
				}
			}
			return tmp;
		}

		/// <summary>
		/// Übersetzt eine Eigenschaft, ein Feld oder eine Methode (mit einem string-Parameter) eines Objekts.
		/// 
		/// Aufgebaut wird das wie folgt:
		/// ID = Klassenname.Propertyname bzw. Feldname.Propertyname
		/// Bei Indizierbaren Properties sind [Index] Ausdrücke möglich
		/// (z.B: Property1[Test] oder Property1[0])
		/// </summary>
		/// <param name="a_strFieldName">Klassen- bzw. Feldname (erster Teil der ID)</param>
		/// <param name="a_strPropertyPath">Pfad zum Member (Rest der ID)</param>
		/// <param name="a_object">das zu übersetzende Objekt</param>
		protected void translateField(string a_strFieldName, string a_strPropertyPath, object a_object)
		{
			// Walks the dotted path member by member. "Name[x][y]" passes the indices to the next
			// access, as int where parseable, otherwise as string. Members are found as property,
			// then field, then public method taking one string.
			if (a_strPropertyPath == null) return;
			//typ vom object
			Type tp = a_object.GetType();

			string[] strProperties = a_strPropertyPath.Split('.');

			MemberInfo mi = null;

			Type tCurrentType = tp;
			object currentObj = a_object;
			object[] objIndex = null;
			foreach (string s in strProperties)
			{
				string strProp = s;
				if (mi != null) // wenn eine property gessetzt wurde, dann können wir das nächste rausholen:
				{
					if (mi is FieldInfo)
					{
						// A field value cannot be indexed, so an indexed field ends the walk with
						// no change.
						if (objIndex != null) return; // Fields sind nicht indizierbar
						currentObj = ((FieldInfo)mi).GetValue(currentObj);
					}
					else
					{
						//indexer und normale properties <z.B.: Index Name[] { get; } or Number { ... }
						currentObj = ((PropertyInfo)mi).GetValue(currentObj, objIndex);
					}
					// A null member value along the path throws here.
					tCurrentType = currentObj.GetType();

				}



				//indizierung bestimmen und für das nächste Mitglied übernehmen (name[werte] oder name[0][1] oder name[a][b] etc.)
				if (s.Contains("["))
				{
					string[] strIndex = s.Substring(s.IndexOf('[') + 1).Replace("]", "").Split('[');
					strProp = s.Substring(0, s.IndexOf('['));
					//die indexer umformatieren (int 32 falls möglich, ansonsten als string übergeben...)
					objIndex = new object[strIndex.Length];
					for (int i = 0; i < objIndex.Length; i++)
					{
						int nTmp;
						if (int.TryParse(strIndex[i], out nTmp))
						{
							objIndex[i] = nTmp;
						}
						else
						{
							objIndex[i] = strIndex[i];
						}
					}
				}
				else
				{
					objIndex = null;
				}

				//member holen für das nächste -> property, field oder function
				mi = tCurrentType.GetProperty(strProp);
				if (mi == null) mi = tCurrentType.GetField(strProp, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				//function.... z.B. foviewform.Text = setTextField(string)
				if (mi == null) mi = tCurrentType.GetMethod(strProp, BindingFlags.Instance | BindingFlags.Public, null, new Type[] { typeof(string) }, null);
				//wenn kein member gefunden wurde ist  feierabend
				if (mi == null) break;

				int nNrIndexer = 0;
				if (objIndex != null) nNrIndexer = objIndex.Length;

				//erkennung von properties, deren indizierung über den default indexer des property-werts erfolgt
				if (mi is PropertyInfo)
				{
					PropertyInfo t = mi as PropertyInfo;
					// If the property's own index count does not match the given indices, the
					// indices go to the default member of the property's value instead, as named
					// by DefaultMemberAttribute.
					if (t.GetIndexParameters().Length != nNrIndexer)
					{
						//dann müssen wir aber zum nächsten default indexer weitergehen..

						tCurrentType = t.GetValue(currentObj, null).GetType();
						currentObj = t.GetValue(currentObj, null);

						//holen des custom attribute
						object[] tDefaultPropertiesAttributes = tCurrentType.GetCustomAttributes(typeof(DefaultMemberAttribute), true);
						if (tDefaultPropertiesAttributes.Length == 0) break;

						//ermitteln des namens des default property-indexers
						string strDefaultIndexerName = ((DefaultMemberAttribute)tDefaultPropertiesAttributes[0]).MemberName;

						mi = tCurrentType.GetProperty(strDefaultIndexerName);
					}
				}

			};

			if (mi != null)
			{
				//handelt es sich um eine property?
				if (mi is PropertyInfo)
				{
					PropertyInfo pi = mi as PropertyInfo;

					// ist der Datentyp der Eigenschaft gleich string so brauchen wir uns nicht weiter Sorgen zu machen
					if ((pi.PropertyType == typeof(string)) || (pi.PropertyType == typeof(object)))
					{
						// The string is looked up under the full ID, a_strFieldName plus "." plus
						// the path, as read from the table.
						pi.SetValue(currentObj, getString(a_strFieldName + "." + a_strPropertyPath), objIndex);
					}
					else
					{

						// versuch ein "konvertiertes" Objekt zu erhalten...
						//konvertieren des strings holen
						if (System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType).CanConvertFrom(typeof(string)))
						{
							// Non-string properties get the text through the type's TypeConverter
							// where one converts from string.
							object o = System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType).ConvertFrom(getString(a_strFieldName + "." + a_strPropertyPath));
							pi.SetValue(currentObj, o, objIndex);
						}
						else
						{
							//ansonsten versuchen wir es mit string
							pi.SetValue(currentObj, getString(a_strFieldName + "." + a_strPropertyPath), objIndex);
						}
					}
				}
				else if (mi is FieldInfo)
				{
					FieldInfo fi = mi as FieldInfo;
					//indizierung bei felder nicht unterstützt..
					if (objIndex != null) return;
					fi.SetValue(currentObj, getString(a_strFieldName + "." + a_strPropertyPath));
				}
				else
				{
					//ansonsten handelt es sich um eine methode
					MethodInfo mti = mi as MethodInfo;
					//indizierung bei methoden nicht unterstützt..
					if (objIndex != null) return;
					mti.Invoke(currentObj, new object[] { getString(a_strFieldName + "." + a_strPropertyPath) });
				}
			}
		}

		#endregion Übersetzungen für Objektklassen durchführen ( TranslationSet )

		#region Editierfunktionen

		/// <summary>
		/// die Einträge einer bestimmten zeile in einem KeyValuePair zurückgeben
		/// </summary>
		/// <param name="a_strDesc">die zeilenkennung wie im ID Feld angegeben</param>
		public System.Collections.Generic.ICollection<KeyValuePair<string, string>> getEntryCollection(string a_strDesc)
		{
			string[] strRow = m_mainTable.findRow("ID", a_strDesc);
			if (strRow == null)
			{
				return null;
			}

			// Returns (column name, value) for every column except "ID". "$$" shows the English
			// value, or the ID itself when there is no "eng" column.
			List<KeyValuePair<string, string>> tmp = new List<KeyValuePair<string, string>>(strRow.Length - 1);
			string strEngValue = a_strDesc;

			if (m_mainTable.indexOfColumn("eng") >= 0) strEngValue = strRow[m_mainTable.indexOfColumn("eng")];

			for (int i = 0; i < strRow.Length; i++)
			{
				if (m_mainTable.getColumnName(i) == "ID") continue;
				if (strRow[i] == "$$")
				{
					//platzhalter $$ durch den englischen wert (bzw. die id) ersetzen
					tmp.Add(new KeyValuePair<string, string>(m_mainTable.getColumnName(i), strEngValue));
				}
				else
				{
					tmp.Add(new KeyValuePair<string, string>(m_mainTable.getColumnName(i), strRow[i]));
				}
			}

			return tmp.AsReadOnly();
		}

		/// <summary>
		/// setzt einen Eintrag bzw. fügt einen neuen hinzu
		/// </summary>
		/// <param name="a_strDesc">id der Zeichenfolge</param>
		/// <param name="a_strValue">nue zu setzender Wert</param>
		public void setString(string a_strDesc, string a_strValue) 
		{
			//zeile abhandeln
			int nZeilenIdx = m_mainTable.findRowIndex("ID", a_strDesc);
			if (nZeilenIdx < 0) //keine zeile vorhanden, müssen wir ergänzen:
			{
				nZeilenIdx = m_mainTable.rowCount;
				m_mainTable.addRow();
				m_mainTable.setItem("ID", nZeilenIdx, a_strDesc);
				m_mainTable.sort("ID");
				//nach dem sortieren kann sich die zeile ändern:
				nZeilenIdx = m_mainTable.findRowIndex("ID", a_strDesc);
			}

			// If the current language has no column, nothing is written, but a new ID row has
			// still been added.
			if (m_mainTable.containsColumn(language))
			{
				//in dieser spalte über der jeweils aktuellen zeile den neuen wert setzen...
				m_mainTable.setItem(language, nZeilenIdx, a_strValue);

				//alle anderen sprachen jedoch auf platzhalter zurückstellen, damit nicht der alte text verwendet wird...
				foreach (CultureInfo ci in this.getAvailableLanguages())
				{
					// All other language cells are reset to "$$" so that outdated translations
					// fall back to English.
					if (ci.ThreeLetterISOLanguageName == language) continue;
					m_mainTable.setItem(ci.ThreeLetterISOLanguageName, nZeilenIdx, "$$");
				}
			}
		}

		/// <summary>
		/// gibt die nächste freie numerische id zurück.
		/// </summary>
		/// <returns>die nächste freie numerische id</returns>
		public int getNextFreeIDNr()
		{
			// Only IDs that parse entirely as int count; with none, the result is 1.
			int nMaxIDNr = 0;
			for (int i = 0; i < m_mainTable.rowCount; i++)
			{
				int nCurrIDNr = 0;
				if (int.TryParse(m_mainTable.getItem("ID", i), out nCurrIDNr))
				{
					if (nCurrIDNr > nMaxIDNr) nMaxIDNr = nCurrIDNr;
				}
			}
			return nMaxIDNr + 1;
		}


		/// <summary>
		/// ermittelt, ob die angegebene Zeichenkette in der Gesamt-Translationtabelle
		/// vorhanden ist. Wenn sie in der Tabelle NICHT enthalten ist, wird false
		/// zurückgegeben.
		/// </summary>
		/// <param name="a_strDesc">die ID der Zeichenkette wie definiert in der TDS/XML Datei</param>
		/// <returns>true, wenn die Zeichenkette vorhanden ist</returns>
		public bool containsString(string a_strDesc)
		{
			return getString(a_strDesc, true) != null;
		}

		/// <summary>
		/// gibt alle descs in der Datei zurück
		/// </summary>
		public System.Collections.Generic.IList<string> getAllDescs() 
		{
			string[] strRes = new string[m_mainTable.rowCount];
			for (int i = 0; i < m_mainTable.rowCount; i++)
			{
				strRes[i] = m_mainTable.getItem("ID", i);
			}
			return strRes;
		}
		#endregion Editierfunktionen

	}


	/// <summary>
	/// Ein IBaseResourceProvider für Kommandozeilenprogramme, der im Verzeichnis der Einstiegs-Assembly sucht
	/// </summary>
	public class CCmdLineResourceManagerProvider : IBaseResourceProvider
	{
		public CCmdLineResourceManagerProvider()
		{
		}

		#region IBaseResourceProvider Member

		public IEnumerable<string> languagePathes
		{
			get { return new string[] { Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) }; }
		}

		public bool showStringIDs
		{
			get { return false; }
		}

		#endregion
		#region IBaseResourceProvider Member


		public System.IO.Stream getResourceStream(string a_strXMLFile)
		{
			return null;
		}

		#endregion
	}
}
