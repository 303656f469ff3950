/*
 * Base for tables that map integer IDs to directories; subclasses fill m_rows, and directories
 * returns that same dictionary, not a copy.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic {
  public abstract class CBaseDirectoryTable : IBaseDirectoryTable {
    protected CBaseDatabase m_database;
    protected Dictionary<int, IBaseDirectory> m_rows;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public CBaseDirectoryTable(CBaseDatabase a_database) {
      this.m_database = a_database;
    }

    public Dictionary<int, IBaseDirectory> directories {
      get {
        return this.m_rows;
      }
    }
  }
}
