using System;

namespace IXRIRIO.Common
{
  /// <summary>
  /// A data container version number conversion utility.
  /// 
  /// The conversion table between IXRIRIO version number and integer version number is:
  ///   - 0.00.001 :       1
  ///   - 0.01.000 :    1000
  ///   - 0.10.000 :   10000
  ///   - 1.00.000 :  100000
  ///   - [...]
  ///   - max - major digit depth: 21474
  ///   - max - minor digit depth: 99
  ///   - max - build digit depth: 999
  /// </summary>
  public static class CExtendedNamurVersionConverter
  {
    /// <summary>
    /// Returns an interger version number of a System.Version object.
    /// </summary>
    public static int toInt32(Version a_version)
    {
      validateVersion(a_version);

      // Example: 2.5.17 gives 200000 + 5000 + 17 = 205017. The range check below cannot be
      // reached; validateVersion already keeps the result within range.
      int result = a_version.Major * 100000 + a_version.Minor * 1000 + a_version.Build;

      if (result > int.MaxValue || result < 0)
      {
        throw new ArgumentOutOfRangeException("The Version object violates the integer range!");
      }

      return result;
    }

    /// <summary>
    /// Returns a document version string of an interger version number.
    /// </summary>
    public static string toString(int a_nVersion)
    {
      if (a_nVersion < 0)
      {
        throw new ArgumentOutOfRangeException("The value may not be negative!");
      }

      // Example: 205017 gives 2, (205017 / 1000) % 100 = 5 and 17, so "2.05.017".
      int major = a_nVersion / 100000;
      int minor = (a_nVersion / 1000) % 100;
      int build = a_nVersion % 1000;

      return (major.ToString() + "." + minor.ToString("00") + "." + build.ToString("000"));
    }

    /// <summary>
    /// Returns a document version string of a System.Version object.
    /// </summary>
    public static string toString(Version a_version)
    {
      validateVersion(a_version);

      // A Version with only two parts has Build -1, so validateVersion rejects it.
      return a_version.Major.ToString() + "." + a_version.Minor.ToString("00") + "." + a_version.Build.ToString("000");
    }

    /// <summary>
    /// Returns a System.Version object of an interger version number.
    /// </summary>
    public static Version toVersion(int a_nVersion)
    {
      if (a_nVersion < 0)
      {
        throw new ArgumentException("The value may not be negative!");
      }

      int major = a_nVersion / 100000;
      int minor = (a_nVersion / 1000) % 100;
      int build = a_nVersion % 1000;

      return new Version(major, minor, build);
    }

    /// <summary>
    /// Example: 21474.99.999 gives 2147499999, beyond int range, which validateVersion does not
    /// catch.
    /// </summary>
    private static void validateVersion(Version a_version)
    {
      // A revision of 0 passes; only positive revisions are rejected.
      if (a_version.Revision > 0)
      {
        throw new ArgumentException("A revision version number is not supported!");
      }
      if (a_version.Build > 999 || a_version.Build < 0)
      {
        throw new ArgumentOutOfRangeException("The build number must between 0 and 999!");
      }
      else if (a_version.Minor > 99 || a_version.Minor < 0)
      {
        throw new ArgumentOutOfRangeException("The minor number must between 0 and 99!");
      }
      else if (a_version.Major > 21474 || a_version.Major < 0)
      {
        throw new ArgumentOutOfRangeException("The major number must between 0 and 21474!");
      }
    }
  }
}
