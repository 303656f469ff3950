
namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
	/// <summary>
	/// User database in tanks info trovis view service.
	/// </summary>
	public interface IUserDatabaseTanksInfoTrovisViewService : IUserDatabaseTrovisViewService, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the current tank info.
		/// </summary>
		/// <returns>The current tank info.</returns>
		CUserDatabaseTankInfo GetCurrentTankInfo();

		/// <summary>
		/// Replaces the selection that GetCurrentTankInfo returns; listeners subscribe through the
		/// INotifyPropertyChanged event this interface inherits.
		/// </summary>
		void SetCurrentTankInfo(CUserDatabaseTankInfo a_tankInfo);
	}
}
