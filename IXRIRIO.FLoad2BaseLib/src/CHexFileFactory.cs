using System;
using System.IO;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Picks the hex file type by the file name's extension.
  /// </summary>
  public static class CHexFileFactory
  {
    public static CBaseHexFile createObject (string a_strFileName)
    {
      switch (Path.GetExtension (a_strFileName).ToLowerInvariant ())
      {
        case CIxririoHexFile.FILE_EXTENSION:
          return new CIxririoHexFile ();
        case CMotorolaHexFile.FILE_EXTENSION:
          return new CMotorolaHexFile ();
        case CBinaryHexFile.FILE_EXTENSION:
          return new CBinaryHexFile ();
        default:
          throw new NotSupportedException ("Unknown firmware file format: \"" + a_strFileName + "\"");
      }
    }
  }
}
