using System;

namespace IXRIRIO.FLoad2BaseLib
{
  public class CCommunicationErrorEventArgs : EventArgs
  {
    public string errorText { get; private set; }

    public Exception exception { get; private set; }

    public CCommunicationErrorEventArgs (string a_strErrorText, Exception a_exception)
    {
      errorText = a_strErrorText;
      exception = a_exception;
    }
  }
}
