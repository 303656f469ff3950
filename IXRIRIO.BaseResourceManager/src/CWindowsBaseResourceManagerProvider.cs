using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace IXRIRIO.BaseResourceManager
{
	/// <summary>
	/// Basis-Ressource-Manager für Windows, der die Registry nach den Suchpfade befragt.
	/// </summary>
	public class CWindowsBaseResourceManagerProvider : IBaseResourceProvider
	{
		List<string> m_strAddLookPathes = new List<string>();

		public CWindowsBaseResourceManagerProvider()
		{
			//Sprachdateien im registry-Suchpfad wird verwendet
			try
			{
				RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IXRIRIO AG");

				if (rk != null)
				{
					object objLanguagePathes = rk.GetValue("LanguagePathes");
					if (objLanguagePathes != null)
					{
						// A semicolon-separated list; empty segments are added as paths too.
						foreach (string strPath in objLanguagePathes.ToString().Split(';'))
						{
							m_strAddLookPathes.Add(strPath);
						}
					}

					objLanguagePathes = rk.GetValue("showStringIDs");
					// The value is cast to int, so it must be stored as a DWORD.
					if ((objLanguagePathes != null) && (((int)objLanguagePathes) != 0))
					{
						showStringIDs = true;
					}
					rk.Close();
				}
			}
			catch (SecurityException)
			{
				//kein Zugriff auf die Registry -> egal.
			}
		}
		#region IBaseResourceProvider Member

		public IEnumerable<string> languagePathes
		{
			get { return m_strAddLookPathes; }
		}

		public bool showStringIDs
		{
			get;
			private set;
		}

		#endregion
		#region IBaseResourceProvider Member


		public System.IO.Stream getResourceStream(string a_strXMLFile)
		{
			//es wird hier nur Text verwendet.
			return null;
		}

		#endregion
	}
}
