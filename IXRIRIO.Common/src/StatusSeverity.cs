namespace IXRIRIO.Common
{
	/// <summary>
	/// Severity of a StatusInfo.
	/// </summary>
	public enum StatusSeverity
	{
		Information,
		Warning,
		Error
	}
}
