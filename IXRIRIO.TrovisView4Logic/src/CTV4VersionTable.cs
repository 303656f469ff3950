/*
 * Version table that marks version conversion as a TV4 action and, after each current version
 * change, signals listeners and rebuilds the status node list.
 */
using System;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CTV4VersionTable : CBaseVersionTable
{
    public CTV4VersionTable(CBaseDatabase a_database)
        : base(a_database)
    {
        
    }

    internal event EventHandler versionChangedEvent;

    /// <summary>
    /// The push and pop bracket the base conversion, so the version change action sits on the stack
    /// only while it runs.
    /// </summary>
    public override bool convertVersion(int a_nToVersionIndex, out bool a_bVersionChanged)
    {
        ((CTV4BaseDatabase)m_database).pushTV4Action(TTV4Action.tTV4A_VersionChange);
        bool bConverted = base.convertVersion(a_nToVersionIndex, out a_bVersionChanged);
        ((CTV4BaseDatabase)m_database).popTV4Action();
        return bConverted;
    }

    /// <summary>
    /// The event fires before the rebuild, so a handler that reads getStatusTreeNodes still sees
    /// the old list.
    /// </summary>
    protected override void setCurrentVersionIndex(int a_nIndex, bool a_bLoadParameterTable)
    {
        base.setCurrentVersionIndex(a_nIndex, a_bLoadParameterTable);
        versionChangedEvent?.Invoke(this, EventArgs.Empty);
        ((CTV4TreeTable)currentTreeTable).rebuildStatusParameterList();
    }
}
}
