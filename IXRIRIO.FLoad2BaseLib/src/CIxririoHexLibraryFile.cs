using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.Common.TypeExtensions;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// IXRIRIO hex library file.
  /// </summary>
  public class CIxririoHexLibraryFile
  {
    #region constants

    private const string FILE_EXTENSION = ".saml";

    #endregion constants

    #region public methods

    /// <summary>
    /// Loads firmware files from library file.
    /// </summary>
    /// <param name="a_strSamlFileName">File name of library file to unpack. Must be of format ".saml".</param>
    /// <returns>Array of firmware files added to library file.</returns>
    public static CFirmwareFileStorage unsamlFirmwareFiles (string a_strSamlFileName)
    {
      // The extension check ignores case here, while packing compares ".sam" with case.
      if (new FileInfo (a_strSamlFileName).Extension.ToLowerInvariant () != FILE_EXTENSION)
      {
        throw new FormatException ("Bad file name extension!");
      }

      List<CBaseHexFile> firmwareFiles = new List<CBaseHexFile> ();

      using (MemoryStream decryptedContent = new MemoryStream ())
      {
        // The whole library file is read into memory, decrypted and then unzipped; no temporary
        // files are written.
        decryptedContent.addFileContent (a_strSamlFileName);

        using (MemoryStream partiallyDecryptedContent = new MemoryStream ())
        {
          // Decrypt
          decryptedContent.decryptTo (partiallyDecryptedContent);

          // Unzip
          using (ZipInputStream s = new ZipInputStream (partiallyDecryptedContent))
          {
            ZipEntry theEntry;
            CBaseHexFile hexFile = null;

            while ((theEntry = s.GetNextEntry ()) != null)
            {
              // theEntry.Size is used as the initial capacity, so an entry of unknown size (-1)
              // would throw here.
              using (MemoryStream unzippedStream = new MemoryStream ((int)theEntry.Size))
              {
                s.copyTo (unzippedStream);
                // The entry name decides the hex file type through the factory.
                hexFile = CHexFileFactory.createObject (theEntry.Name);
                hexFile.loadHexFile (unzippedStream);

                firmwareFiles.Add (hexFile);
              }
            }
          }
        }
      }

      return new CFirmwareFileStorage (firmwareFiles.ToArray (), a_strSamlFileName);
    }

    /// <summary>
    /// Saves firmware files to library file.
    /// </summary>
    /// <param name="a_strFileNames">File names of hex files to pack to library file. Must be of format ".sam".</param>
    public static void samlFirmwareFiles (string a_strSamLibraryName, string[] a_strFileNames)
    {
      CIxririoHexFile hexFile;
      // Every file is fully loaded first, so a bad CRC or metadata stops packing before any output
      // is created.
      List<CRange> loadedRanges = new List<CRange> (a_strFileNames.Length);

      // Check files and dissect ranges.
      foreach (string fileName in a_strFileNames)
      {
        if (new FileInfo (fileName).Extension != CIxririoHexFile.FILE_EXTENSION)
        {
          throw new ArgumentException ("Bad file format!");
        }

        using (MemoryStream hexFileStream = new MemoryStream ())
        {
          hexFileStream.addFileContent (fileName);
          hexFile = new CIxririoHexFile ();
          hexFile.loadHexFile (hexFileStream);

          loadedRanges.Add (hexFile.range);
        }
      }

      // Validate file ranges.
      CRangeLayout.validateRanges (loadedRanges);

      // Zip and write to file
      using (MemoryStream zippedFileStream = new MemoryStream ())
      {
        zippedFileStream.zipFiles (a_strFileNames);

        // The extension is appended, so the library name is given without ".saml". An existing
        // file is overwritten.
        using (Stream wFileStream = File.Create (a_strSamLibraryName + FILE_EXTENSION))
        {
          zippedFileStream.encryptTo (wFileStream);
        }
      }
    }

    #endregion public methods
  }
}
