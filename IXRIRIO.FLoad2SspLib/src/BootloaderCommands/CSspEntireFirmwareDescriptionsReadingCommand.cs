/*
 * Reads the descriptions of all firmware areas from the bootloader and collects them in a new
 * CSspFirmwareDescriptionsRepository. It first reads the description at the starting index, whose
 * areasCount gives the number of areas. The remaining areas are then read one by one with
 * CSspFirmwareDescriptionReadingCommand. Any exception during the reads is traced and marks the
 * repository invalid instead of propagating. progressStepsCount is 0, so the command adds no
 * progress steps of its own.
 */
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.BaseInterfacesAndTypes;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    ///<summary>
    ///represents SSP bootloader commands infrastructure can be used with one given SSP bootloader query action;
    ///it reads the descriptions of all firmware areas
    ///</summary>
    public class CSspEntireFirmwareDescriptionsReadingCommand : CSspBaseBootloaderCommand
    {
        /// <summary>
        /// The default starting index is 1, the same value the field initializer holds.
        /// </summary>
        public CSspEntireFirmwareDescriptionsReadingCommand(IBootloaderCommandActions a_bootloaderCommandActions ) : 
            this(a_bootloaderCommandActions, 1)
        {
        }


        public CSspEntireFirmwareDescriptionsReadingCommand(IBootloaderCommandActions a_bootloaderCommandActions, int a_nStartingIndex) :
            base(a_bootloaderCommandActions)
        {
            m_nStartingIndex = a_nStartingIndex;
        }


        /// <summary>
        /// Both constructors end in the two-argument one, so this initializer value is always
        /// overwritten by the constructor argument.
        /// </summary>
        private int m_nStartingIndex = 1;


        #region CSspBaseBootloaderCommand Members

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strEntireFirmwareDescriptionsReadingAction");}
        }


        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strEntireFirmwareDescriptionsReadingExecuted"); }
        }


        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strEntireFirmwareDescriptionsReadingExecuting"); }
        }


        public override int progressStepsCount
        {
            get
            {
                return 0; // otherwise status text would freeze after multiple firmware readouts in one process execution
            }
        }


        public override string id
        {
            get { return "CSspEntireFirmwareDescriptionsReadingCommand"; }
        }


        protected override void execute()
        {
            #region Preconditions
            #endregion
            CTracer.traceMethodBegin("CSspEntireFirmwareDescriptionsReadingCommand.execute");
            // A new repository is created on every execute, before the try, so the property is
            // never null afterwards and can carry isValid false when reading throws.
            firmwareDescriptionsRepository = new CSspFirmwareDescriptionsRepository();
            try
            {
                #region read firmware descriptions
                {
                    var sspFirmwareDescriptionReadingCommand = new CSspFirmwareDescriptionReadingCommand(bootloaderCommandActions, m_nStartingIndex);
                    sspFirmwareDescriptionReadingCommand.process();
                    var firmwareDescription = sspFirmwareDescriptionReadingCommand.readFirmwareDescription;
                    // Only counts from 1 to 254 are accepted; a count of 0 or 255 leaves the
                    // repository empty without an error being set here.
                    if (firmwareDescription.areasCount > 0 && firmwareDescription.areasCount < 255) // last one is open/undefined as the number of all firmware areas is unknown to the bootloader
                    {
                        firmwareDescriptionsRepository.add(firmwareDescription);
                        // Trace with starting index 1 and areasCount 3: the loop runs for 1 and 2
                        // and reads indexes 2 and 3, so three descriptions are stored. A larger
                        // starting index only shortens the loop, which still stops at areasCount.
                        for (int nSelectedAreaIndex = m_nStartingIndex; nSelectedAreaIndex < firmwareDescription.areasCount; nSelectedAreaIndex++)
                        {
                            sspFirmwareDescriptionReadingCommand = new CSspFirmwareDescriptionReadingCommand(bootloaderCommandActions, nSelectedAreaIndex + 1);
                            sspFirmwareDescriptionReadingCommand.process();
                            // Descriptions read in the loop are added without the areasCount
                            // check, and the sub-commands' failure states are not inspected.
                            firmwareDescriptionsRepository.add(sspFirmwareDescriptionReadingCommand.readFirmwareDescription);
                        }
                    }
                }
                #endregion
            }
            catch (System.Exception exc)
            {
                CTracer.traceException("CSspBootloaderManager.readFirmwareDescriptions", exc);
                // An exception stops reading at that point; descriptions added before it stay in
                // the repository, which is only flagged invalid.
                firmwareDescriptionsRepository.isValid = false;
            }
            finally
            {
                CTracer.traceMethodEnd("CSspEntireFirmwareDescriptionsReadingCommand.execute");
            }
        }
        #endregion


        public CSspFirmwareDescriptionsRepository firmwareDescriptionsRepository
        {
            get;
            private set;
        }
    }
}
