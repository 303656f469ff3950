namespace IXRIRIO.GenericSCM2
{
	/// <summary>
	/// Receives the log lines of a communication module.
	/// </summary>
	public interface ILogging
	{
		void addLogLine(string a_strSource, string a_strMessage, int a_nPriority);
	}
}
