/*
 * Describes a firmware update command for what its name calls the 52 variant. It adds nothing to
 * the inherited update behaviour beyond its own id and a reference to the supplied firmware file
 * storage, kept for the command's lifetime.
 */
using System.Collections.Generic;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    public class CSsp52FirmwareUpdateCommand : CSspFirmwareUpdateCommand
    {
        private CFirmwareFileStorage m_firmwareFileStorage;

        /// <summary>
        /// This list is separate from the base class's private sub-command list. Registering
        /// progress-affecting sub-commands still goes through registerProgressAffectingSubCommand.
        /// </summary>
        private List<CSspBaseBootloaderCommand> m_subCommandsList = new List<CSspBaseBootloaderCommand>();

        public override string id
        {
            get
            {
                return "CSsp52FirmwareUpdateCommand";
            }
        }

        public CSsp52FirmwareUpdateCommand(IBootloaderCommandActions a_bootloaderCommandActions, CFirmwareFileStorage a_firmwareFileStorage)
            : base(a_bootloaderCommandActions)
        {
            m_firmwareFileStorage = a_firmwareFileStorage;
        }
    }
}
