using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.LittleTools;

namespace IXRIRIO.FLoad2SspLib
{
    /// <summary>
    /// What the SSP bootloader commands need from the manager that runs them: parameter access to
    /// the bootloader, the data read from it, its event queue and the firmware files to write.
    /// </summary>
    public interface IBootloaderCommandActions
    {
        bool isAutomaticModeEnabled { get; }

        /// <summary>
        /// True while bootloader data from an identification is stored.
        /// </summary>
        bool isBootloaderDataAvailable { get; }

        CBaseHexFile[] loadedFirmwareFiles { get; }

        /// <summary>
        /// Reads the parameters; data and error of each are filled in place.
        /// </summary>
        void readParameters(List<CReadWriteParameter> a_parameters);

        /// <summary>
        /// Writes the parameters; the error of each is filled in place.
        /// </summary>
        void writeParameters(List<CReadWriteParameter> a_parameters);

        void initBootloaderDataStorage(Dictionary<string, object> a_bootloaderData);

        void resetBootloaderDataStorage();

        /// <summary>
        /// The stored values of the given keys, or null when no bootloader data is stored.
        /// </summary>
        Dictionary<string, object> getBootloaderData(string[] a_strKeys);

        void queueEvent(IAsyncProcessingQueueCommand a_event);
    }
}
