/*
 * Gives the language manager extra search folders, an ID-display switch and an optional XML
 * stream.
 */
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.BaseResourceManager
{
	public interface IBaseResourceProvider
	{
		IEnumerable<string> languagePathes { get;}
		bool showStringIDs { get;}

		/// <summary>
		/// Returning null makes the manager search the file on disk instead.
		/// </summary>
		Stream getResourceStream(string a_strXMLFile);
	}
}
