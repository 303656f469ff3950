/*
 * Leaves online mode in the reverse order of the start command. The auto-read parameters
 * registered at start are unregistered, the thread stops online mode, and every distinct SIF under
 * the tree root leaves operating mode. If the thread returns status nodes, the directory post-read
 * functions run for them with the Online flag and execute returns true; otherwise it returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4StopOnlineModeCommand : CTV4BaseCommunicationCommand
    {

        internal CTV4StopOnlineModeCommand(TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep)
            : base(null, a_command, a_commandArgs, a_bIsFinalStep, null)
        {
        }

        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            a_bVersionConverted = false;
            a_bRequeue = false;
            // first unregister any registered auto dependend parameters
            communicationThread.communicationManager.unregsiterAutoReadOnlineTreeParameters();
            // The returned status nodes may be null and are used only after every SIF has been
            // reset.
            List<IBaseTreeNode> statusNodes = communicationThread.threadStopOnlineMode();
            // even not online connected, all set back, store last actions
            ICollection<CTV4Directory> directories = CTV4DatabaseFunctions.getDirectoriesWithSubDirs(new IBaseTreeNode[] { databaseFunctions.database.currentTreeTable.rootNode }, CTV4DatabaseFunctions.TCommunicationType.dontCare);
            
            // Each SIF is reset once even when several directories share it.
            HashSet<ISIFDataCoreWrapper> processedSIFs = new HashSet<ISIFDataCoreWrapper>();
            foreach (CTV4Directory directory in directories)
            {
                if (!processedSIFs.Contains(directory.sif))
                {
                    processedSIFs.Add(directory.sif);
                    directory.sif.setOperatingMode(false);
                }
            }
            if (statusNodes != null)
            {
                communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions), new object[] { statusNodes, CTV4DatabaseFunctions.TPrePostFunction.postReadAction, TTV4Action.Online | databaseFunctions.getCommunicationTV4Action() });
                return true;
            }
            return false;
        }
    }
}
