/*
 * Holds a connection string together with a display name and orders instances by the connection
 * string alone, so sorting a list of connections ignores the display text.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System;
    #region CConnectionInfo

    public class CConnectionInfo : IComparable
    {
        #region CONSTRUCTION

        public CConnectionInfo(string a_strConnectionString, string a_strConnectionDisplayName = null)
        {
            connectionString = a_strConnectionString;
            connectionDisplayName = a_strConnectionDisplayName;
            // Only null triggers the fallback, and an empty display name is kept as given. With no
            // name, a connection "COM1" prints as "COM1(COM1)".
            if (a_strConnectionDisplayName == null)
            {
                connectionDisplayName = a_strConnectionString;
            }
        }
        #endregion

        #region DATA

        public string connectionString { get; }

        public string connectionDisplayName { get; }

        #endregion

        #region METHODS

        public Int32 CompareTo(object obj)
        {
            if (obj is CConnectionInfo)
            {
                return connectionString.CompareTo(((CConnectionInfo)obj).connectionString);
            }
            else
            {
                return 0;
            }
        }

        public override string ToString()
        {
            return connectionString + "(" + connectionDisplayName + ")";
        }
        #endregion
    }
    #endregion
}
