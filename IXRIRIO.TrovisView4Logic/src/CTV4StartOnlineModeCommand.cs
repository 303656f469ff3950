/*
 * Starts online mode. Status tree nodes, the selected nodes and, when the main table has
 * autoTreeDep, the registered auto-dependent nodes are gathered into one ordered, duplicate-free
 * list. Communication parameters built from that list are handed, grouped by communication string,
 * to the communication thread. Every distinct SIF under the tree root is then switched to
 * operating mode. Directory pre-read functions run first with the Online flag added, and the stop
 * command later runs the post-read directory functions for the status nodes the thread returns.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4StartOnlineModeCommand : CTV4BaseCommunicationCommand
    {
        /// <summary>
        /// Private copy of the caller's selection, so later changes to the caller's list do not
        /// reach the command.
        /// </summary>
        private List<IBaseTreeNode>                                 m_NodeList;

        internal CTV4StartOnlineModeCommand(asyncCommunicationDelegate a_callback, IList<IBaseTreeNode> a_NodeList,  TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep)
            : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, null)
        {
            m_NodeList = new List<IBaseTreeNode>(a_NodeList.Count);
            m_NodeList.AddRange(a_NodeList);
        }

        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            a_bVersionConverted  = false;
            a_bRequeue = false;
            communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions), new object[] { m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.preReadAction, databaseFunctions.getCommunicationTV4Action() | TTV4Action.Online });
            // strat with the STATUS nodes
            List<IBaseTreeNode> stList = databaseFunctions.getStatusTreeNodes();
            // Capacity covers status plus selected nodes; auto-dependent nodes added later grow
            // the list beyond it.
            CListDict<IBaseTreeNode> transferList = new CListDict<IBaseTreeNode>(stList.Count + m_NodeList.Count);
            addTreeNodesToList(stList, transferList);
            // Status nodes come first and each node stays at its first position: status S1,S2 and
            // selection S2,P1 give S1,S2,P1.
            addTreeNodesToList(m_NodeList, transferList); // after this the order is like the parameter selection

            if(databaseFunctions.database.currentMainTable.autoTreeDep)
            {
                // retrieve all auto dependend nodes and add them
                foreach (IBaseParameter parameter in communicationThread.communicationManager.registerAutoReadOnlineTreeParameters(m_NodeList))
                {
                    // A parameter without tree nodes yields null here, which becomes an empty
                    // array so nothing is added.
                    addTreeNodesToList(databaseFunctions.database.currentTreeTable.getParameterTreeNodes(parameter) ?? new IBaseTreeNode[0], transferList);
                }
            }
            // transfer parameters with APs and PMs
            COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> commParametersDict = CTV4DatabaseFunctions.generateCommParametersDict(transferList, CTV4DatabaseFunctions.TCommunicationType.read, false, databaseFunctions.getCommunicationDataSource(), false);
            CTV4DatabaseFunctions.addAllAPsToCommParametersDict(commParametersDict, CTV4DatabaseFunctions.TCommunicationType.read, databaseFunctions.getCommunicationDataSource());
            communicationThread.communicationManager.invokeOnlineReadParametersEvent(commParametersDict);
            COrderdDictionary<string, List<CTV4CommunicationParameter>> dictCommunicationStringsToParameter = CTV4DatabaseFunctions.generateCommStringsDict(commParametersDict.Values, false);
            
            // Each communication parameter is mapped to its PmAs found among all parameters of the
            // dictionary; the thread receives this map together with the grouped strings.
            Dictionary<CTV4CommunicationParameter, IList<CTV4CommunicationParameter>> commParameterToPmAs = new Dictionary<CTV4CommunicationParameter, IList<CTV4CommunicationParameter>>(commParametersDict.Count);
            foreach (CTV4CommunicationParameter commParameter in commParametersDict.Values)
            {
                commParameterToPmAs.Add(commParameter, CTV4DatabaseFunctions.getPmAs(commParameter, commParametersDict.Values));
            }
            if (dictCommunicationStringsToParameter.Count > 0) // if the status directory is not pressent then communication strings is empty -> causing exceptions
            {
                communicationThread.threadStartOnlineMode(dictCommunicationStringsToParameter, commParametersDict, commParameterToPmAs, databaseFunctions, m_NodeList);
            }
            ICollection<CTV4Directory> directories = CTV4DatabaseFunctions.getDirectoriesWithSubDirs(new IBaseTreeNode[] { databaseFunctions.database.currentTreeTable.rootNode }, CTV4DatabaseFunctions.TCommunicationType.dontCare);
            // Several directories can share one SIF, and the set switches each SIF only once; this
            // runs even when online mode was not started above.
            HashSet<ISIFDataCoreWrapper> processedSIFs = new HashSet<ISIFDataCoreWrapper>();
            foreach (CTV4Directory directory in directories)
            {
                if (!processedSIFs.Contains(directory.sif))
                {
                    processedSIFs.Add(directory.sif);
                    directory.sif.setOperatingMode(true);
                }
            }
            return true;
        }

        /// <summary>
        /// Appends the nodes not yet in the list, keeping their order of first appearance; the
        /// duplicate check is CListDict.Contains.
        /// </summary>
        private static void addTreeNodesToList(IEnumerable<IBaseTreeNode> a_parameterTreeNodes, CListDict<IBaseTreeNode> a_NodeList)
        {
            foreach (IBaseTreeNode node in a_parameterTreeNodes)
            {
                if (!a_NodeList.Contains(node))
                {
                    a_NodeList.Add(node);
                }
            }
        }
    }
}
