using System.Collections.Generic;
using System.ComponentModel;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
    /// <summary>
    /// Service interface and view model to write and read the user database.
    /// </summary>
    public interface IUserDatabaseService : INotifyPropertyChanged
    {
        #region FUNCTIONS

        /// <summary>
        /// Adds a medium.
        /// </summary>
        /// <param name="a_newMediumInfo">The new medium information.</param>
        /// <returns>True if medium was added, otherwise false.</returns>
        bool AddMediumInfo(CUserDatabaseMediumInfo a_newMediumInfo);

        /// <summary>
        /// Adds a range of media .
        /// </summary>
        /// <param name="a_newMediaInfo">The new medium information.</param>
        void AddMediaInfo(IEnumerable<CUserDatabaseMediumInfo> a_newMediaInfo);

        /// <summary>
        /// Adds a tank.
        /// </summary>
        /// <param name="a_newTankInfo">The new tank information.</param>
        /// <returns>True if tank was added, otherwise false.</returns>
        bool AddTankInfo(CUserDatabaseTankInfo a_newTankInfo);

        /// <summary>
        /// Adds a range of tanks.
        /// </summary>
        /// <param name="a_newTanksInfo">The new tanks information.</param>
        void AddTanksInfo(IEnumerable<CUserDatabaseTankInfo> a_newTanksInfo);

        /// <summary>
        /// Deletes a medium.
        /// </summary>
        /// <param name="a_oldMediumInfo">The old medium information.</param>
        /// <returns>True if medium was deleted, otherwise false.</returns>
        bool DeleteMediumInfo(CUserDatabaseMediumInfo a_oldMediumInfo);

        /// <summary>
        /// Deletes a Tank.
        /// </summary>
        /// <param name="a_oldTankInfo">The old tank information.</param>
        /// <returns>True if medium was deleted, otherwise false.</returns>
        bool DeleteTankInfo(CUserDatabaseTankInfo a_oldTankInfo);

        /// <summary>
        /// Ask to import a user database from IXRIRIO server.
        /// </summary>
        void ImportUserDatabase();

        /// <summary>
        /// Ask to import a user database file.
        /// </summary>
        /// <param name="a_otherUserDatabaseFileName">Name of the other user database file.</param>
        void ImportUserDatabase(string a_otherUserDatabaseFileName);

        /// <summary>
        /// Loads a user database.
        /// </summary>
        /// <param name="a_userDatabaseFileName">Name of the user database file.</param>
        void LoadUserDatabase(string a_userDatabaseFileName);

        /// <summary>
        /// Asks for a user database file and loads it.
        /// </summary>
        void LoadUserDatabaseFrom();

        /// <summary>
        /// Replaces a medium with a new one.
        /// </summary>
        /// <param name="a_oldMediumInfo">The old medium information.</param>
        /// <param name="a_newMediumInfo">The new new medium information.</param>
        /// <returns></returns>
        bool ReplaceMediumInfo(CUserDatabaseMediumInfo a_oldMediumInfo,
                               CUserDatabaseMediumInfo a_newMediumInfo);

        /// <summary>
        /// Replaces a tank with a new one.
        /// </summary>
        /// <param name="a_oldTankInfo">The old tank information.</param>
        /// <param name="a_newTankInfo">The new tank information.</param>
        /// <returns>True if tank was replaced, otherwise false.</returns>
        bool ReplaceTankInfo(CUserDatabaseTankInfo a_oldTankInfo, CUserDatabaseTankInfo a_newTankInfo);

        /// <summary>
        /// Saves the user database.
        /// </summary>
        void SaveUserDatabase();

        /// <summary>
        /// Saves the user database as.
        /// </summary>
        void SaveUserDatabaseAs();

        /// <summary>
        /// Saves the user database as.
        /// </summary>
        /// <param name="a_newName">The new user database name.</param>
        void SaveUserDatabaseAs(string a_newName);

        #endregion

        #region EVENTS

        /// <summary>
        /// An event family notifying users that the internal <see cref="CUserDatabaseService.m_mediaInfo" /> has changed.
        /// </summary>
        IEnumerable<CUserDatabaseMediumInfo> MediaInfo { get; }

        /// <summary>
        /// An event family notifying users that the internal <see cref="CUserDatabaseService.m_tanksInfo" /> has changed.
        /// </summary>
        IEnumerable<CUserDatabaseTankInfo> TanksInfo { get; }

        /// <summary>
        /// An event handler notifying users that the internal <see cref="CUserDatabaseService.m_mediaInfo" /> has changed.
        /// </summary>
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler MediaInfoChanged;

        /// <summary>
        /// An event handler notifying users that the internal <see cref="CUserDatabaseService.m_tanksInfo" /> has changed.
        /// </summary>
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler TanksInfoChanged;

        /// <summary>
        /// Occurs when [medium information filter changed].
        /// </summary>
        event System.EventHandler MediumInfoFilterChanged;

        /// <summary>
        /// Occurs when [tanks information filter changed].
        /// </summary>
        event System.EventHandler TanksInfoFilterChanged;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets or sets the medium information filter.
        /// </summary>
        /// <value>
        /// The medium information filter.
        /// </value>
        string MediumInfoFilter { get; set; }

        /// <summary>
        /// Gets or sets the tank information filter.
        /// </summary>
        /// <value>
        /// The tank information filter.
        /// </value>
        string TanksInfoFilter { get; set; }

        /// <summary>
        /// Gets a value indicating whether the user database service
        /// detected an modified user data base (TUD).
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is user data base modified; otherwise, <c>false</c>.
        /// </value>
        bool IsUserDatabaseModified { get; }

        /// <summary>
        /// Gets the current filename of the user database.
        /// </summary>
        /// <value>
        /// The current filename of the user database.
        /// </value>
        string UserDatabaseFileName { get; }

        #endregion
    }
}
