using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// Setzt sich the gesamte Datenstruktur zusammen
	/// </summary>
	public class CVersionTableSet : IXRIRIO.TroDatabase.CTroDBObject
	{
		#region variables

		/// <summary>
		/// Parameter der Versionskonvertierung
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		private IXRIRIO.TroDatabase.CFunctionParameterList m_versionConversionParameter = null;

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
				// Reaches the database through the owning CVersionTable; throws
				// NullReferenceException if parent is not set.
				return this.parent.parent;
			}
		}

		/// <summary>
		/// kompatible Versionsnummern für diese Version
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public int[] compatibility
		{
			get;
			// Starts empty, so a new version lists no compatible version numbers until it is
			// filled.
			set;
		} = new int[0];

		/// <summary>
		/// Versionsnummer
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public int version
		{
			get;
			set;
		} = 100;

		/// <summary>
		/// Spannweite der Nummern
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public String range
		{
			get;
			// Kept as text, separate from version; the default "100..109" matches the default
			// version 100 and the default name.
			set;
		} = "100..109";

		/// <summary>
		/// Spannweite der Nummern
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public String compatibilityRange
		{
			get;
			set;
		} = "100..109";

		/// <summary>
		/// Flag für freigegebene Versionen
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public bool released
		{
			get;
			set;
		} = true;

		/// <summary>
		/// Zusatzspalten
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public IList<CFunctionParameterListLinkedString> otherColumns
		{
			get;
			set;
		} = new List<CFunctionParameterListLinkedString>();

		#endregion

		#region constructor

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_parent">:</param>
		public CVersionTableSet(IXRIRIO.TroDatabase.CVersionTable a_parent) : base()
		{
			// parent must be set before anything else, since the database getter returns
			// parent.parent and the tables below are built from a_parent.
			this.parent = a_parent;

			// Versionsname
			this.name = new IXRIRIO.TroDatabase.lstring(a_parent.parent._LANGUAGE,lstring.Source.VersionName);
			// Only slot 0 is filled; while id stays -1 the name is invariant, so getString returns
			// this text for every language.
			this.name.setString("Version 1.00-1.09",0);

			// Baumstruktur
			this.TREE = new IXRIRIO.TroDatabase.CTreeTable(a_parent);

			// Funktionstabelle
			this.FUNCTION = new IXRIRIO.TroDatabase.CFunctionTable(a_parent);

			// Haupttabelle
			this.MAIN = new IXRIRIO.TroDatabase.CMainTable(a_parent);

			// Menütabelle
			this.MENU = null;

			// Levelliste
			this.LEVEL = new IXRIRIO.TroDatabase.CLevelTable(a_parent);

			// Parametertabelle
			this.OBJECT_PARAMETER = new IXRIRIO.TroDatabase.CObjectParameterTable(a_parent);
			// PARAMETER and OBJECT_PARAMETER start as the same object, so changes through either
			// are seen by both until one of them is reassigned.
			this.PARAMETER = this.OBJECT_PARAMETER;

			// Konvertierungsfunktion
			this.m_versionConversionParameter = new CFunctionParameterList(a_parent.parent);

			// freigegeben
			this.released = true;
		}

		#endregion

		#region member access

		/// <summary>
		/// Konvertierungsfunktion
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.CFunctionParameterList versionConversionParameter
		{
			set
			{
				this.m_versionConversionParameter = value;
			}
			get
			{
				return this.m_versionConversionParameter;
			}
		}

		/// <summary>
		/// übergeordnetes Objekt
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.CVersionTable parent
		{
			get;
			set;
		}

		/// <summary>
		/// Versionsname
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.lstring name
		{
			get;
			set;
		}

		/// <summary>
		/// Baumstruktur
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.CTreeTable TREE
		{
			get;
			set;
		}

		/// <summary>
		/// Zugriff über Baumstruktur
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IParameterTable PARAMETER
		{
			get;
			set;
		}

		/// <summary>
		/// Haupttabelle
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.CMainTable MAIN
		{
			get;
			set;
		}
		
		/// <summary>
		/// Menütabelle
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.CMenuTable MENU
		{
			get;
			set;
		}

		/// <summary>
		/// Funktionstabelle
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.CFunctionTable FUNCTION
		{
			get;
			set;
		}

		/// <summary>
		/// Levelliste
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.CLevelTable LEVEL
		{
			get;
			set;
		}

		/// <summary>
		/// Parametertabelle
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IXRIRIO.TroDatabase.CObjectParameterTable OBJECT_PARAMETER
		{
			get;
			set;
		}

		#endregion

		#region methods

		/// <summary>
		/// Versionsnamen zurückgeben
		/// </summary>
		public override String ToString()
		{
			// Uses the implicit lstring conversion, so the result depends on the static
			// lstring.language and throws when name is null.
			return (String) this.name;
		}

		#endregion

	} // end class CVersionTableSet
} // namespace IXRIRIO.TroDatabase
