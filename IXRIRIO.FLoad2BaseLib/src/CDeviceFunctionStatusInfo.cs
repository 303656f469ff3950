using System;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Name, progress (0..100) and error of the device function that runs or ran last.
  /// </summary>
  public class CDeviceFunctionStatusInfo : ICloneable
  {
    public string name { get; set; }

    public int progress { get; set; }

    public EDeviceFunctionErrorEnum errorEnum { get; set; }

    public string errorText { get; set; }

    public CDeviceFunctionStatusInfo (string a_strName, int a_nProgress, EDeviceFunctionErrorEnum a_errorEnum, string a_strErrorText)
    {
      name = a_strName;
      progress = a_nProgress;
      errorEnum = a_errorEnum;
      errorText = a_strErrorText;
    }

    public object Clone ()
    {
      return MemberwiseClone ();
    }
  }
}
