/*
 * Holds one on/off switch per feature and moves the switches to and from a two-column ID/Value
 * table. The features are SIFs, directory views, cyclic actions, the directory and parameter
 * pre/post read, edit and write steps, and tree dependencies. Every switch starts as true.
 * loadFrom reads the named table out of a data set, applies each row it recognises and then
 * removes that table. saveTo writes one row per switch into a new table under the name kept from
 * loadFrom, so loading the saved table restores the same switches.
 */
using System;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
  public class CIncludeInConfigTable : CTroDBObject, ITroTable {

    private CTroDatabase m_troDatabase;

    public bool supportsSIFs { get; set; } = true;
    public bool supportsDirectoryView { get; set; } = true;
    public bool supportsDirectoryCyclicAction { get; set; } = true;

    public bool supportsDirectoryPreRead { get; set; } = true;
    public bool supportsDirectoryPreEdit { get; set; } = true;
    public bool supportsDirectoryPreWrite { get; set; } = true;
    public bool supportsDirectoryPostRead { get; set; } = true;
    public bool supportsDirectoryPostEdit { get; set; } = true;
    public bool supportsDirectoryPostWrite { get; set; } = true;
    public bool supportsParameterPreRead { get; set; } = true;
    public bool supportsParameterPreEdit { get; set; } = true;
    public bool supportsParameterPreWrite { get; set; } = true;
    public bool supportsParameterPostRead { get; set; } = true;
    public bool supportsParameterPostEdit { get; set; } = true;
    public bool supportsParameterPostWrite { get; set; } = true;

    public bool supportsTreeDependencies { get; set; } = true;

    public CIncludeInConfigTable(CTroDatabase a_troDatabase) {
      m_troDatabase = a_troDatabase;
    }

    public override CTroDatabase database
    {
      get
      {
        return m_troDatabase;
      }
    }

    /// <summary>
    /// Throws if the table lacks an ID or a Value column. Rows are applied in order, so when an ID
    /// appears twice the last row wins.
    /// </summary>
    public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName) {
      name = a_strTableName;
      CTurboDataTable dataTable = a_DataSet.getTable(a_strTableName);

      if (!dataTable.containsColumn("ID")) { throw new Exception(a_strTableName + " Tabelle muss eine Spalte ID haben."); }
      if (!dataTable.containsColumn("Value")) { throw new Exception(a_strTableName + " Tabelle muss eine Spalte Value haben."); }

      // The directory, parameter and SIF switches are set back to true first, so any of them
      // without a row in the table ends up enabled whatever an earlier load set.
      supportsDirectoryView = true;
      supportsSIFs = true;
      supportsDirectoryCyclicAction = true;
      supportsDirectoryPreRead = true;
      supportsDirectoryPreEdit = true;
      supportsDirectoryPreWrite = true;
      supportsDirectoryPostRead = true;
      supportsDirectoryPostEdit = true;
      supportsDirectoryPostWrite = true;
      supportsParameterPreRead = true;
      supportsParameterPreEdit = true;
      supportsParameterPreWrite = true;
      supportsParameterPostRead = true;
      supportsParameterPostEdit = true;
      supportsParameterPostWrite = true;

      for (int i = 0; i < dataTable.rowCount; i++) {

        string strID = dataTable.getItem("ID", i);
        // Only the text "true", in any letter case, gives true; "1", "yes", an empty cell or
        // anything else gives false. The "True" and "False" written by saveTo are therefore read
        // back correctly.
        bool bValue = (dataTable.getItem("Value", i).ToLowerInvariant() == "true");

        // IDs are matched ignoring case, so "Directory-View" as written by saveTo and
        // "directory-view" select the same switch; unknown IDs are skipped without error.
        switch (strID.ToLowerInvariant()) {
          case "sifs": supportsSIFs = bValue; break;
          case "directory-view": supportsDirectoryView = bValue; break;
          case "directory-cyclicaction": supportsDirectoryCyclicAction = bValue; break;
          case "directory-preread": supportsDirectoryPreRead = bValue; break;
          case "directory-prewrite": supportsDirectoryPreWrite = bValue; break;
          case "directory-preedit": supportsDirectoryPreEdit = bValue; break;
          case "directory-postread": supportsDirectoryPostRead = bValue; break;
          case "directory-postwrite": supportsDirectoryPostWrite = bValue; break;
          case "directory-postedit": supportsDirectoryPostEdit = bValue; break;
          case "parameter-preread": supportsParameterPreRead = bValue; break;
          case "parameter-prewrite": supportsParameterPreWrite = bValue; break;
          case "parameter-preedit": supportsParameterPreEdit = bValue; break;
          case "parameter-postread": supportsParameterPostRead = bValue; break;
          case "parameter-postwrite": supportsParameterPostWrite = bValue; break;
          case "parameter-postedit": supportsParameterPostEdit = bValue; break;
          case "tree-dependencies": supportsTreeDependencies = bValue; break;
          default: break;
        }
      }
      // The table is taken out of the data set once it has been read.
      a_DataSet.removeTable(a_strTableName);
    }

    /// <summary>
    /// Builds a fresh table named after name and writes each switch with bool.ToString(), which
    /// gives "True" or "False". The finished table is added to a_DataSet.
    /// </summary>
    public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain) {
      CTurboDataTable dataTable = new CTurboDataTable(name);

      dataTable.addColumn("ID");
      dataTable.addColumn("Value");

      dataTable.addRow("Directory-View", supportsDirectoryView.ToString());
      dataTable.addRow("SIFs", supportsSIFs.ToString());
      dataTable.addRow("Directory-CyclicAction", supportsDirectoryCyclicAction.ToString());
      dataTable.addRow("Directory-PreRead", supportsDirectoryPreRead.ToString());
      dataTable.addRow("Directory-PreWrite", supportsDirectoryPreWrite.ToString());
      dataTable.addRow("Directory-PreEdit", supportsDirectoryPreEdit.ToString());
      dataTable.addRow("Directory-PostRead", supportsDirectoryPostRead.ToString());
      dataTable.addRow("Directory-PostWrite", supportsDirectoryPostWrite.ToString());
      dataTable.addRow("Directory-PostEdit", supportsDirectoryPostEdit.ToString());
      dataTable.addRow("Parameter-PreRead", supportsParameterPreRead.ToString());
      dataTable.addRow("Parameter-PreWrite", supportsParameterPreWrite.ToString());
      dataTable.addRow("Parameter-PreEdit", supportsParameterPreEdit.ToString());
      dataTable.addRow("Parameter-PostRead", supportsParameterPostRead.ToString());
      dataTable.addRow("Parameter-PostWrite", supportsParameterPostWrite.ToString());
      dataTable.addRow("Parameter-PostEdit", supportsParameterPostEdit.ToString());
      dataTable.addRow("Tree-Dependencies", supportsTreeDependencies.ToString());

      a_DataSet.addTable(dataTable);
    }

    /// <summary>
    /// Set only by loadFrom, to the table name it was given; saveTo reuses it as the name of the
    /// table it writes.
    /// </summary>
    public string name { get; private set; }
  }
}
