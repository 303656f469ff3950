/*
 * Stores translatable strings (lstring) under numeric IDs. Each ID maps to the list of lstring
 * objects that share it, and the first of the list stands for all of them when texts are read or
 * written. languages gives the text columns: language i is column i+1 of each lstring, and column
 * 0 receives new texts from getLString. The table is loaded from a "_LANGUAGE" table inside a data
 * set or, when that table is absent, from one XML file per language beside the external file name;
 * saveTo writes the same two forms. Before saving, newSave regroups references so that equal
 * strings share one ID and unequal ones do not, and it resets m_savedStrings. saveTolken then
 * marks each ID it writes, and removeNotReferencedStrings uses those marks to drop IDs that
 * nothing wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using IXRIRIO.TurboDataSet;
using System.Diagnostics.CodeAnalysis;
using System.Linq;


namespace IXRIRIO.TroDatabase
{

  public class CLanguageTable : CTroDBObject, ITroTable {

    /// <summary>
    /// Returns the ID for a new string, or -1 to let the table use its own counter.
    /// </summary>
    public delegate int getNextIDDelegate(CLanguageTable a_languageTable);
    private getNextIDDelegate m_getNextIDDelegate = null;
    public override CTroDatabase database
    {
      get
      {
        return parent;
      }
    }
    /// <summary>
    /// Raised past each ID read by the load methods or returned by the delegate, so IDs taken from
    /// the counter do not repeat those.
    /// </summary>
    private int m_nNextID = 1;
    public CultureInfo[] languages { get; set; }
    public SortedList<int, List<lstring>> lstrings { get; set; }
    /// <summary>
    /// Filled by newSave with every ID set to false; saveTolken sets an ID to true when it writes
    /// it.
    /// </summary>
    private SortedList<int, bool> m_savedStrings = new SortedList<int, bool>();
    private string m_strExternalFileName = "";

    /// <summary>
    /// Distinct lower-case three-letter ISO names of all neutral cultures, used as the candidate
    /// suffixes for external language files.
    /// </summary>
    private static string[] TREE_LETTER_ISOs = CultureInfo.GetCultures(CultureTypes.NeutralCultures).Select(c => c.ThreeLetterISOLanguageName.ToLowerInvariant()).Distinct().ToArray();


    /// <summary>
    /// Starts with one language, a specific German culture, and no strings.
    /// </summary>
    public CLanguageTable(CTroDatabase a_parent) {
      parent = a_parent;
      languages = new CultureInfo[1];
      languages[0] = CultureInfo.CreateSpecificCulture("de");
      lstrings = new SortedList<int, List<lstring>>();
    }

    public CTroDatabase parent { get; set; }

    /// <summary>
    /// Adds a reference under its existing ID and creates the list if needed. If the list holds
    /// exactly one entry whose source is 0, that entry is replaced rather than joined, so the new
    /// reference becomes the first of the list.
    /// </summary>
    internal void addReferenz(lstring a_lstring) {
      if (!lstrings.ContainsKey(a_lstring.id)) {
        lstrings.Add(a_lstring.id, new List<lstring>());
      }
      if ((lstrings[a_lstring.id].Count == 1) && (lstrings[a_lstring.id][0].source == 0)) {
        lstrings[a_lstring.id][0] = a_lstring;
      }
      else {
        lstrings[a_lstring.id].Add(a_lstring);
      }
    }

    public void setNextIDDelegate(getNextIDDelegate a_getNextIDDelegate) {
      m_getNextIDDelegate = a_getNextIDDelegate;
    }
    /// <summary>
    /// Gives the string a new ID, from the delegate if one is set and otherwise from the counter,
    /// and starts its own reference list. SortedList.Add throws if that ID is already in use.
    /// </summary>
    internal void addNewReference(lstring a_lstring) {
      if (m_getNextIDDelegate == null) {
        a_lstring.id = m_nNextID++;
      }
      else {
        a_lstring.id = m_getNextIDDelegate(this);
        // Example with the counter at 10: a delegate result of -1 gives ID 10 and counter 11; 15
        // gives ID 15 and counter 16; 4 gives ID 4 and leaves the counter at 10.
        if (a_lstring.id == -1) {
          a_lstring.id = m_nNextID;
          m_nNextID++;
        }
        else {
          if (a_lstring.id >= m_nNextID) {
            m_nNextID = a_lstring.id + 1;
          }
        }
      }

      List<lstring> references = new List<lstring>();
      references.Add(a_lstring);
      lstrings.Add(a_lstring.id, references);
    }
    internal void releaseReference(lstring a_lstring) {
      // The ID entry is removed from the table once its list becomes empty.
      lstrings[a_lstring.id].Remove(a_lstring);
      if (lstrings[a_lstring.id].Count == 0) {
        lstrings.Remove(a_lstring.id);
      }
    }

    /// <summary>
    /// a_nIndex counts from 0 in languages and must lie within it. The matching lstring column is
    /// a_nIndex + 1, and every reference drops that column, not just the first of each list.
    /// </summary>
    public void removeLanguage(int a_nIndex) {
      CultureInfo[] newLanguages = new CultureInfo[languages.Length - 1];
      int j = 0;
      for (int i = 0; i < languages.Length; i++) {
        if (i != a_nIndex) {
          newLanguages[j] = languages[i];
          j++;
        }
      }
      languages = newLanguages;
      foreach (KeyValuePair<int, List<lstring>> pair in lstrings) {
        foreach (lstring str in pair.Value) {
          str.removeLanguage(a_nIndex + 1);
        }
      }
    }

    /// <summary>
    /// A token of the form "$&lt;id&gt;" refers to an existing entry; any other token becomes a new
    /// string in column 0. A token beginning with "$$" is a text beginning with "$", written so by
    /// saveTolken.
    /// </summary>
    public lstring getLString(string a_strToken, lstring.Source a_source) {
      if (a_strToken.StartsWith("$") && !a_strToken.StartsWith("$$")) {
        // Example: "$12" returns a string for entry 12, and "$$5" a new string with text "$5"; "$"
        // alone or "$x" makes int.Parse throw.
        int nID = int.Parse(a_strToken.Substring(1));
        if (!lstrings.ContainsKey(nID)) {
          throw new Exception("_LANGUAGE Tabelle enthält keine ID:" + a_strToken);
        }
        // The result is built from the first reference of that ID, with the given source.
        return new lstring(lstrings[nID][0], a_source);
      }
      else {
        lstring retVal = new lstring(this, a_source);
        retVal.setString(a_strToken.StartsWith("$$") ? a_strToken.Substring(1) : a_strToken, 0);
        return retVal;
      }
    }

    /// <summary>
    /// Clears the marks saveTolken set during an earlier save, so it belongs before the tokens of a
    /// new save are written.
    /// </summary>
    public void newSave() {
      m_savedStrings.Clear();

      // First pass: in each list, every reference not Equal to the first gets a fresh ID from the
      // counter and a list of its own. j steps back because Remove shifts the next reference into
      // the current slot.
      for (int i = 0; i < lstrings.Count; i++) {
        List<lstring> references = lstrings.Values[i];
        if (references.Count > 1) {
          lstring first = references[0];
          for (int j = 1; j < references.Count; j++) {
            lstring current = references[j];
            if (current.Equals(first)) {
              continue;
            }
            else {
              current.id = m_nNextID++;
              List<lstring> newReferences = new List<lstring>();
              newReferences.Add(current);
              lstrings.Add(current.id, newReferences);
              references.Remove(current);
              j--;
            }
          }
        }
      }

      // Second pass: when the first references of two IDs are Equal, each reference of the later
      // ID is renumbered to the earlier ID and moved into its list, and the later ID is removed. j
      // is not advanced after a removal because the next ID slides into that slot. Example: if IDs
      // 3 and 7 hold equal strings, all references of 7 end up under 3.
      for (int i = 0; i < lstrings.Count-1; i++) {
        List<lstring> references = lstrings.Values[i];
        lstring first = references[0];
        for (int j = i + 1; j < lstrings.Count; ) {
          List<lstring> sameReferences = lstrings.Values[j];
          lstring same = sameReferences[0];
          if (first.Equals(same)) {
            lstrings.Remove(same.id);
            for (int k = 0; k < sameReferences.Count; k++) {
              lstring str = sameReferences[k];
              str.id = first.id;
              references.Add(str);
            }
          }
          else {
            j++;
          }
        }
      }

      // Every remaining ID starts as not written.
      m_savedStrings.Capacity = lstrings.Count;
      for (int i = 0; i < lstrings.Count; i++) {
        m_savedStrings.Add(lstrings.Values[i][0].id, false);
      }
    }

		/// <summary>
		/// Invariant strings are written literally, with a second "$" in front when they begin with
		/// "$"; all others are written as "$&lt;id&gt;" and counted as referenced for
		/// removeNotReferencedStrings.
		/// </summary>
		public string saveTolken(lstring a_strLString) {
      if (a_strLString.isInvariant) {
        return (a_strLString.ToString().StartsWith("$") ? "$" : "") + a_strLString.ToString();
      }
      else
      {
        m_savedStrings[a_strLString.id] = true;
        return "$" + a_strLString.id.ToString();
      }
		}

    /// <summary>
    /// Uses the integrated form when a_DataSet contains a "_LANGUAGE" table, and otherwise the
    /// external files named through setExternalFileName.
    /// </summary>
    public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName) {
      if (a_DataSet.getTable("_LANGUAGE") != null) {
        loadIntegratedTable(a_DataSet);
      }
      else {
        loadExternalTables();
      }
    }

    /// <summary>
    /// Keeps the path without its last extension; null or an empty name makes saveTo use the
    /// integrated form. Example: "data/proj.xml" is stored as "data/proj". A name without "." makes
    /// Substring throw.
    /// </summary>
    public void setExternalFileName(string a_strFilename) {
      if (a_strFilename == null) { m_strExternalFileName = null; return; }
      m_strExternalFileName = a_strFilename.Substring(0, a_strFilename.LastIndexOf("."));
    }

    [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.IO.Path.Combine(System.String,System.String)")]
    private void loadExternalTables() {
      languages = new CultureInfo[0];

      string strName = Path.GetFileNameWithoutExtension(m_strExternalFileName);
      string strPath = Path.GetDirectoryName(m_strExternalFileName);

      // Example: with "data/proj" this yields names such as "data/proj_deu.xml" and
      // "data/proj_eng.xml", in the order of TREE_LETTER_ISOs, keeping only those that
      // isFileAvailable reports.
      string[] files = TREE_LETTER_ISOs.Where(s => CTurboDataSet.isFileAvailable(Path.Combine(strPath, strName + "_" + s + ".xml"))).Select(s => Path.Combine(strPath, strName + "_" + s + ".xml")).ToArray();

      // make sure we load the German file first
      for (int i = 1; i < files.Length; i++) {
        if (files[i].ToLowerInvariant().EndsWith("_deu.xml")) { string tmp = files[0]; files[0] = files[i]; files[i] = tmp; break; }
      }

      // Each file appends one language in this order, so a German file, when present, becomes
      // languages[0] and lstring column 1. A failure is rethrown with the file name added to its
      // message; the original exception is not kept as its inner exception.
      foreach (string strFilename in files) {
        try
        {
          loadExternalTable(strFilename);
        }
        catch (Exception e)
        {
          throw new Exception("In Datei :" + strFilename + ", " + e.Message);
        }
      }
    }

		private void loadExternalTable(string a_strFilename) {

      // The ISO code is the text between the last "_" and the last ".", so "proj_eng.xml" gives
      // "eng". A code longer than three letters makes the file be skipped without adding a
      // language.
      string strISOLanguage = a_strFilename.Substring(a_strFilename.LastIndexOf("_") + 1, a_strFilename.LastIndexOf(".") - a_strFilename.LastIndexOf("_") - 1).ToLowerInvariant();

      if (strISOLanguage.Length > 3) { return; }

      CultureInfo[] cis = CultureInfo.GetCultures(CultureTypes.NeutralCultures);

      CultureInfo ci = null;
      foreach (CultureInfo cix in cis) {
        // Compared case-sensitively with the lower-cased code; when no culture matches, an
        // exception is thrown below.
        if (cix.ThreeLetterISOLanguageName == strISOLanguage) {
          ci = cix;
          break;
        }
      }

      if (ci == null) { throw new Exception("Unbekannter ISO Code:" + strISOLanguage); }

			// The new language is appended, and nColumnIndex is then raised by one because lstring
			// columns for languages start at 1.
			int nColumnIndex = languages.Length;
			CultureInfo[] newLanguages = new CultureInfo[languages.Length + 1];
			Array.Copy(languages, 0, newLanguages, 0, languages.Length);
			newLanguages[nColumnIndex] = ci;
			languages = newLanguages;
			nColumnIndex++;

			CTurboDataSet table = new CTurboDataSet();
      table.readXml(a_strFilename);

      CTurboDataTable dataTable = table.getTable("_LANGUAGE");
      // A file without a "_LANGUAGE" table still leaves its language added, only with no texts.
      if (dataTable == null) { return; }

      // The column checks apply only when the table has rows.
      if (dataTable.getRowCount() != 0) {
        if (!dataTable.containsColumn("ID")) { throw new Exception("_LANGUAGE Tabelle (" + strISOLanguage + ") muss eine Spalte ID haben."); }
        if (!dataTable.containsColumn("Name")) { throw new Exception("_LANGUAGE Tabelle (" + strISOLanguage + ") muss eine Spalte Name haben."); }
      }

      for (int nRow = 0; nRow < dataTable.getRowCount(); nRow++) {
        // uint.Parse rejects negative or non-numeric IDs.
        int nLocalID = (int)uint.Parse(dataTable.getItem("ID", nRow));

        // An ID already known, from this file or an earlier one, gets this language's column
        // filled. If that column already holds text, the ID occurs twice in this file and loading
        // stops with an exception.
        if (lstrings.ContainsKey(nLocalID)) {
          List<lstring> resortParameters = lstrings[nLocalID];
          if (resortParameters[0].getString(nColumnIndex) != "") { throw new Exception("_LANGUAGE Tabelle(" + strISOLanguage + ") hat doppelte ID:" + nLocalID.ToString()); }

          string strName = dataTable.getItem("Name", nRow);
          resortParameters[0].setString(strName, nColumnIndex);
        } else {
          // An ID new to the table starts a list with a LanguageTable-sourced string that holds
          // only this language's text.
          lstring lstring = new lstring(this, lstring.Source.LanguageTable);
          string strName = dataTable.getItem("Name", nRow);
          lstring.setString(strName, nColumnIndex);
          lstring.id = nLocalID;
          List<lstring> resortParameters = new List<lstring>();
          resortParameters.Add(lstring);
          lstrings.Add(nLocalID, resortParameters);
          if (nLocalID >= m_nNextID) { m_nNextID = nLocalID + 1; }
        }
      }
    }

    /// <summary>
    /// Reads the single-table form that saveTo writes when no external name is set: an ID column
    /// plus one column per language, named by its three-letter ISO code.
    /// </summary>
    private void loadIntegratedTable(CTurboDataSet a_DataSet) {

      CTurboDataTable dataTable = a_DataSet.getTable("_LANGUAGE");
      // Existing strings are discarded before reading.
      lstrings.Clear(); // Reset

      if (dataTable == null) { throw new Exception("Tabelle _LANGUAGE wurde nicht gefunden."); }
      if (!dataTable.containsColumn("ID")) { throw new Exception("_LANGUAGE Tabelle muss eine Spalte ID haben."); }
      // One language per column other than ID. Each column name must be the three-letter name of a
      // neutral culture, or First throws.
      languages = new CultureInfo[dataTable.getColumnCount() - 1];

      CultureInfo[] cis = CultureInfo.GetCultures(CultureTypes.NeutralCultures);

      int nLanguage = 0;
      foreach (string strColumn in dataTable.columns) {
        if (strColumn != "ID") {
          languages[nLanguage] = cis.First(ci => { return ci.ThreeLetterISOLanguageName == strColumn; });
          nLanguage++;
        }
      }

      for (int n = 0; n < dataTable.getRowCount(); n++) {

        string[] line = dataTable.getRow(n);

        lstring lstring = new lstring(this, lstring.Source.LanguageTable);
        lstring.id = (int)uint.Parse(line[dataTable.indexOfColumn("ID")]);
        // Cells go to the lstring column at the same position, which lines up with languages only
        // when ID is the first column, as saveTo writes it.
        for (int i = 1; i < dataTable.columnCount; i++) {
          lstring.setString(line[i], i);
        }

        List<lstring> resortParameters = new List<lstring>();
        resortParameters.Add(lstring);

        if (lstring.id >= m_nNextID) { m_nNextID = lstring.id + 1; }
        lstrings.Add(lstring.id, resortParameters);
      }

      // The table is removed from the data set once it has been read.
      a_DataSet.removeTable("_LANGUAGE");
    }

    /// <summary>
    /// Runs parent.saveTo(), then counts and deletes the IDs that m_savedStrings still marks as not
    /// written; the lookup throws for an ID that m_savedStrings lacks. i steps back after a removal
    /// because the next entry shifts down. Returns the count taken before deleting.
    /// </summary>
    public int removeNotReferencedStrings() {
      int nCountBefore = 0;
      parent.saveTo();
      for (int i = 0; i < m_savedStrings.Count; i++) {
        if (m_savedStrings.Values[i] == false) { nCountBefore++; }
      }
        int nDeleted = 0;
      for (int i = 0; i < lstrings.Count; i++) {
        lstring lstring = lstrings.Values[i][0];
        if (m_savedStrings[lstring.id] == false) {
          nDeleted++;
          lstrings.Remove(lstring.id);
          i--;
        }
      }
      return nCountBefore;
    }

    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void rebuildLanguageTable() {
      parent.saveTo();
    }

    public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain) {


      // With no external name, writes one "_LANGUAGE" table into a_DataSet: ID plus a column per
      // language, filled from the first reference of each ID.
      if (string.IsNullOrEmpty(m_strExternalFileName)) {
        CTurboDataTable dataTable = new CTurboDataTable("_LANGUAGE");

        dataTable.addColumn("ID");
        for (int i = 0; i < languages.Length; i++) {
          dataTable.addColumn(languages[i].ThreeLetterISOLanguageName);
        }

        for (int i = 0; i < lstrings.Count; i++) {
          string[] values = new string[languages.Length + 1];
          lstring lstring = lstrings.Values[i][0];
          values[0] = lstring.id.ToString();
          for (int j = 1; j <= languages.Length; j++) {
            values[j] = lstring.getString(j);
          }
          dataTable.addRow(values);
        }

        a_DataSet.addTable(dataTable);
      }
      else {
        // Otherwise writes one XML file per language, named "<base>_<iso>.xml", with ID, Name and
        // Source columns, and adds nothing to a_DataSet.
        for (int i = 0; i < languages.Length; i++) {
          CTurboDataTable dataTable = new CTurboDataTable("_LANGUAGE");

          dataTable.addColumn("ID");
          dataTable.addColumn("Name");
          dataTable.addColumn("Source");

          for (int j = 0; j < lstrings.Count; j++) {
            List<lstring> references = lstrings.Values[j];
            lstring lstring = references[0];
            string strSources = "";
            // Source lists the distinct sources of all references except Other and 0, joined by
            // "|". For example, references from LevelName, LevelName and Other give "LevelName".
            // loadExternalTable reads only ID and Name.
            IEnumerable<lstring.Source> distinctSources = references.Where(s => { return (s.source != lstring.Source.Other) && (s.source != 0); }).Select(s => s.source).Distinct();
            foreach (lstring.Source source in distinctSources) {
              if (strSources != "") { strSources += "|"; }
              strSources += source.ToString();
            }
            dataTable.addRow(lstring.id.ToString(), lstring.getString(i + 1), strSources);
          }

          CTurboDataSet newDataSet = new CTurboDataSet(languages[i].ThreeLetterISOLanguageName);
          newDataSet.addTable(dataTable);
          newDataSet.saveXml(m_strExternalFileName + "_" + languages[i].ThreeLetterISOLanguageName + ".xml");
        }
      }
    }
  }
}
