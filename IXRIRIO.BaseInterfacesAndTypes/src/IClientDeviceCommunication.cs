/*
 * Defines how parameter groups are exchanged with a device. Each group is addressed by name and
 * filled with CReadWriteParameter items for asynchronous reading or writing, cyclic registration,
 * aborting and listing its members.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System.Collections.Generic;
    public interface IClientDeviceCommunication
    {
        string scmTypeName { get; }
        string moduleName { get; }
        bool isDeviceConnected { get; }
        void clearGroup(string a_strGroupName);
        void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
        void abortAsyncGroupAction(string a_strGroupName);
        void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
        /// <summary>
        /// Reports the group's current state through two out values: an error code and a progress
        /// byte.
        /// </summary>
        void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress);
        void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
        IList<CReadWriteParameter> getGroupMembers(string a_strGroupName);
    }
}
