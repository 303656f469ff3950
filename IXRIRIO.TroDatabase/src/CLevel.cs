/*
 * A level of a CLevelTable, holding its ID, a translatable user name, the range of values it is
 * visible for, three include flags and a list of extra column strings. The owning database is
 * reached three parents up from the level table. A new level registers its name with that
 * database's language table and is visible for every value from 0 up. copyFrom gives the copy its
 * own lstring, range and list while keeping its current parent.
 */
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
  public class CLevel : CTroDBObject {

    public override CTroDatabase database
    {
      get
      {
        return parent.parent.parent;
      }
    }
    public bool includeInTV { get; set; } = true;
    public bool includeInDTM { get; set; } = true;
    public bool includeInDEV { get; set; } = true;
    private List<string> m_OtherColumns = new List<string>();

    public CLevel(CLevelTable a_parent) {
      parent = a_parent;
      userName = new lstring(a_parent.parent.parent._LANGUAGE, lstring.Source.LevelName);
      visible = new CIntRange(a_parent.parent.parent, "0-");
    }
    public CLevel(CLevelTable a_parent, CLevel a_LevelToCopy) {
      parent = a_parent;
      this.copyFrom(a_LevelToCopy);
    }


    public void copyFrom(CLevel a_LevelToCopy) {
      this.levelID = a_LevelToCopy.levelID;
      this.userName = new lstring(a_LevelToCopy.userName);
      this.visible = new CIntRange(a_LevelToCopy.visible);
      this.m_OtherColumns = new List<string>(a_LevelToCopy.otherColumns);
      this.includeInTV = a_LevelToCopy.includeInTV;
      this.includeInDTM = a_LevelToCopy.includeInDTM;
      this.includeInDEV = a_LevelToCopy.includeInDEV;
    }

    public CLevelTable parent { get; set; }
    public int levelID { get; set; }
    public lstring userName { get; set; }
    public CIntRange visible { get; set; }
    public List<string> otherColumns
    {
      get
      {
        return m_OtherColumns;
      }
    }
  }
}
