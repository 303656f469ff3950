/*
 * Chooses which commands to send so that a set of parameters is read or written, covering each
 * parameter with one of its structs at little total duration. getReadCommands resolves IDs to
 * parameter objects and runs either a depth-first branch-and-bound search (exact) or a greedy pass
 * (fast). Both yield one struct index per parameter in request order, which expandToResultCommands
 * turns into a command list without repeats, with forced commands appended. getWriteCommands runs
 * a greedy pass over writeable structs, costing each candidate by its write duration plus a fast
 * read plan for the extra parameters it carries. It also returns those extra parameter IDs to the
 * caller.
 */
using System;
using IXRIRIO.TurboDataSet;
using System.IO;
using System.Collections.Generic;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// This enum defines the algorithm for the getReadCommands-method.
    /// TStructAnalyseQuality.fast is faster but does not garuantieed the optimal solution.
    /// TStructAnalyseQuality.exact is garuantieed the optimal solutions but slower as fast.
    /// </summary>
    public enum TStructAnalyseQuality
    {
        /// <summary>
        /// Greedy single pass: parameters with the fewest readable structs go first, each taking
        /// the struct with the best ratio of open parameters covered to read duration.
        /// </summary>
        fast,
        /// <summary>
        /// Searches every struct choice per parameter with pruning. Once a full solution exists it
        /// may stop after about one second, so large inputs can return a non-optimal result.
        /// </summary>
        exact
    }
    /// <summary>
    /// Implementation of CCommunicationDatabase with all the utilities, optimize parameter selection des select command.
    /// </summary>
    /// <typeparam name="TReadCommand">Typ of read commands e.g. TIADCCommand or TSERCOSCommand</typeparam>
    /// <typeparam name="TWriteCommand">Typ of write commands e.g. TIADCCommand</typeparam>
    public class CCommunicationDatabaseManager<TReadCommand, TWriteCommand> : CCommunicationDatabase<TReadCommand,TWriteCommand>
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {
        /// <summary>
        /// In this method you can set the parameter for the duration-calculation.
        /// </summary>
        /// <param name="m_nBytesrate">Transfer speed in bytes/second</param>
        /// <param name="a_nAddCommandBytes">Emitional (to the transferspeed) amount of bytes to add for command communication duration calculation</param>
        /// <param name="a_nAddReadWaitTime">waittime for read communication duration calculation</param>
        /// <param name="a_nAddWriteWaitTime">waittime for write communication duration calculation</param>
        public void setDurationParams(int m_nBytesrate, int a_nAddCommandBytes, int a_nAddReadWaitTime, int a_nAddWriteWaitTime)
        {
            // The optimizers only compare each struct's readDuration and writeDuration; this
            // pushes the same four timing values into every struct in structDict.
            foreach (CStruct<TReadCommand, TWriteCommand> aStruct in structDict.Values)
            {
                aStruct.setDurationParams(m_nBytesrate, a_nAddCommandBytes, a_nAddReadWaitTime, a_nAddWriteWaitTime);
            }
        }

        /// <summary>
        /// Load overrided for database-scan-optimization
        /// </summary>
        /// <param name="a_dataSet"></param>
        public override void loadXML(CTurboDataSet a_dataSet)
        {
            // The base load runs first; updateParameterStructReferences is called only afterwards.
            base.loadXML(a_dataSet);
            updateParameterStructReferences();
        }

        /// <summary>
        /// Load overrided for database-scan-optimization
        /// </summary>
        /// <param name="a_fileStream"></param>
        [System.Obsolete]
        public override void loadBinary(FileStream a_fileStream)
        {
            // Same order as loadXML: base load, then updateParameterStructReferences.
            base.loadBinary(a_fileStream);
            updateParameterStructReferences();
        }

        /// <summary>
        /// Returns true if there is at least one read command for this parameter and device state specified in commands.xml
        /// </summary>
        /// <param name="a_strParameterID">Parametername</param>
        /// <returns></returns>
        public bool isParameterReadable(string a_strParameterID)
        {
            // Unknown IDs give false; otherwise the result is true as soon as any struct holding
            // the parameter belongs to a readable command.
            if (!parameterDict.ContainsKey(a_strParameterID))
            {
                return false;
            }

            foreach (CStruct<TReadCommand, TWriteCommand> tCStruct in parameterDict[a_strParameterID].structs)
            {
                if (tCStruct.command.isReadable)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if there is at least one write command for this parameter and device state specified in commands.xml
        /// </summary>
        /// <param name="a_strParameterID">Parametername</param>
        /// <returns></returns>
        public bool isParameterWriteable(string a_strParameterID)
        {
            // Unknown IDs give false; otherwise the result is true as soon as any struct holding
            // the parameter belongs to a writeable command.
            if (!parameterDict.ContainsKey(a_strParameterID))
            {
                return false;
            }

            foreach (CStruct<TReadCommand, TWriteCommand> tCStruct in parameterDict[a_strParameterID].structs)
            {
                if (tCStruct.command.isWriteable)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns read commands which have to be sended to satisfy all requested parameters.
        /// NOTES:  Returned commands could be or not be the minimum required commands. This depends
        ///         on the optimizer quality setting a_quality. Lower quality value means faster
        ///         execution time but less probability to find the minimum commands. For maximum 
        ///         probability to find the minial commands set quality value to 1 this means 
        ///         optimizer quality propability to find minimum and quality setting of 1 for
        ///         execution time.
        ///         Returned commands could be or not be in the requested parameters order.
        /// </summary>
        /// <param name="a_strParameterIDs">List of parameter names</param>
        /// <param name="a_quality">Optimizer quality - lowest -> low, highest -> high exection time, low probability, high probability</param>
        /// <param name="a_forcedCommands">Command who must be in the result command list</param>
        /// <returns>Commands which must be sended to satisfy parameters</returns>
        public virtual IList<CCommunicationCommand<TReadCommand, TWriteCommand>> getReadCommands(IList<string> a_strParameterIDs, TStructAnalyseQuality a_quality, IList<CCommunicationCommand<TReadCommand, TWriteCommand>> a_forcedCommands)
        {
            // An empty request returns an empty array before a_forcedCommands is looked at, so
            // forced commands are not returned in that case.
            if (a_strParameterIDs.Count == 0)
                return new CCommunicationCommand<TReadCommand, TWriteCommand>[] { };

            // The selection arrays built by both optimizers are indexed in this same request
            // order.
            CParameter<TReadCommand, TWriteCommand>[] parameters = getParameterObjects(a_strParameterIDs);

            // Only exact selects the search; every other value falls through to the greedy pass.
            switch (a_quality)
            {
                case TStructAnalyseQuality.exact: return getReadCommandsExact(parameters, a_forcedCommands);
                default: return getReadCommandsFast(parameters,a_forcedCommands);
            }
        }

        /// <summary>
        /// Optimizer-algorithm to solve the SET COVER PROBLEM for "exact"-quality.
        /// Brute-Force algorithm.
        /// </summary>
        private IList<CCommunicationCommand<TReadCommand, TWriteCommand>> getReadCommandsExact(CParameter<TReadCommand, TWriteCommand>[] a_parameters, IList<CCommunicationCommand<TReadCommand, TWriteCommand>> a_forcedCommands)
        {
            // Structs of forced commands count as already paid for: picking one adds no duration.
            Dictionary<CStruct<TReadCommand, TWriteCommand>, CCommunicationCommand<TReadCommand, TWriteCommand>> forcedStructsDict = generateForcedStructsDict(a_forcedCommands);

            // bestOverallDuration is also the pruning bound: partial choices that already cost as
            // much are abandoned.
            int bestOverallDuration = int.MaxValue;
            int[] bestSelectArray = null;

            // currentSelectArray[i] is the index into a_parameters[i].structs being tried for
            // parameter i; the search advances it like an odometer.
            int[] currentSelectArray = new int[a_parameters.Length];
            for (int i = 0; i < currentSelectArray.Length; i++)
                currentSelectArray[i] = 0;

            // The struct chosen at each depth, so later parameters can recognise a reuse.
            CStruct<TReadCommand, TWriteCommand>[] selectedStructsArray = new CStruct<TReadCommand, TWriteCommand>[a_parameters.Length];

            int currentParameterIndex = 0;
            // currentOverallDuration[k] sums the read durations of distinct new structs chosen for
            // parameters 0..k-1; index 0 stays 0 and index Length holds a full solution's cost.
            int[] currentOverallDuration = new int[a_parameters.Length + 1];
            currentOverallDuration[0] = 0;

            int loopCount = 0;

            // hasDuplicate[k] is true when some struct of parameter k was already chosen at a
            // shallower depth. It is recomputed each time the search descends to k; depth 0 has
            // nothing above it.
            bool[] hasDuplicate = new bool[a_parameters.Length];
            hasDuplicate[0] = false;

            int startSysTick = System.Environment.TickCount;
            while (true)
            {
                bool structSelected = false;

                loopCount++;
                // Checked at loop counts 999, 1999 and so on. The search ends early only when a
                // full solution exists and more than 1000 ms have passed since the start. Without
                // a solution it runs until the tree is exhausted.
                if (loopCount % 1000 == 999) //every 1000 loops
                {
                    if (bestOverallDuration < int.MaxValue && bestSelectArray != null)
                    {
                        if (System.Environment.TickCount - startSysTick > 1000) //more than 1 second searching
                        {
                            break; //we quit and use the best solution found so far
                        }
                    }
                }

                // Below, structSelected = true means this choice is finished (recorded, pruned or
                // unusable) and the next alternative is tried; false means descend to the next
                // parameter.
                CStruct<TReadCommand, TWriteCommand> currentStruct = a_parameters[currentParameterIndex].structs[currentSelectArray[currentParameterIndex]];

                if (currentStruct.command.isReadable)
                {
                    bool structDoubleEntry = false;
                    // A struct is a reuse if it belongs to a forced command or was chosen for an
                    // earlier parameter; a reuse adds nothing to the sum.
                    structDoubleEntry = forcedStructsDict.ContainsKey(currentStruct);

                    for (int i = 0; i < currentParameterIndex; i++)
                    {
                        if (selectedStructsArray[i] == currentStruct)
                        {
                            structDoubleEntry = true;
                            break;
                        }
                    }

                    // When this parameter has a reusable struct, any struct that would add new
                    // duration is skipped, so only the zero-cost reuses are explored at this
                    // depth.
                    if (!structDoubleEntry && hasDuplicate[currentParameterIndex])
                    {
                        structSelected = true;
                    }
                    else if (!structDoubleEntry)
                    {
                        // A new struct adds its full readDuration.
                        currentOverallDuration[currentParameterIndex + 1] = currentOverallDuration[currentParameterIndex] + currentStruct.readDuration;
                    }
                    else
                    {
                        // A reuse keeps the running sum unchanged.
                        currentOverallDuration[currentParameterIndex + 1] = currentOverallDuration[currentParameterIndex];
                    }

                    selectedStructsArray[currentParameterIndex] = currentStruct;

                    // As long as read durations are not negative, sums never shrink along a path.
                    // A partial sum that reaches the best full cost therefore cannot lead to a
                    // strictly cheaper solution.
                    if (currentOverallDuration[currentParameterIndex + 1] >= bestOverallDuration)
                    {
                        structSelected = true;
                    }

                    // Leaf: every parameter has a struct, so the choice is recorded if cheaper and
                    // then the search backtracks. Example: A has [S1 (10), S2 (15)] and B has
                    // [S2]. A=S1, B=S2 costs 25 and is recorded. A=S2 then makes B's S2 a reuse
                    // costing 15, which replaces it, so only S2's command is returned.
                    if(currentParameterIndex == currentSelectArray.Length -1 && !structSelected)
                    {
                        if (currentOverallDuration[a_parameters.Length] < bestOverallDuration)
                        {
                            bestOverallDuration = currentOverallDuration[a_parameters.Length];
                            // Cloned because currentSelectArray keeps changing as the search
                            // continues.
                            bestSelectArray = (int[]) currentSelectArray.Clone();
                        }
                        structSelected = true;
                    }
                } 
                else //struct not readable
                {
                    // Structs of unreadable commands are never part of a read plan.
                    structSelected = true;
                }

                if (structSelected) //go up
                {
                    // Advance the current depth to its next struct and reset all deeper positions
                    // to 0. When it runs past its last struct, back up one level and advance there
                    // instead.
                    do
                    {
                        currentSelectArray[currentParameterIndex]++;

                        if (currentSelectArray[currentParameterIndex] < a_parameters[currentParameterIndex].structs.Count)  //normal up
                        {
                            for (int i = currentParameterIndex + 1; i < currentSelectArray.Length; i++)
                                currentSelectArray[i] = 0;

                            break;
                        }
                        currentParameterIndex--;
                    } while (currentParameterIndex >= 0);

                    // An index below 0 means every combination has been tried or pruned.
                    if (currentParameterIndex < 0)
                        break; //reached top - loop finish
                }
                else //go down, insert struct
                {
                    currentParameterIndex++;

                    // The reuse check for the new depth compares its structs only with shallower
                    // choices; forced structs do not set this flag.
                    hasDuplicate[currentParameterIndex] = false;
                    for (int j = 0; j < a_parameters[currentParameterIndex].structs.Count; j++)
                    {
                        CStruct<TReadCommand, TWriteCommand> tmpStruct = a_parameters[currentParameterIndex].structs[j];
                        for (int i = 0; i < currentParameterIndex; i++)
                        {
                            if (selectedStructsArray[i] == tmpStruct)
                            {
                                hasDuplicate[currentParameterIndex] = true;
                                break;
                            }
                        }
                        if (hasDuplicate[currentParameterIndex])
                        {
                            break;
                        }
                    }
                }
            }

            // Null means no combination of readable structs covering all parameters was found.
            if (bestSelectArray == null)
            {
                throw new Exception("Unable to find a valid read command for a/some parameter(s).");
            }
            return expandToResultCommands(a_parameters, bestSelectArray, a_forcedCommands);
        }

        /// <summary>
        /// Optimizer-algorithm to solve the SET COVER PROBLEM for "fast"-quality
        /// A-priori-Heuristik.
        /// </summary>
        private IList<CCommunicationCommand<TReadCommand, TWriteCommand>> getReadCommandsFast(CParameter<TReadCommand, TWriteCommand>[] a_parameters, IList<CCommunicationCommand<TReadCommand, TWriteCommand>> a_forcedCommands)
        {
            // Requested parameters not yet given a struct, used as a set (values unused) by the
            // scoring step. A parameter listed twice in the request makes Add throw
            // ArgumentException.
            Dictionary<CParameter<TReadCommand, TWriteCommand>, object> remainigStructLess = new Dictionary<CParameter<TReadCommand, TWriteCommand>, object>(a_parameters.Length);
            Dictionary<CStruct<TReadCommand, TWriteCommand>, CCommunicationCommand<TReadCommand, TWriteCommand>> forcedStructsDict = generateForcedStructsDict(a_forcedCommands);

            foreach (CParameter<TReadCommand, TWriteCommand> aParam in a_parameters)
            {
                remainigStructLess.Add(aParam, null);
            }

            // Sorting a_parameters in place while carrying originalArrayOrder along records each
            // parameter's request position for the restore at the end. The arrays callers pass are
            // fresh, so the in-place sort does not touch their data.
            int[] originalArrayOrder = new int[a_parameters.Length];
            for (int i = 0; i < originalArrayOrder.Length; i++)
            {
                originalArrayOrder[i] = i;
            }
            Array.Sort(a_parameters, originalArrayOrder, new CReadableStructsCountComparer<TReadCommand, TWriteCommand>()); //parameters with less structs first

            // -1 marks a parameter with no struct yet.
            int[] structSelectArray = new int[a_parameters.Length];
            for (int i = 0; i < structSelectArray.Length; i++)
            {
                structSelectArray[i] = -1;
            }

            // Forced pass: for each open parameter, the first of its structs that belongs to a
            // forced command is taken. It is also taken for every later open parameter it
            // contains, since that command is sent anyway.
            for (int i = 0; i < structSelectArray.Length; i++)               //get forced commands first
            {
                if (structSelectArray[i] == -1)
                {
                    CParameter<TReadCommand, TWriteCommand> currentParameter = a_parameters[i];
                    for (int j = 0; j < currentParameter.structs.Count; j++)
                    {
                        if (forcedStructsDict.ContainsKey(currentParameter.structs[j]))
                        {
                            CStruct<TReadCommand, TWriteCommand> currentStruct = currentParameter.structs[j];

                            for (int l = i; l < structSelectArray.Length; l++)
                            {
                                if (structSelectArray[l] == -1)
                                {
                                    if (currentStruct.containsParam(a_parameters[l]))
                                    {
                                        structSelectArray[l] = getIndexOfStruct(currentStruct, a_parameters[l]);
                                        remainigStructLess.Remove(a_parameters[l]);
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }

            // Greedy pass for the rest; a chosen struct also covers every later open parameter it
            // contains, and those leave the remaining set.
            for (int i = 0; i < structSelectArray.Length; i++)               //now get the other parameters
            {
                if (structSelectArray[i] == -1)
                {
                    int bestStructIndex = -1;
                    double bestStructEvalArcFromParameter = double.MinValue;
                    CParameter<TReadCommand, TWriteCommand> currentParameter = a_parameters[i];

                    for (int j = 0; j < currentParameter.structs.Count; j++)
                    {
                        if (currentParameter.structs[j].command.isReadable)
                        {
                            // Score = open requested parameters the struct contains / its
                            // readDuration. Example: 3 open at duration 30 scores 0.1 and loses to
                            // 1 open at duration 5, which scores 0.2. Because of the strict >,
                            // ties keep the earlier struct.
                            double structEvalForCParameter = (double)getStructUsageCount(currentParameter.structs[j], remainigStructLess) / (double)currentParameter.structs[j].readDuration;

                            if (structEvalForCParameter > bestStructEvalArcFromParameter)
                            {
                                bestStructIndex = j;
                                bestStructEvalArcFromParameter = structEvalForCParameter;
                            }
                        }
                    }

                    // Every struct of this parameter belongs to an unreadable command.
                    if (bestStructIndex == -1)
                        throw new Exception("Unable to find a valid read command for Parameter:" + currentParameter.id);

                    CStruct<TReadCommand, TWriteCommand> currentStruct = currentParameter.structs[bestStructIndex];

                    for (int j = i; j < structSelectArray.Length; j++)
                    {
                        if (structSelectArray[j] == -1)
                        {
                            if (currentStruct.containsParam(a_parameters[j]))
                            {
                                structSelectArray[j] = getIndexOfStruct(currentStruct, a_parameters[j]);
                                remainigStructLess.Remove(a_parameters[j]);
                            }
                        }
                    }
                }
            }


            // Sorting a copy of the original indices with a_parameters as items puts the
            // parameters back in request order. Sorting the indices themselves moves each
            // selection along with its parameter. The keys are distinct, so the order is exact.
            Array.Sort((int[])originalArrayOrder.Clone(), (Array)a_parameters); //restore order
            Array.Sort(originalArrayOrder, structSelectArray);

            return expandToResultCommands(a_parameters, structSelectArray, a_forcedCommands);
        }

        /// <summary>
        /// Position of a_struct in the parameter's struct list, compared with ==, or -1. Callers
        /// use it only after containsParam returned true.
        /// </summary>
        private int getIndexOfStruct(CStruct<TReadCommand, TWriteCommand> a_struct, CParameter<TReadCommand, TWriteCommand> a_Parameter)
        {
            for (int i = 0; i < a_Parameter.structs.Count; i++)
            {
                if (a_Parameter.structs[i] == a_struct)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Counts the struct's parameters that are still in the remaining set, i.e. how many open
        /// requests it would satisfy at once.
        /// </summary>
        private int getStructUsageCount(CStruct<TReadCommand, TWriteCommand> a_struct, Dictionary<CParameter<TReadCommand, TWriteCommand>, object> remainingParametersDict)
        {
            IList<CParameter<TReadCommand, TWriteCommand>> paramList = a_struct.parameters;
            int count = 0;
            foreach (CParameter<TReadCommand, TWriteCommand> aParam in paramList)
            {
                if (remainingParametersDict.ContainsKey(aParam))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Maps each forced command's Struct to the command; null gives an empty map. Two forced
        /// commands with the same Struct make Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<CStruct<TReadCommand, TWriteCommand>, CCommunicationCommand<TReadCommand, TWriteCommand>> generateForcedStructsDict (IList<CCommunicationCommand<TReadCommand, TWriteCommand>> a_forcedCommands)
        {
            Dictionary<CStruct<TReadCommand, TWriteCommand>, CCommunicationCommand<TReadCommand, TWriteCommand>> forcedStructsDict = new Dictionary<CStruct<TReadCommand, TWriteCommand>, CCommunicationCommand<TReadCommand, TWriteCommand>>();
            if (a_forcedCommands != null)
            {
                foreach (CCommunicationCommand<TReadCommand, TWriteCommand> cCommunicationCommand in a_forcedCommands)
                {
                    forcedStructsDict.Add(cCommunicationCommand.Struct, cCommunicationCommand);
                }
            }
            return forcedStructsDict;
        }

        private IList<CCommunicationCommand<TReadCommand, TWriteCommand>> expandToResultCommands(
            CParameter<TReadCommand, TWriteCommand>[] a_parameters,
            int[] a_nBestSelectArray,
            IList<CCommunicationCommand<TReadCommand, TWriteCommand>> a_forcedCommands)
        {
            // The dictionary acts as a set to drop repeats, while the list keeps first-seen order.
            // Example: selections giving commands C1, C1, C2 with forced [C2, C3] yield [C1, C2,
            // C3].
            Dictionary<CCommunicationCommand<TReadCommand,TWriteCommand>, CCommunicationCommand<TReadCommand,TWriteCommand>> aDictResult = new Dictionary<CCommunicationCommand<TReadCommand, TWriteCommand>, CCommunicationCommand<TReadCommand, TWriteCommand>>(a_parameters.Length);
            List<CCommunicationCommand<TReadCommand, TWriteCommand>> aListResult = new List<CCommunicationCommand<TReadCommand, TWriteCommand>>(a_parameters.Length);

            for (int i = 0; i < a_parameters.Length; i++)
            {
                CCommunicationCommand<TReadCommand, TWriteCommand> aStruct = a_parameters[i].structs[a_nBestSelectArray[i]].command;
                if (!aDictResult.ContainsKey(aStruct))
                {
                    aDictResult.Add(aStruct, aStruct);
                    aListResult.Add(aStruct);
                }
            }

            // Forced commands are appended even when they cover no requested parameter.
            if (a_forcedCommands != null)
            {
                foreach (CCommunicationCommand<TReadCommand, TWriteCommand> command in a_forcedCommands)
                {
                    if (!aDictResult.ContainsKey(command))
                    {
                        aDictResult.Add(command, command);
                        aListResult.Add(command);
                    }
                }
            }

            return aListResult;
        }

        /// <summary>
        /// IDs are looked up without a presence check, keeping request order and any repeats.
        /// </summary>
        private CParameter<TReadCommand, TWriteCommand>[] getParameterObjects(IList<string> a_strParameterIDs)
        {
            CParameter<TReadCommand, TWriteCommand>[] a_parameters = new CParameter<TReadCommand, TWriteCommand>[a_strParameterIDs.Count];
            int i = 0;
            foreach (string id in a_strParameterIDs)
            {
                a_parameters[i] = parameterDict[id];
                i++;
            }
            return a_parameters;
        }



        /// <summary>
        /// Returns write commands which have to be sended to satisfy all requested parameters.
        /// NOTES: Returms read commands because the write command can depend on other parameters (headerParam, secondary operation mode ...)
        ///         the method tries also to optimize these read commands.
        ///         Should be recalled if some headerstuff has changed.
        /// </summary>
        /// <param name="a_strParameterIDs">List of parameter names</param>
        /// <param name="a_strReadParameterIDs">Out List of parameter names which are required to read because of header/secondary op dependencies</param>
        /// <param name="a_forcedCommands">Command who must be in the result command list</param>
        /// <returns>Commands which must be sended to satisfy parameters - couldbe more as expected</returns>
        public IList<CCommunicationCommand<TReadCommand, TWriteCommand>> getWriteCommands(IList<string> a_strParameterIDs, out IList<string> a_strReadParameterIDs, IList<CCommunicationCommand<TReadCommand, TWriteCommand>> a_forcedCommands)
        {
            // Assigned first so the out value is an empty list, not null, on every return that
            // does not replace it.
            a_strReadParameterIDs = new List<string>();

            // An empty request returns no commands, and forced commands are ignored.
            if (a_strParameterIDs.Count == 0)
                return new CCommunicationCommand<TReadCommand, TWriteCommand>[] { };

            // This forced map is consumed: an entry is removed when a parameter takes that struct.
            // Entries left afterwards mark forced commands whose extra parameters still need
            // reading.
            Dictionary<CStruct<TReadCommand, TWriteCommand>, CCommunicationCommand<TReadCommand, TWriteCommand>> forcedStructsDict = generateForcedStructsDict(a_forcedCommands);

            // Parameters outside the request that the chosen structs carry; the list keeps order
            // for the out result, the dictionary gives fast membership.
            List<CParameter<TReadCommand, TWriteCommand>> addtionalReadParameters = new List<CParameter<TReadCommand, TWriteCommand>>();
            Dictionary<CParameter<TReadCommand, TWriteCommand>, object> addtionalReadParametersDict = new Dictionary<CParameter<TReadCommand, TWriteCommand>, object>();

            CParameter<TReadCommand, TWriteCommand>[] parameters = getParameterObjects(a_strParameterIDs);
            int[] arrayOrder = new int[parameters.Length];

            for (int i = 0; i < arrayOrder.Length; i++)
            {
                arrayOrder[i] = i;
            }

            // Fewest writeable structs first, with the same index-carrying scheme as the fast read
            // pass so order can be restored.
            Array.Sort(parameters, arrayOrder, new CWriteabeStructsCountComparer<TReadCommand, TWriteCommand>());

            // Requested parameter to sorted position, used to tell requested from extra struct
            // members and to look up assignment state. A duplicate requested ID makes Add throw.
            Dictionary<CParameter<TReadCommand, TWriteCommand>, int> parameterIndexDict = new Dictionary<CParameter<TReadCommand, TWriteCommand>, int>(parameters.Length);
            for (int i = 0; i < parameters.Length; i++)
            {
                parameterIndexDict.Add(parameters[i], i);
            }

            int[] structSelectArray = new int[parameters.Length];

            for (int i = 0; i < structSelectArray.Length; i++)
            {
                structSelectArray[i] = -1;
            }

            for (int i = 0; i < structSelectArray.Length; i++)
            {
                if (structSelectArray[i] == -1)
                {
                    int bestStructIndex = -1;
                    double bestStructEvalArcFromParameter = double.MinValue;

                    CParameter<TReadCommand, TWriteCommand> currentParameter = parameters[i];

                    for (int j = 0; j < currentParameter.structs.Count; j++)
                    {
                        if (currentParameter.structs[j].command.isWriteable)
                        {
                            // A forced writeable struct is taken at once and removed from the map,
                            // so the loop after this one does not add its read parameters a second
                            // time.
                            if (forcedStructsDict.ContainsKey(currentParameter.structs[j]))
                            {
                                forcedStructsDict.Remove(currentParameter.structs[j]);
                                bestStructIndex = j;
                                break;
                            }

                            List<CParameter<TReadCommand, TWriteCommand>> aReadList = new List<CParameter<TReadCommand, TWriteCommand>>();

                            // newCommonCount counts requested parameters in this struct that are
                            // still open. aReadList gathers its other parameters that are neither
                            // constant nor already scheduled for reading.
                            int newCommonCount = 0;
                            foreach (CParameter<TReadCommand, TWriteCommand> param in currentParameter.structs[j].parameters)
                            {
                                if (parameterIndexDict.ContainsKey(param))
                                {
                                    if (structSelectArray[parameterIndexDict[param]] == -1)
                                    {
                                        newCommonCount++;
                                    }
                                }
                                else
                                {
                                    if (!param.isConstParameter && !addtionalReadParametersDict.ContainsKey(param))
                                    {
                                        aReadList.Add(param);
                                    }
                                }
                            }
                            int readDuration = 0;
                            if (aReadList.Count > 0)
                            {
                                // Their read cost is estimated by a separate fast read plan, which
                                // throws if one of them has no readable struct.
                                IList<CCommunicationCommand<TReadCommand, TWriteCommand>> aReadCommands = getReadCommandsFast(aReadList.ToArray(), null);
                                foreach (CCommunicationCommand<TReadCommand, TWriteCommand> aComm in aReadCommands)
                                {
                                    readDuration += aComm.Struct.readDuration;
                                }
                            }
                            int wholeDuration = readDuration + currentParameter.structs[j].writeDuration;
                            // Example: covering 2 open parameters with writeDuration 10 and extra
                            // reads of 30 scores 2/40 = 0.05. Covering 1 with writeDuration 10 and
                            // nothing to read scores 0.1 and wins.
                            double structEvalForCParameter = (double)newCommonCount / (double)wholeDuration;

                            if (structEvalForCParameter > bestStructEvalArcFromParameter)
                            {
                                bestStructIndex = j;
                                bestStructEvalArcFromParameter = structEvalForCParameter;
                                // When every member of the struct is an open requested parameter,
                                // nothing extra must be read and the search stops. While forced
                                // structs remain it keeps scanning, since a later struct may be
                                // forced.
                                if (forcedStructsDict.Count == 0 && newCommonCount == currentParameter.structs[j].parameters.Count)
                                {
                                    break; //Best election best election
                                }
                            }
                        }
                    }

                    if (bestStructIndex == -1)
                        throw new Exception("Unable to find a valid write command for Parameter:" + currentParameter.id);

                    CStruct<TReadCommand, TWriteCommand> structToUse = currentParameter.structs[bestStructIndex];

                    // Records the chosen struct's non-requested members as parameters the caller
                    // has to read.
                    addReadParametersForStruct(addtionalReadParameters, addtionalReadParametersDict, parameterIndexDict, structToUse);

                    // Like the read pass, the chosen struct also covers every later open parameter
                    // it contains.
                    for (int j = i; j < structSelectArray.Length; j++)
                    {
                        if (structSelectArray[j] == -1)
                        {
                            if (structToUse.containsParam(parameters[j]))
                            {
                                structSelectArray[j] = getIndexOfStruct(structToUse, parameters[j]);
                            }
                        }
                    }
                }
            }

            // Forced commands not taken above still add their extra parameters to the read list.
            if (a_forcedCommands != null)
            {
                foreach (CCommunicationCommand<TReadCommand, TWriteCommand> forcedCommand in a_forcedCommands)
                {
                    if (forcedStructsDict.ContainsKey(forcedCommand.Struct))
                    {
                        addReadParametersForStruct(addtionalReadParameters, addtionalReadParametersDict, parameterIndexDict, forcedCommand.Struct);
                    }
                }
            }

            if (addtionalReadParameters.Count > 0)
            {
                // The list is replaced only when there is something to read; IDs keep first-found
                // order.
                a_strReadParameterIDs = new List<string>(addtionalReadParameters.Count);
                foreach (CParameter<TReadCommand, TWriteCommand> param in addtionalReadParameters)
                {
                    a_strReadParameterIDs.Add(param.id);
                }
            }

            // Puts parameters and selections back in request order before expanding them to
            // commands.
            Array.Sort((int[])arrayOrder.Clone(), (Array)parameters); //restore order
            Array.Sort(arrayOrder, (Array)structSelectArray);

            return expandToResultCommands(parameters, structSelectArray, a_forcedCommands);
        }

        /// <summary>
        /// Adds each parameter of a_struct that is not in the write request and not yet listed.
        /// Only parameters that are both dummy values and constant are left out.
        /// </summary>
        private static void addReadParametersForStruct(List<CParameter<TReadCommand, TWriteCommand>> a_readParameters, Dictionary<CParameter<TReadCommand, TWriteCommand>, object> a_readParametersDict, Dictionary<CParameter<TReadCommand, TWriteCommand>, int> a_writeParametersDict, CStruct<TReadCommand, TWriteCommand> a_struct)
        {
            foreach (CParameter<TReadCommand, TWriteCommand> param in a_struct.parameters)
            {
                if (!a_writeParametersDict.ContainsKey(param))
                {
                    if (!param.isDummyValue || !param.isConstParameter)
                    {
                        if (!a_readParametersDict.ContainsKey(param))
                        {
                            a_readParametersDict.Add(param, param);
                            a_readParameters.Add(param);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Orders parameters by how many of their structs belong to readable commands, fewest first.
    /// The counts are recomputed on every comparison.
    /// </summary>
    internal class CReadableStructsCountComparer<TReadCommand, TWriteCommand> : IComparer<CParameter<TReadCommand, TWriteCommand>>
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {
        public int Compare(CParameter<TReadCommand, TWriteCommand> a_firstParameter, CParameter<TReadCommand, TWriteCommand> a_secondParameter)
        {
            int firstParamReadableCount = 0;
            foreach (CStruct<TReadCommand, TWriteCommand> readableStruct in a_firstParameter.structs)
            {
                if (readableStruct.command.isReadable)
                    firstParamReadableCount++;
            }
            int secondParamReadableCount = 0;
            foreach (CStruct<TReadCommand, TWriteCommand> readableStruct in a_secondParameter.structs)
            {
                if (readableStruct.command.isReadable)
                    secondParamReadableCount++;
            }

            return firstParamReadableCount.CompareTo(secondParamReadableCount);
        }
    }

    /// <summary>
    /// Orders parameters by how many of their structs belong to writeable commands, fewest first.
    /// The counts are recomputed on every comparison.
    /// </summary>
    internal class CWriteabeStructsCountComparer<TReadCommand, TWriteCommand> : IComparer<CParameter<TReadCommand, TWriteCommand>>
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {
        public int Compare(CParameter<TReadCommand, TWriteCommand> a_firstParameter, CParameter<TReadCommand, TWriteCommand> a_secondParameter)
        {
            int firstParamWriteableCount = 0;
            foreach (CStruct<TReadCommand, TWriteCommand> writeableStruct in a_firstParameter.structs)
            {
                if (writeableStruct.command.isWriteable)
                    firstParamWriteableCount++;
            }
            int secondParamWriteableCount = 0;
            foreach (CStruct<TReadCommand, TWriteCommand> writeableStruct in a_secondParameter.structs)
            {
                if (writeableStruct.command.isWriteable)
                    secondParamWriteableCount++;
            }

            return firstParamWriteableCount.CompareTo(secondParamWriteableCount);
        }
    }
}
