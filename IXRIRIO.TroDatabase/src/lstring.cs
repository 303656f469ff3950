using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// Referenztyp für String
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public class lstring : CTroDBObject
	{
		#region variables

		/// <summary>
		/// übergeordnete Sprachtabelle
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		private IXRIRIO.TroDatabase.CLanguageTable m_parent = null;

		/// <summary>
		/// Vergleichsstrings
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		private List<String> m_strings = new List<String>();
		#endregion

		#region properties

		/// <summary>
		/// CTroDatabase Zugriffsmethode
		/// </summary>
		/// <returns></returns>
		public override IXRIRIO.TroDatabase.CTroDatabase database
		{
			get
			{
				return this.m_parent.parent;
			}
		}

		/// Stringquelle
		/// <param name="value"></param>
		/// <returns></returns>
		public Source source { get; }
        
		/// Sprache
		/// <param></param>
		/// <returns></returns>
		public static int language { get; set; } = 1; // deutsch

		/// <summary>
		/// interne ID
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int id { get; set; } = -1;
		
		#endregion


		#region constructor

		/// <summary>
		/// Default Konstruktor
		/// </summary>
		public lstring(IXRIRIO.TroDatabase.CLanguageTable a_parent, Source a_source)
		{
			this.m_parent = a_parent;

			this.m_strings.Add("");
			this.id = -1;
			this.source = a_source;
		}

		/// <summary>
		/// Kopierkonstruktor
		/// </summary>
		/// <param name="a_LstringToCopy">: zu kopierender string</param>
		public lstring(lstring a_LstringToCopy)
		{
			this.copyFrom(a_LstringToCopy);
			this.source = a_LstringToCopy.source;
		}

		/// <summary>
		/// Kopierkonsgruktor
		/// </summary>
		/// <param name="a_LstringToCopy">: Zu kopierender string</param>
		/// <param name="a_source">: neue quelle</param>
		public lstring(lstring a_LstringToCopy, Source a_source)
		{
			this.copyFrom(a_LstringToCopy);
			this.source = a_source;
		}

		/// <summary>
		/// Stringeigenschaften übertragen
		/// </summary>
		/// <param name="a_LstringToCopy"></param>
		private void copyFrom(lstring a_LstringToCopy)
		{
			this.m_parent = a_LstringToCopy.m_parent;
			// Copies the list of strings, so a later setString on one object does not change the
			// other.
			foreach (String LocalString in a_LstringToCopy.m_strings) this.m_strings.Add(LocalString);
			this.id = a_LstringToCopy.id;
			// Only variant strings (id >= 0) are registered, so the copy is tracked next to the
			// original under the same id.
			if (this.id >= 0) this.m_parent.addReferenz(this);
		}

		#endregion

		#region methods

		/// <summary>
		/// Sprache löschen (kann evt. zu Referenzfehler führen!!!)
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public void removeLanguage(int a_nIndex)
		{
			// Later slots move down one index, so any language index held elsewhere then points at
			// the next language.
			this.m_strings.RemoveAt(a_nIndex);
		}

		/// <summary>
		/// setze den Namen in bestimmter Sprache
		/// </summary>
		/// <param name="a_strString">: Der String</param>
		/// <param name="a_nLanguage">: Die Sprache</param>
		public void setString(String a_strString,int a_nLanguage)
		{
			while (this.m_strings.Count <= a_nLanguage) this.m_strings.Add("");

			this.m_strings[a_nLanguage] = a_strString;
		}

		/// <summary>
		/// hole den Namen in der gewünschten Sprache
		/// </summary>
		/// <param name="a_nLanguage">: Die Sprache</param>
		/// <returns></returns>
		public String getString(int a_nLanguage)
		{
			// An invariant string always answers with slot 0, whatever language is asked for.
			if (this.id < 0) return this.m_strings[0];

			// A language past the stored slots gives "" instead of an index error.
			if (this.m_strings.Count <= a_nLanguage) return "";

			return this.m_strings[a_nLanguage];
		}

		/// <summary>
		/// Ist der Name global?
		/// </summary>
		/// <returns></returns>
		public bool isInvariant
		{
			get
			{
				return (this.id < 0);
			}
		}

		/// <summary>
		/// globalen string machen
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public void makeInvariant()
		{
			// The current language is read while id is still valid; once id is -1, getString would
			// only return slot 0.
			String strString = this.getString(lstring.language);
			this.m_strings.Clear();
			this.m_strings.Add(strString);
			// The reference is released before id is cleared, so the language table still sees the
			// old id.
			this.m_parent.releaseReference(this);
			this.id = -1;
		}

		/// <summary>
		/// make name variant
		/// </summary>
		/// <param name="a_value">:</param>
		/// <returns></returns>
		public void makeVariant()
		{
			String strString = this.getString(0);
			this.m_strings.Clear();
			// Makes languages.Length + 1 slots, slot 0 plus one per language, all holding the old
			// invariant text; id is not reset here, so addNewReference is expected to assign it.
			for (int i=0;i<this.m_parent.languages.Length + 1;i++) this.m_strings.Add(strString);
			this.m_parent.addNewReference(this);
		}

		/// <summary>
		/// operator string
		/// </summary>
		/// <param name="a_lstring">:</param>
		/// <returns></returns>
		static public implicit operator String(lstring a_lstring)
		{  // neuer Name
			// Throws NullReferenceException on a null lstring.
			return a_lstring.getString(lstring.language);
		}

		/// <summary>
		/// Gleichheit
		/// </summary>
		/// <param name="obj">:</param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (obj is lstring lstrNow)
			{
				if (!Equals(lstrNow.source, this.source))
				{
					return false;
				}

				if (this.id < 0)
				{
					if (lstrNow.id >= 0) return false;
					// Invariant strings compare only slot 0, and never equal a variant one.
					return (lstrNow.getString(0) == this.getString(0));
				}
				if (this.m_strings.Count != lstrNow.m_strings.Count)
				{
					return false;
				}
				// Slot 0 is skipped for variant strings, so two strings that differ only there
				// still count as equal.
				for (int i=1;i<this.m_strings.Count;i++)
				{
					if (this.m_strings[i] != lstrNow.m_strings[i]) return false;
				}
				return true;
			}
			return base.Equals(obj);
		}

		/// <summary>
		/// Hashcode
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			if (this.isInvariant) 
			{
				return this.getString(0).GetHashCode();
			}

			// Hashes language slot 1, or slot 2 when slot 1 is empty; getString returns "" for a
			// missing slot, so this does not throw.
			if (this.getString(1).Length > 0)
			{
				return this.getString(1).GetHashCode();
			}

			return this.getString(2).GetHashCode();
		}

		/// Name zurückliefern
		/// <param></param>
		/// <returns></returns>
		public override String ToString()
		{
			return this.getString(lstring.language);
		}
		
		/// <summary>
		/// Kommentar für internen Gebrauch
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public String getComment()
		{
			return this.ToString();
		}

		/// <summary>
		/// Alle Stringindizes ausgeben
		/// </summary>
		/// <param name="a_value">:</param>
		/// <returns></returns>
		internal	String toStringWithIDs()
		{
			if (this.isInvariant) return this.getString(0);
			// Variant strings print as "$" plus the id, for example "$42", instead of their text.
			return "$" + this.id.ToString();
		}

		/// <summary>
		/// Mögliche Quellen eines String
		/// </summary>
		public enum Source
		{
			// sprachtabelle
			LanguageTable,
			VersionName,
			VersionLink,
			SeparatorName,
			DirectoryName,
			ParameterName,
			ParameterDeviceName,
			ParameterShortName,
			ParameterComment,
			ParameterHelp,
			ParameterUnit,
			ParameterDefault,
			ParameterEdit,
			ParameterConversion,
			ParameterConversionValueFormat,
			ParameterRange,
			TreeHelp,
			TreeDeviceHelp,
			MainToolbar,
			MainInvalidVersion,
			HelpName,
			HelpFile,
			MenuName,
			StaticName,
			StaticLoadFileWithMissmatchVersionMessage,
			SdcProtcolName,
			SdcAddress,
			SdcOtherEntry,
			LevelName,
			IconFileName,
			ComboboxValue,
			ComboboxIcon,
			FunctionArgument,
			Other,
		}
		#endregion

	} // end class lstring
} // namespace IXRIRIO.TroDatabase
