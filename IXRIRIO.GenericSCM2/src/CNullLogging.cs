namespace IXRIRIO.GenericSCM2
{
	/// <summary>
	/// The logger a module uses while none is given: every line is dropped.
	/// </summary>
	public class CNullLogging : ILogging
	{
		public void addLogLine(string a_strSource, string a_strMessage, int a_nPriority)
		{
		}
	}
}
