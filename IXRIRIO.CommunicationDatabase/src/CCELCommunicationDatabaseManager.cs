/*
 * Adds an optional read path for CEL-addressed parameters on top of the generic command optimizer.
 * When enableCELOptimization is on and no forced commands are given, getReadCommands splits the
 * requested IDs. IDs found in the name lookup are sorted by CEL key, packed into groups under
 * three size and time limits, and each group becomes one command from createNewCELCommand. All
 * other IDs go through the base exact optimizer. Loading new data nulls the name lookup, so the
 * next access calls the subclass's generateCELOptLookup again, which has to set both
 * m_celOptNameDict and m_celDataAccessTimeDict because both are read right after it returns.
 */
using System;
using IXRIRIO.TurboDataSet;
using System.IO;
using System.Collections.Generic;

namespace IXRIRIO.CommunicationDatabase
{
    public abstract class CCELCommunicationDatabaseManager<TReadCommand,TWriteCommand> : CCommunicationDatabaseManager<TReadCommand,TWriteCommand>
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {
        public CCELCommunicationDatabaseManager()
        {
            enableCELOptimization = false;
        }

        /// <summary>
        /// When false, getReadCommands always defers to the base optimizer.
        /// </summary>
        public bool enableCELOptimization { get; set; }

        public override void loadXML(CTurboDataSet a_dataSet)
        {
            base.loadXML(a_dataSet);
            // Dropping the lookup after a load keeps CEL keys of the old data from being used; the
            // next CEL access rebuilds it.
            clearCELOptLookup();
        }

        [Obsolete]
        public override void loadBinary(FileStream a_fileStream)
        {
            base.loadBinary(a_fileStream);
            clearCELOptLookup();
        }

        private void clearCELOptLookup()
        {
            // Null is the "not built" marker that every accessor below tests before use.
            m_celOptNameDict = null;
        }

        public override IList<CCommunicationCommand<TReadCommand, TWriteCommand>> getReadCommands(IList<string> a_strParameterIDs, TStructAnalyseQuality a_quality, IList<CCommunicationCommand<TReadCommand, TWriteCommand>> a_forcedCommands)
        {
            // The CEL path applies only without forced commands, so forced commands always go
            // through the base optimizer; a_quality is ignored on the CEL path.
            if (enableCELOptimization)
            {
                if (a_forcedCommands == null || a_forcedCommands.Count == 0)
                {
                    return getCELOptimizedReadCommands(a_strParameterIDs);
                }
            }
            return base.getReadCommands(a_strParameterIDs, a_quality, a_forcedCommands);
        }
        /// <summary>
        /// Parameter ID to CEL key; the key's upper 16 bits give the sub-device used when packing.
        /// </summary>
        protected Dictionary<string, int> m_celOptNameDict;

        public IEnumerable<int> celObjectParameterIndexes
        {
            get
            {
                // The test is on the name lookup, but the keys returned come from
                // m_celDataAccessTimeDict, which generateCELOptLookup fills in the same call.
                if(m_celOptNameDict == null)
                {
                    generateCELOptLookup();
                }
                return m_celDataAccessTimeDict.Keys;
            }
        }

        public IDictionary<string, int> celNameDict
        {
            get
            {
                if (m_celOptNameDict == null)
                {
                    generateCELOptLookup();
                }
                return m_celOptNameDict;
            }
        }

        private IList<CCommunicationCommand<TReadCommand, TWriteCommand>> getCELOptimizedReadCommands(IList<string> a_strParameterIDs)
        {
            if(m_celOptNameDict == null)
            {
                generateCELOptLookup();
            }

            // Sorted by CEL key, so parameters of the same sub-device lie next to each other when
            // packing. A parameter requested twice is kept only once.
            SortedList<int, string> celOptDict = new SortedList<int, string>();
            List<string> remaindNames = new List<string>();

            foreach (string paramName in a_strParameterIDs)
            {
                if (m_celOptNameDict.ContainsKey(paramName))
                {
                    // If two requested names map to the same CEL key, the later name overwrites
                    // the earlier one.
                    celOptDict[m_celOptNameDict[paramName]] = paramName;
                }
                else
                {
                    // Names unknown to the CEL lookup are left for the generic optimizer.
                    remaindNames.Add(paramName);
                }
            }

            List<CCommunicationCommand<TReadCommand, TWriteCommand>> commands = new List<CCommunicationCommand<TReadCommand, TWriteCommand>>();

            if(celOptDict.Count > 0)
            {
                foreach (IEnumerable<int> parametersInThisStruct in getStructsFromParameters(celOptDict))
                {
                    CCommunicationCommand<TReadCommand, TWriteCommand> command = createNewCELCommand(celOptDict, parametersInThisStruct);
                    commands.Add(command);
                }
            }

            if(remaindNames.Count > 0)
            {
                // The rest always use the exact search with no forced commands.
                commands.AddRange(base.getReadCommands(remaindNames, TStructAnalyseQuality.exact, null));
            }

            return commands;
        }

        /// <summary>
        /// With these left at their default 0, every parameter after the first in a group starts a
        /// new group.
        /// </summary>
        public int maxDataAccessTime { get; set; }

        public int maxCELCommandSize { get; set; }

        public int maxCELStructSize { get; set; }

        /// <summary>
        /// Packs sorted CEL keys into groups. Each parameter costs 2 command bytes, plus 3 when its
        /// sub-device differs from the previous one. Example: keys of sub-devices 1, 1, 2, each 4
        /// bytes and time 1, with struct limit 10 and other limits 100. Key one gives cmd 5 and
        /// struct 4. Key two gives cmd 7 and struct 8. Key three gives cmd 12, and 8+4 ≥ 10 opens a
        /// second group that starts at cmd 5.
        /// </summary>
        private IEnumerable<IEnumerable<int>> getStructsFromParameters(SortedList<int,string> a_celOptDict)
        {
            List<int> currentParamList = new List<int>();
            // The first group is created up front; a parameter that alone exceeds a limit still
            // goes into the current group when that group is empty.
            List<IEnumerable<int>> paramLists = new List<IEnumerable<int>>() { currentParamList };
            int currentStructSize = 0;
            int currentCommandSize = 0;
            int currentSubDevice = -1;
            int currentDataAccessTime = 0;

            foreach (int celParamKey in a_celOptDict.Keys)
            {
                int subDev = celParamKey >> 16;
                if (subDev != currentSubDevice)
                {
                    currentCommandSize += 3;
                    currentSubDevice = subDev;
                }
                currentCommandSize += 2;

                int pSize = parameterDict[a_celOptDict[celParamKey]].size.totalBytes;
                int pAccesTime = m_celDataAccessTimeDict[celParamKey];
                // The struct and command limits break on reaching the limit, the time limit only
                // on exceeding it. A non-empty group is required, so one oversized parameter still
                // forms its own group.
                if (currentParamList.Count > 0 && (currentStructSize + pSize >= maxCELStructSize || currentCommandSize >= maxCELCommandSize || currentDataAccessTime + pAccesTime > maxDataAccessTime))
                {
                    currentParamList = new List<int>();
                    paramLists.Add(currentParamList);
                    currentStructSize = 0;
                    currentDataAccessTime = 0;
                    // A new group starts with 5 command bytes.
                    currentCommandSize = 5;
                }

                currentStructSize += pSize;
                currentDataAccessTime += pAccesTime;
                currentParamList.Add(celParamKey);
            }
            return paramLists;
        }

        /// <summary>
        /// Builds one read command for a group; a_celOptDict maps each key in the group back to its
        /// parameter name.
        /// </summary>
        protected abstract CCommunicationCommand<TReadCommand, TWriteCommand> createNewCELCommand(SortedList<int,string> a_celOptDict, IEnumerable<int> a_parametersInThisStruct);

        protected abstract void generateCELOptLookup();

        /// <summary>
        /// CEL key to data access time, summed per group against maxDataAccessTime.
        /// </summary>
        protected Dictionary<int, int> m_celDataAccessTimeDict;
    }
}
