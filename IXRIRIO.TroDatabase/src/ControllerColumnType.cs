namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// Controllerspalten
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public enum ControllerColumnType
	{
		/// vorhanden
		EXIST		= 0,
		/// kein Zugriff
		NO_ACCESS		= 1,
		/// verschiedene Setter/Getter
		IPC_NORMAL		  = 2,
		/// cached variable
		IPC_CACHED		  = 3,
		/// cached variable mit polling
		IPC_CACHED_POLLING  = 4,
		/// cached variable mit automatischer Aktualisierung
		IPC_CACHED_AUTO_UPDATE = 5,
	}
}
