/*
 * Wraps Roslyn compiler diagnostics in an exception whose message gives the error count, the first
 * diagnostic and, if that diagnostic has a valid source location, numbered source lines around it.
 */
namespace IXRIRIO.TroDatabaseCompiler
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Microsoft.CodeAnalysis;

  public class CCompileErrorException : Exception
  {
    public IEnumerable<Diagnostic> failures { get; private set; }

    public CCompileErrorException(string a_strSourceCode, IEnumerable<Diagnostic> a_failures) : base(getMessage(a_strSourceCode, a_failures))
    {
      failures = a_failures;
    }

    private static string getMessage(string a_strSourceCode, IEnumerable<Diagnostic> a_failures)
    {
      // First() throws on an empty sequence, so at least one diagnostic is required.
      Diagnostic failure = a_failures.First();
      string r = "";
      // Removing carriage returns makes CRLF and LF sources split into the same lines.
      string[] lines = a_strSourceCode.Replace("\r", "").Split('\n');

      r = a_failures.Count().ToString() + " Error(s) during Compilation. Showing first one:" + Environment.NewLine + Environment.NewLine;
      r += "" + failure.ToString();
      if (failure.Location != Location.None && failure.Location.IsInSource)
        if (failure.Location.GetLineSpan().IsValid)
        {
          int line1 = failure.Location.GetLineSpan().StartLinePosition.Line;
          r += Environment.NewLine + "SourceCode:" + Environment.NewLine;
          for (int i = Math.Max(0, line1 - 100); i <= Math.Min(lines.Length - 1, line1 + 100); ++i)
            r += (i + 1).ToString() + ": " + lines[i] + Environment.NewLine;
        }
      r += Environment.NewLine;
      return r;
    }
  }
}
