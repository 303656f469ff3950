using System.Collections.Generic;
using System.IO;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// The firmware files loaded for one update, with the names of the files they came from.
  /// </summary>
  public class CFirmwareFileStorage
  {
    private const string LIBRARY_FILE_EXTENSION = ".saml";

    public CBaseHexFile[] firmwareFiles { get; private set; }

    public string[] fileNames { get; private set; }

    public CFirmwareFileStorage (CBaseHexFile[] a_firmwareFiles, params string[] a_strFileNames)
    {
      firmwareFiles = a_firmwareFiles;
      fileNames = a_strFileNames;
    }

    /// <summary>
    /// A library file (".saml") brings all firmware files it holds; every other file is loaded by
    /// the type its extension names.
    /// </summary>
    public static CFirmwareFileStorage loadFromFirmwareFiles (string[] a_strFileNames)
    {
      List<CBaseHexFile> firmwareFiles = new List<CBaseHexFile> ();

      foreach (string strFileName in a_strFileNames ?? new string[0])
      {
        if (Path.GetExtension (strFileName).ToLowerInvariant () == LIBRARY_FILE_EXTENSION)
        {
          firmwareFiles.AddRange (CIxririoHexLibraryFile.unsamlFirmwareFiles (strFileName).firmwareFiles);
        }
        else
        {
          CBaseHexFile hexFile = CHexFileFactory.createObject (strFileName);

          using (FileStream fileStream = File.OpenRead (strFileName))
          {
            hexFile.loadHexFile (fileStream);
          }

          firmwareFiles.Add (hexFile);
        }
      }

      return new CFirmwareFileStorage (firmwareFiles.ToArray (), a_strFileNames ?? new string[0]);
    }
  }
}
