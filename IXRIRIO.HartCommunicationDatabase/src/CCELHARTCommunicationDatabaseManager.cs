using System;
using System.Collections.Generic;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.HartCommunicationDatabase
{
    /// <summary>
    /// The database of a HART device. HART defines no command that reads a free list of values,
    /// so no parameter enters the CEL lookup and reads always go through the base optimizer.
    /// </summary>
    public class CCELHARTCommunicationDatabaseManager : CCELCommunicationDatabaseManager<CHartReadCommand, CHartWriteCommand>
    {
        protected override CCommunicationCommand<CHartReadCommand, CHartWriteCommand> createNewCELCommand(SortedList<int, string> a_celOptDict, IEnumerable<int> a_parametersInThisStruct)
        {
            throw new NotSupportedException("HART has no CEL read command.");
        }

        protected override void generateCELOptLookup()
        {
            m_celOptNameDict = new Dictionary<string, int>();
            m_celDataAccessTimeDict = new Dictionary<int, int>();
        }
    }
}
