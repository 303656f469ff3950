namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
	/// <summary>
	/// User database trovis view service.
	/// </summary>
	public interface IUserDatabaseTrovisViewService : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Is the active database 'remote'
		/// </summary>
		/// <returns><c>true</c>, if the active database is 'remote', <c>false</c> otherwise.</returns>
		bool isOnlineModeActive { get; }
	}
}
