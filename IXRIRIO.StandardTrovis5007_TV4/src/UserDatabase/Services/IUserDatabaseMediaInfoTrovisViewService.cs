using System;
using System.ComponentModel;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
    /// <summary>
    /// Service interface for the user database in the media info view.
    /// </summary>
    public interface IUserDatabaseMediaInfoTrovisViewService : IUserDatabaseTrovisViewService, INotifyPropertyChanged
    {
        #region FUNCTIONS

        /// <summary>
        /// Gets the current user defines medium as new-medium for the media database.
        /// </summary>
        /// <returns></returns>
        CUserDatabaseMediumInfo GetCurrentMediumInfo();

        /// <summary>
        /// Sets a new medium in the view matching the given user medium info.
        /// </summary>
        /// <param name="a_mediumInfo">The selected medium info to set.</param>
        void SetCurrentMediumInfo(CUserDatabaseMediumInfo a_mediumInfo);

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the operating pressure unit.
        /// </summary>
        /// <value>
        /// The operating pressure unit.
        /// </value>
        string OperatingPressureUnit { get; }

        #endregion

        #region EVENTS

        /// <summary>
        /// Occurs when [operating pressure unit changed].
        /// </summary>
        event EventHandler OperatingPressureUnitChanged;

        #endregion
    }
}
