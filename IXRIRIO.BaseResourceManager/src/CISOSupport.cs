using System;
using System.Globalization;
using System.Collections;

namespace IXRIRIO.BaseResourceManager
{
	/// <summary>
	/// Zusätzliche Unterstützung bei ISO-Konvertierung sowie Namensabfragen für die Sprachen
	/// </summary>
	public class CISOSupport
	{
		//cache for the different languages in the .net framework
		static CultureInfo[] m_cultures = null;
		static Hashtable m_ISO3HashTable = null;
		static Hashtable m_DisplayNameHashTable = null;
		static Hashtable m_ShortDisplayNameHashTable = null;
		static Hashtable m_EnglishNameHashTable = null;
		static Hashtable m_ShortEnglishNameHashTable = null;
		static Hashtable m_NativeNameHashTable = null;
		/// <summary>
		/// Builds lookup tables from all neutral cultures. A culture is skipped if any of its six
		/// keys is already taken, so each table holds the same cultures and Add never throws on
		/// duplicates. The first culture to claim a key wins.
		/// </summary>
		static CISOSupport()
		{
			//alle neutralen Kulturen ermitteln
			m_cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);


			//den cache aufbauen
			 
			m_ISO3HashTable = new Hashtable();
			m_DisplayNameHashTable = new Hashtable();
			m_ShortDisplayNameHashTable = new Hashtable();
			m_EnglishNameHashTable = new Hashtable();
			m_ShortEnglishNameHashTable = new Hashtable();
			m_NativeNameHashTable = new Hashtable();

			foreach (CultureInfo ci in m_cultures)
			{
				//check if we have insert a duplicate (not possible)
				if (ci.Name == "zh-CHT") continue;
				if (m_ISO3HashTable.ContainsKey(ci.ThreeLetterISOLanguageName.ToLowerInvariant())) continue;
				if (m_DisplayNameHashTable.ContainsKey(ci.DisplayName)) continue;
				if (m_ShortDisplayNameHashTable.ContainsKey(shortName(ci.DisplayName))) continue;
				if (m_EnglishNameHashTable.ContainsKey(ci.EnglishName)) continue;
				if (m_ShortEnglishNameHashTable.ContainsKey(shortName(ci.EnglishName))) continue;
				if (m_NativeNameHashTable.ContainsKey(ci.NativeName)) continue;

				m_DisplayNameHashTable.Add(ci.DisplayName, ci);
				m_ShortDisplayNameHashTable.Add(shortName(ci.DisplayName), ci);
				m_EnglishNameHashTable.Add(ci.EnglishName, ci);
				m_ShortEnglishNameHashTable.Add(shortName(ci.EnglishName), ci);
				m_NativeNameHashTable.Add(ci.NativeName, ci);
				m_ISO3HashTable.Add(ci.ThreeLetterISOLanguageName.ToLowerInvariant(), ci);
			}
		}

		/// <summary>
		/// Methode die names auf kurz format bringt. 
		/// Wenn ein '(' im string enthalten ist, dann 
		/// wird dieser abgeschnitten sonst nicht
		/// </summary>
		/// <param name="a_strName">enthaltner string</param>
		/// <returns>shorter string</returns>
		public static string shortName(string a_strName)
		{
			string tmp = a_strName;
			// Cuts at the first "(", keeping the space before it. Example: "Chinese (Traditional)"
			// gives "Chinese ".
			if (tmp.IndexOf("(")>=0) tmp = tmp.Substring(0, tmp.IndexOf("("));
			return tmp;
		}

		/// <summary>
		/// Liefert die CultureInfo aus den Eingabestring
		/// </summary>
		/// <param name="a_strTreeLetterISO">drei buchstaben</param>
		/// <returns>Gefundene CultureInfo oder null wenn nichts gefunden wurde</returns>
		public static CultureInfo getFromISO(string a_strTreeLetterISO)
		{
			// The key is lowercased, so "ENG" and "eng" match the same culture; an unknown code
			// returns null.
			return (CultureInfo)m_ISO3HashTable[a_strTreeLetterISO.ToLowerInvariant()];		
		}

		/// <summary>
		/// Liefert die CultureInfo aus dem DisplayName
		/// </summary>
		/// <param name="a_strDisplayName">voller Anzeigename</param>
		/// <returns>Gefundene CultureInfo oder null wenn nichts gefunden wurde</returns>
		public static CultureInfo getFromDisplayName(string a_strDisplayName)
		{
			return (CultureInfo)m_DisplayNameHashTable[a_strDisplayName];		
		}

		/// <summary>
		/// Liefert die CultureInfo aus dem Short-DisplayName
		/// </summary>
		/// <param name="a_strShortDisplayName">gekürzter Anzeigename</param>
		/// <returns>Gefundene CultureInfo oder null wenn nichts gefunden wurde</returns>
		public static CultureInfo getFromShortDisplayName(string a_strShortDisplayName)
		{
			return (CultureInfo)m_ShortDisplayNameHashTable[a_strShortDisplayName];		
		}

		/// <summary>
		/// Liefert die CultureInfo aus dem EnglishName
		/// </summary>
		/// <param name="a_strEnglishName">englischer Name</param>
		/// <returns>Gefundene CultureInfo oder null wenn nichts gefunden wurde</returns>
		public static CultureInfo getFromEnglishName(string a_strEnglishName)
		{
			return (CultureInfo)m_EnglishNameHashTable[a_strEnglishName];		
		}

		/// <summary>
		/// Liefert die CultureInfo aus dem Short-EnglishName
		/// </summary>
		/// <param name="a_strShortEnglishName">gekürzter englischer Name</param>
		/// <returns>Gefundene CultureInfo oder null wenn nichts gefunden wurde</returns>
		public static CultureInfo getFromShortEnglishName(string a_strShortEnglishName)
		{
			return (CultureInfo)m_ShortEnglishNameHashTable[a_strShortEnglishName];		
		}

		/// <summary>
		/// Liefert die CultureInfo aus dem NativeName
		/// </summary>
		/// <param name="a_strNativeName">Landesweiter Name</param>
		/// <returns>Gefundene CultureInfo oder null wenn nichts gefunden wurde</returns>
		public static CultureInfo getFromNativeName(string a_strNativeName)
		{
			return (CultureInfo)m_NativeNameHashTable[a_strNativeName];		
		}
	}
}
