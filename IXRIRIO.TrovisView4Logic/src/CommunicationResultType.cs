namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// Result of one communication command run by the communication thread. Where the commands
	/// name one value in several ways, the names stand side by side for the same value.
	/// </summary>
	public enum CommunicationResultType
	{
		NO_ERROR = 0,
		OK = NO_ERROR,
		SUCCESS = NO_ERROR,
		SUCCESSFULLY = NO_ERROR,
		ERROR = 1,
		DATABASE_LOCKED = 2,
		VERSION_CONVERTED = 3,
	}
}
