/*
 * Polls the device every 100 ms for bootloader info until a bootloader not already known answers,
 * the command is cancelled, or the scan time runs out. On a new answer it reads the main target's
 * firmware descriptions and version, then the target ID list, and for each listed ID other than 1
 * it reads that target's descriptions, info and version. The collected infos are stored as one
 * array under the SSPBootloaderInfo key, and a Connected event is queued. If a known bootloader
 * stops answering, the stored data is cleared and Disconnected is queued. In automatic mode with
 * no bootloader known, a reboot request is written instead. initialize seeds the known bootloader
 * from stored data and must run before execute; the base class process() calls them in that order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.LittleTools;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    /// <summary>
    /// Polls until a bootloader answers, then reads the main and sub-target infos, versions and
    /// firmware areas. It stores them under SSPBootloaderInfo and raises Connected or Disconnected.
    /// </summary>
    public class CSspBootloaderIdentificationCommand : CSspBaseBootloaderCommand
    {
        /// <summary>
        /// Key for the info array in bootloader data storage; execute and initialize use the same
        /// text as a string literal.
        /// </summary>
        public const string SSP_BOOTLOADER_INFO_TAG = "SSPBootloaderInfo";

        /// <summary>
        /// Last main bootloader seen, compared with Equals on each poll; null means none is known.
        /// It is set by initialize, replaced on a new detection and cleared on disconnect.
        /// </summary>
        private CSspBootloaderInfo m_lastMainBootloaderInfo;

        /// <summary>
        /// The limit is only checked between polls, so a run can last longer by one poll plus the
        /// 100 ms sleep.
        /// </summary>
        public int scanTimeInMs { get; set; }

        public override string actionInfoText
        {
            get
            {
                return CSspLibLanguageManager.getString("strBootloaderIdentificationAction");
            }
        }

        public override string executedInfoText
        {
            get
            {
                return CSspLibLanguageManager.getString("strBootloaderIdentificationExecuted");
            }
        }

        public override string executingInfoText
        {
            get
            {
                return CSspLibLanguageManager.getString("strBootloaderIdentificationExecuting");
            }
        }

        public override string id
        {
            get
            {
                return "CSspBootloaderIdentificationCommand";
            }
        }

        /// <summary>
        /// Both events are handed to bootloaderCommandActions.queueEvent rather than invoked
        /// directly by this class.
        /// </summary>
        public event EventHandler BootloaderConnected;

        public event EventHandler BootloaderDisconnected;

        public CSspBootloaderIdentificationCommand(IBootloaderCommandActions a_bootloaderCommandActions)
            : base(a_bootloaderCommandActions)
        {
            // -1, or any value of 0 or less, means scan until cancelled or a bootloader is found.
            scanTimeInMs = -1;
        }

        protected override void execute()
        {
            CTracer.traceMethodBegin("CSspBootloaderIdentificationCommand.execute");
            try
            {
                DateTime scanStart = DateTime.Now;
                // MinValue marks that no reboot has been requested yet, which lets the first
                // request go out at once.
                DateTime lastRebootRequest = DateTime.MinValue;
                bool bScanTimeElapsed = false;
                CSspBootloaderInfoReadingCommand cSspBootloaderInfoReadingCommand = new CSspBootloaderInfoReadingCommand(bootloaderCommandActions);
                CSspBootloaderVersionReadingCommand cSspBootloaderVersionReadingCommand = new CSspBootloaderVersionReadingCommand(bootloaderCommandActions);
                CSspEntireFirmwareDescriptionsReadingCommand cSspEntireFirmwareDescriptionsReadingCommand = new CSspEntireFirmwareDescriptionsReadingCommand(bootloaderCommandActions);
                // Created anew for each sub-target because the constructor takes the target ID.
                CSspEntireFirmwareDescriptionsReadingCommand cSspEntireFirmwareDescriptionsReadingCommand2;
                CSspTargetIdListReadingCommand cSspTargetIdListReadingCommand = new CSspTargetIdListReadingCommand(bootloaderCommandActions);
                // The 3 is only the initial capacity; more sub-targets simply grow the list.
                List<CSspBootloaderInfo> bootloaderInfos = new List<CSspBootloaderInfo>(3);
                // Each cancellation return inside the loop leaves the stored data untouched and
                // queues no event.
                while (!isCancelled && !bScanTimeElapsed)
                {
                    // A null bootloaderInfo after this call is treated as no answer from the
                    // device.
                    cSspBootloaderInfoReadingCommand.process();
                    if (cSspBootloaderInfoReadingCommand.bootloaderInfo != null)
                    {
                        // The same bootloader is already known, so the loop keeps polling without
                        // re-reading it until the scan time has elapsed.
                        if (cSspBootloaderInfoReadingCommand.bootloaderInfo.Equals(m_lastMainBootloaderInfo))
                        {
                            // With scanTimeInMs at 0 or below this stays false, so only
                            // cancellation or a new bootloader ends the loop.
                            bScanTimeElapsed = (scanTimeInMs > 0 && (DateTime.Now - scanStart).TotalMilliseconds > scanTimeInMs);
                            Thread.Sleep(100);
                            continue;
                        }
                        // The field is updated before the follow-up reads, so a cancellation
                        // return just below leaves it holding the new info although nothing has
                        // been stored.
                        m_lastMainBootloaderInfo = cSspBootloaderInfoReadingCommand.bootloaderInfo;
                        if (isCancelled)
                        {
                            return;
                        }
                        cSspEntireFirmwareDescriptionsReadingCommand.process();
                        m_lastMainBootloaderInfo.firmwareDescriptionsRepository = cSspEntireFirmwareDescriptionsReadingCommand.firmwareDescriptionsRepository;
                        if (isCancelled)
                        {
                            return;
                        }
                        cSspBootloaderVersionReadingCommand.process();
                        m_lastMainBootloaderInfo.bootloaderVersion = cSspBootloaderVersionReadingCommand.bootloaderVersion;
                        // The main bootloader is always the first entry; initialize relies on
                        // index 0.
                        bootloaderInfos.Add(m_lastMainBootloaderInfo);
                        cSspTargetIdListReadingCommand.process();
                        // If the target list read fails, only the main bootloader's info is
                        // stored.
                        if (!cSspTargetIdListReadingCommand.isFailed)
                        {
                            byte[] targetIDs = cSspTargetIdListReadingCommand.targetIDs;
                            foreach (byte targetId in targetIDs)
                            {
                                // Target 1 is skipped in the loop; the other IDs are read as
                                // sub-targets.
                                if (targetId != 1)
                                {
                                    if (isCancelled)
                                    {
                                        return;
                                    }
                                    cSspEntireFirmwareDescriptionsReadingCommand2 = new CSspEntireFirmwareDescriptionsReadingCommand(bootloaderCommandActions, targetId);
                                    cSspEntireFirmwareDescriptionsReadingCommand2.process();
                                    if (isCancelled)
                                    {
                                        return;
                                    }
                                    // The shared info command is reused, so each sub-target gets a
                                    // new info object from process().
                                    cSspBootloaderInfoReadingCommand.process();
                                    if (cSspBootloaderInfoReadingCommand.bootloaderInfo == null)
                                    {
                                        // A missing answer stops reading the remaining
                                        // sub-targets, but the ones collected so far are still
                                        // stored.
                                        break;
                                    }
                                    // Each sub-target's info gets the repository read for its own
                                    // target ID just above.
                                    cSspBootloaderInfoReadingCommand.bootloaderInfo.firmwareDescriptionsRepository = cSspEntireFirmwareDescriptionsReadingCommand2.firmwareDescriptionsRepository;
                                    if (isCancelled)
                                    {
                                        return;
                                    }
                                    cSspBootloaderVersionReadingCommand.process();
                                    cSspBootloaderInfoReadingCommand.bootloaderInfo.bootloaderVersion = cSspBootloaderVersionReadingCommand.bootloaderVersion;
                                    bootloaderInfos.Add(cSspBootloaderInfoReadingCommand.bootloaderInfo);
                                }
                            }
                            // Re-reads target 1's descriptions after the sub-targets, and the
                            // result is discarded.
                            cSspEntireFirmwareDescriptionsReadingCommand2 = new CSspEntireFirmwareDescriptionsReadingCommand(bootloaderCommandActions, 1);
                            cSspEntireFirmwareDescriptionsReadingCommand2.process();
                        }
                        // The array holds the main bootloader at index 0 and then the sub-targets
                        // in the order of targetIDs.
                        bootloaderCommandActions.initBootloaderDataStorage(new Dictionary<string, object>
                        {
                            { "SSPBootloaderInfo", bootloaderInfos.ToArray() }
                        });
                        bootloaderCommandActions.queueEvent(new CEventHandlerEvent(this, this.BootloaderConnected, "BootloaderConnected_EventHandlerEvent"));
                        // Only the first detection ends the command; later changes need a new run.
                        break;
                    }
                    // Reached when no bootloader answered: a previously known one is treated as
                    // disconnected and the stored data is cleared.
                    if (m_lastMainBootloaderInfo != null)
                    {
                        if (isCancelled)
                        {
                            break;
                        }
                        // Clearing the field means that the next answer, even from the same
                        // bootloader, counts as new and is read in full.
                        m_lastMainBootloaderInfo = null;
                        bootloaderCommandActions.resetBootloaderDataStorage();
                        bootloaderCommandActions.queueEvent(new CEventHandlerEvent(this, this.BootloaderDisconnected, "BootloaderDisconnected_EventHandlerEvent"));
                    }
                    else if (bootloaderCommandActions.isAutomaticModeEnabled && (lastRebootRequest == DateTime.MinValue || (DateTime.Now - lastRebootRequest).Seconds >= 6))
                    {
                        // The reboot is requested only in automatic mode while no bootloader is
                        // known. After the first request, the next one waits until the Seconds
                        // component of the time since the last request reaches 6. The write's
                        // result is not inspected here.
                        CReadWriteParameter cReadWriteParameter = new CReadWriteParameter
                        {
                            id = "$$BOOTLOADER_220_REBOOT_DEVICE"
                        };
                        bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>
                        {
                            cReadWriteParameter
                        });
                        // Records the request time that spaces out later reboot requests.
                        lastRebootRequest = DateTime.Now;
                    }
                    // The elapsed time is also checked after a poll with no answer.
                    bScanTimeElapsed = (scanTimeInMs > 0 && (DateTime.Now - scanStart).TotalMilliseconds > scanTimeInMs);
                    // Sets the poll rate. For example, with scanTimeInMs at 1000 the loop ends at
                    // the first check after 1000 ms have passed since execute began.
                    Thread.Sleep(100);
                }
            }
            finally
            {
                // Runs on every exit path, including the cancellation returns and the break after
                // a connection.
                CTracer.traceMethodEnd("CSspBootloaderIdentificationCommand.execute");
            }
        }

        /// <summary>
        /// Seeds the last known info from stored data so an unchanged bootloader does not trigger a
        /// second Connected event.
        /// </summary>
        protected override void initialize()
        {
            // Reset first so that no stale info from an earlier run remains when storage holds no
            // data.
            m_lastMainBootloaderInfo = null;
            if (bootloaderCommandActions.isBootloaderDataAvailable)
            {
                Dictionary<string, object> bootloaderData = bootloaderCommandActions.getBootloaderData(new string[1]
                {
                    "SSPBootloaderInfo"
                });
                if (bootloaderData.ContainsKey("SSPBootloaderInfo"))
                {
                    // The cast expects the array type that execute stores. Index 0 is the main
                    // bootloader, which is what the Equals check in execute compares against.
                    CSspBootloaderInfo[] bootloaderInfos = (CSspBootloaderInfo[])bootloaderData["SSPBootloaderInfo"];
                    m_lastMainBootloaderInfo = bootloaderInfos[0];
                }
            }
        }
    }
}
