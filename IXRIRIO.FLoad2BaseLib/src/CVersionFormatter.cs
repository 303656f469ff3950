namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  public static class CVersionFormatter
  {
    /// <summary>
    /// Formats the version according to "123" -> "1.23".
    /// </summary>
    /// <param name="a_nVersion">Version that is going to be formatted.</param>
    /// <returns>Formatted version.</returns>
    public static string getVersionText (ushort a_nVersion)
    {
      // Pads to at least three digits so that two digits always remain for the minor part.
      // Example: 5 becomes "005" and then "0.05"; 123 becomes "1.23".
      string versionTxt = a_nVersion.ToString ("000");

      return versionTxt.Insert (versionTxt.Length - 2, ".");
    }

    /// <summary>
    /// Example: version 123 with sub version 4 gives "1.23.4".
    /// </summary>
    public static string getVersionText (ushort a_nVersion, ushort a_nSubVersion)
    {
      return getVersionText (a_nVersion) + "." + a_nSubVersion.ToString ();
    }
  }
}
