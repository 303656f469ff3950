/*
 * Decides whether a level is visible for the database's current user level. The user's own level
 * is always visible. Other levels are looked up in ids, and the visibility matrix row for that
 * position is then indexed by the user level value itself.
 */
using System;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic {
  public abstract class CBaseLevelTable : IBaseLevelTable {

    #region Data
    protected CBaseDatabase m_database;
    protected bool[][] m_bVisible;
    #endregion

    #region Methods
    #region Construction

    [EditorBrowsable(EditorBrowsableState.Never)]
    public CBaseLevelTable(CBaseDatabase a_database) {
      this.m_database = a_database;
    }

    #endregion

    public virtual bool isVisible(Int32 a_nLevel) {
      if (a_nLevel == this.m_database.userLevel) {
        return true;
      }
      Int32 pos = -1;
      Int32[] ids = this.ids;
      for (Int32 i = 0; i < ids.Length; i++) {
        if (ids[i] == a_nLevel) {
          pos = i;
          break;
        }
      }
      if (pos < 0) {
        return false;
      }
      // Second index is the user level, not its position: with ids {0,5,9}, user level 2 and a
      // query for 9, this reads m_bVisible[2][2].
      return this.m_bVisible[pos][this.m_database.userLevel];
    }
    #endregion

    #region IBaseLevelTable Members

    public abstract string[] names {
      get;
    }

    public abstract Int32[] ids {
      get;
    }

    #endregion
  }
}
