/*
 * Loads a settings file into a CTurboDataSet and pulls per-parameter display defaults out of it,
 * then pushes them onto the current version's parameter table. Tables whose names start with
 * "_PARAMETER" or "_OBJECT_PARAMETER" yield a colour and a value range per parameter ID; these are
 * kept in two dictionaries keyed by table name. Rows of the "_DIRECTORY" table set column widths
 * on matching directories straight away. After the scan the constructor applies the stored colours
 * and ranges to the current parameter table, then calls onInitialized. A parameter ID that the
 * target table lacks, or a malformed range, stops construction with an exception.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.TrovisLogic.Database
{
  public class CSettingsDatabase
  {

    /// <summary>
    /// Lookup of lower-case colour names to three bytes, read below as red, green and blue; names
    /// in the file are lowered with ToLowerInvariant before lookup, so any casing matches.
    /// </summary>
    private static readonly Dictionary<String, Byte[]> COLORS_DICT = new Dictionary<String, Byte[]>()
    {
      {"aliceblue", new Byte[] {240, 248, 255}},
      {"lightsalmon", new Byte[] {255, 160, 122}},
      {"antiquewhite", new Byte[] {250, 235, 215}},
      {"lightseagreen", new Byte[] {32, 178, 170}},
      {"aqua", new Byte[] {0, 255, 255}},
      {"lightskyblue", new Byte[] {135, 206, 250}},
      {"aquamarine", new Byte[] {127, 255, 212}},
      {"lightslategray", new Byte[] {119, 136, 153}},
      {"azure", new Byte[] {240, 255, 255}},
      {"lightsteelblue", new Byte[] {176, 196, 222}},
      {"beige", new Byte[] {245, 245, 220}},
      {"lightyellow", new Byte[] {255, 255, 224}},
      {"bisque", new Byte[] {255, 228, 196}},
      {"lime", new Byte[] {0, 255, 0}},
      {"black", new Byte[] {0, 0, 0}},
      {"limegreen", new Byte[] {50, 205, 50}},
      {"blanchedalmond", new Byte[] {255, 235, 205}},
      {"linen", new Byte[] {250, 240, 230}},
      {"blue", new Byte[] {0, 0, 255}},
      {"magenta", new Byte[] {255, 0, 255}},
      {"blueviolet", new Byte[] {138, 43, 226}},
      {"maroon", new Byte[] {128, 0, 0}},
      {"brown", new Byte[] {165, 42, 42}},
      {"mediumaquamarine", new Byte[] {102, 205, 170}},
      {"burlywood", new Byte[] {222, 184, 135}},
      {"mediumblue", new Byte[] {0, 0, 205}},
      {"cadetblue", new Byte[] {95, 158, 160}},
      {"mediumorchid", new Byte[] {186, 85, 211}},
      {"chartreuse", new Byte[] {127, 255, 0}},
      {"mediumpurple", new Byte[] {147, 112, 219}},
      {"chocolate", new Byte[] {210, 105, 30}},
      {"mediumseagreen", new Byte[] {60, 179, 113}},
      {"coral", new Byte[] {255, 127, 80}},
      {"mediumslateblue", new Byte[] {123, 104, 238}},
      {"cornflowerblue", new Byte[] {100, 149, 237}},
      {"mediumspringgreen", new Byte[] {0, 250, 154}},
      {"cornsilk", new Byte[] {255, 248, 220}},
      {"mediumturquoise", new Byte[] {72, 209, 204}},
      {"crimson", new Byte[] {220, 20, 60}},
      {"mediumvioletred", new Byte[] {199, 21, 133}},
      {"cyan", new Byte[] {0, 255, 255}},
      {"midnightblue", new Byte[] {25, 25, 112}},
      {"darkblue", new Byte[] {0, 0, 139}},
      {"mintcream", new Byte[] {245, 255, 250}},
      {"darkcyan", new Byte[] {0, 139, 139}},
      {"mistyrose", new Byte[] {255, 228, 225}},
      {"darkgoldenrod", new Byte[] {184, 134, 11}},
      {"moccasin", new Byte[] {255, 228, 181}},
      {"darkgray", new Byte[] {169, 169, 169}},
      {"navajowhite", new Byte[] {255, 222, 173}},
      {"darkgreen", new Byte[] {0, 100, 0}},
      {"navy", new Byte[] {0, 0, 128}},
      {"darkkhaki", new Byte[] {189, 183, 107}},
      {"oldlace", new Byte[] {253, 245, 230}},
      {"darkmagena", new Byte[] {139, 0, 139}},
      {"darkmagenta", new Byte[] {139, 0, 139}},
      {"olive", new Byte[] {128, 128, 0}},
      {"darkolivegreen", new Byte[] {85, 107, 47}},
      {"olivedrab", new Byte[] {107, 142, 35}},
      {"darkorange", new Byte[] {255, 140, 0}},
      {"orange", new Byte[] {255, 165, 0}},
      {"darkorchid", new Byte[] {153, 50, 204}},
      {"orangered", new Byte[] {255, 69, 0}},
      {"darkred", new Byte[] {139, 0, 0}},
      {"orchid", new Byte[] {218, 112, 214}},
      {"darksalmon", new Byte[] {233, 150, 122}},
      {"palegoldenrod", new Byte[] {238, 232, 170}},
      {"darkseagreen", new Byte[] {143, 188, 143}},
      {"palegreen", new Byte[] {152, 251, 152}},
      {"darkslateblue", new Byte[] {72, 61, 139}},
      {"paleturquoise", new Byte[] {175, 238, 238}},
      {"darkslategray", new Byte[] {47, 79, 79}},
      {"palevioletred", new Byte[] {219, 112, 147}},
      {"darkturquoise", new Byte[] {0, 206, 209}},
      {"papayawhip", new Byte[] {255, 239, 213}},
      {"darkviolet", new Byte[] {148, 0, 211}},
      {"peachpuff", new Byte[] {255, 218, 185}},
      {"deeppink", new Byte[] {255, 20, 147}},
      {"peru", new Byte[] {205, 133, 63}},
      {"deepskyblue", new Byte[] {0, 191, 255}},
      {"pink", new Byte[] {255, 192, 203}},
      {"dimgray", new Byte[] {105, 105, 105}},
      {"plum", new Byte[] {221, 160, 221}},
      {"dodgerblue", new Byte[] {30, 144, 255}},
      {"powderblue", new Byte[] {176, 224, 230}},
      {"firebrick", new Byte[] {178, 34, 34}},
      {"purple", new Byte[] {128, 0, 128}},
      {"floralwhite", new Byte[] {255, 250, 240}},
      {"red", new Byte[] {255, 0, 0}},
      {"forestgreen", new Byte[] {34, 139, 34}},
      {"rosybrown", new Byte[] {188, 143, 143}},
      {"fuschia", new Byte[] {255, 0, 255}},
      {"fuchsia", new Byte[] {255, 0, 255}},
      {"royalblue", new Byte[] {65, 105, 225}},
      {"gainsboro", new Byte[] {220, 220, 220}},
      {"saddlebrown", new Byte[] {139, 69, 19}},
      {"ghostwhite", new Byte[] {248, 248, 255}},
      {"salmon", new Byte[] {250, 128, 114}},
      {"gold", new Byte[] {255, 215, 0}},
      {"sandybrown", new Byte[] {244, 164, 96}},
      {"goldenrod", new Byte[] {218, 165, 32}},
      {"seagreen", new Byte[] {46, 139, 87}},
      {"gray", new Byte[] {128, 128, 128}},
      {"seashell", new Byte[] {255, 245, 238}},
      {"green", new Byte[] {0, 128, 0}},
      {"sienna", new Byte[] {160, 82, 45}},
      {"greenyellow", new Byte[] {173, 255, 47}},
      {"silver", new Byte[] {192, 192, 192}},
      {"honeydew", new Byte[] {240, 255, 240}},
      {"skyblue", new Byte[] {135, 206, 235}},
      {"hotpink", new Byte[] {255, 105, 180}},
      {"slateblue", new Byte[] {106, 90, 205}},
      {"indianred", new Byte[] {205, 92, 92}},
      {"slategray", new Byte[] {112, 128, 144}},
      {"indigo", new Byte[] {75, 0, 130}},
      {"snow", new Byte[] {255, 250, 250}},
      {"ivory", new Byte[] {255, 255, 240}},
      {"springgreen", new Byte[] {0, 255, 127}},
      {"khaki", new Byte[] {240, 230, 140}},
      {"steelblue", new Byte[] {70, 130, 180}},
      {"lavender", new Byte[] {230, 230, 250}},
      {"tan", new Byte[] {210, 180, 140}},
      {"lavenderblush", new Byte[] {255, 240, 245}},
      {"teal", new Byte[] {0, 128, 128}},
      {"lawngreen", new Byte[] {124, 252, 0}},
      {"thistle", new Byte[] {216, 191, 216}},
      {"lemonchiffon", new Byte[] {255, 250, 205}},
      {"tomato", new Byte[] {255, 99, 71}},
      {"lightblue", new Byte[] {173, 216, 230}},
      {"turquoise", new Byte[] {64, 224, 208}},
      {"lightcoral", new Byte[] {240, 128, 128}},
      {"violet", new Byte[] {238, 130, 238}},
      {"lightcyan", new Byte[] {224, 255, 255}},
      {"wheat", new Byte[] {245, 222, 179}},
      {"lightgoldenrodyellow", new Byte[] {250, 250, 210}},
      {"white", new Byte[] {255, 255, 255}},
      {"lightgreen", new Byte[] {144, 238, 144}},
      {"whitesmoke", new Byte[] {245, 245, 245}},
      {"lightgray", new Byte[] {211, 211, 211}},
      {"yellow", new Byte[] {255, 255, 0}},
      {"lightpink", new Byte[] {255, 182, 193}},
      {"yellowgreen", new Byte[] {154, 205, 50}}
    };

    /// <summary>
    /// The database whose directories and current parameter table receive the settings; it is not
    /// null-checked, and the constructor dereferences it.
    /// </summary>
    protected CBaseDatabase database { get; }
    /// <summary>
    /// Table name to (parameter ID to colour) map, filled once by the constructor and read by
    /// applyColors.
    /// </summary>
    private Dictionary<String, Dictionary<Int32, Int32>> m_parameterColorsDict = new Dictionary<String, Dictionary<Int32, Int32>>();
    /// <summary>
    /// Table name to (parameter ID to {min, max}) map, filled once by the constructor and read by
    /// applyDefaultRanges.
    /// </summary>
    private Dictionary<String, Dictionary<Int32, Double[]>> m_parameterDefaultRangeDict = new Dictionary<String, Dictionary<Int32, Double[]>>();

    public CSettingsDatabase(String a_strDBFileName, CBaseDatabase a_database)
    {

      database = a_database;

      CTurboDataSet turboDataSet = new CTurboDataSet();
      turboDataSet.readXml(a_strDBFileName);

      //Feststellen der Farben für die Objektparamter-tabellen und Speicherung im klar zugeordneten Dictionary. 
      for (Int32 t = 0; t < turboDataSet.tableCount; t++)
      {
        CTurboDataTable table = turboDataSet.getTable(t);

        // Both prefixes are handled identically; each matching table gets its own pair of
        // dictionaries under its own name.
        if (table.name.StartsWith("_PARAMETER") || table.name.StartsWith("_OBJECT_PARAMETER"))
        {
          Dictionary<Int32, Int32> colorDict = new Dictionary<Int32, Int32>();
          Dictionary<Int32, Double[]> rangeDict = new Dictionary<Int32, Double[]>();

          Int32 idColIndex = table.indexOfColumn("ID");
          // -1 marks a column that is absent from this table, so the matching per-row step is
          // skipped for every row.
          Int32 defaultColorColumnIndex = -1;
          Int32 defaultRangeColumnIndex = -1;
          if (table.containsColumn("defaultColor"))
          {
            defaultColorColumnIndex = table.indexOfColumn("defaultColor");
          }
          if (table.containsColumn("defaultRange"))
          {
            defaultRangeColumnIndex = table.indexOfColumn("defaultRange");
          }
          for (Int32 r = 0; r < table.rowCount; r++)
          {
            String fullParamIdStr = table.getItem(idColIndex, r);
            Int32 paramID;
            // IDs may be hex with a "0x" prefix or plain decimal, e.g. "0x1A" and "26" both give
            // 26.
            if (fullParamIdStr.StartsWith("0x"))
            {
              paramID = Convert.ToInt32(fullParamIdStr.Substring(2), 16);
            }
            else
            {
              paramID = Int32.Parse(fullParamIdStr);
            }

            // Every row gets a colour entry once the column exists; a second row with the same ID
            // makes Add throw.
            if (defaultColorColumnIndex >= 0)
            {
              String colorStr = table.getItem(defaultColorColumnIndex, r);
              Int32 parsedColor = -1;
              if (colorStr.StartsWith("0x"))
              {
                // Hex colours are stored as written with no alpha added, e.g. "0x102030" gives
                // 0x00102030.
                parsedColor = Convert.ToInt32(colorStr.Substring(2), 16);
              }
              else if (COLORS_DICT.ContainsKey(colorStr.ToLowerInvariant()))
              {
                Byte r1 = COLORS_DICT[colorStr.ToLowerInvariant()][0];
                Byte g1 = COLORS_DICT[colorStr.ToLowerInvariant()][1];
                Byte b = COLORS_DICT[colorStr.ToLowerInvariant()][2];
                // Named colours get alpha 255 in the top byte; bytes {16, 32, 48} give 0xFF102030,
                // which is negative as an Int32. A name not in the table keeps -1.
                parsedColor = (255 << 24) | (r1 << 16) | (g1 << 8) | b;
              }

              colorDict.Add(paramID, parsedColor);
            }
            if (defaultRangeColumnIndex >= 0)
            {
              // Ranges are "x..y". For "1..5" the separator sits at index 1 and passes both
              // checks, while "..5" fails the first check (index 0) and "1.." fails the second
              // (index 1 is not below length 3 minus 2).
              String rangeStr = table.getItem(defaultRangeColumnIndex, r).Trim();
              Int32 iSeperatorIndex = rangeStr.IndexOf("..");
              if (iSeperatorIndex <= 0)
              {
                throw new Exception("Eine defaultRange Angabe muss immer im Format x..y sein (ohne Verweise ect.)");
              }
              if (iSeperatorIndex >= (rangeStr.Length - 2))
              {
                throw new Exception("Eine defaultRange Angabe muss immer im Format x..y sein (ohne Verweise ect.)");
              }
              // Commas are turned into dots and parsed with the invariant culture, so "0,5..2,5"
              // yields 0.5 and 2.5; a leading minus such as "-1..1" is accepted.
              if (!Double.TryParse(rangeStr.Substring(0, iSeperatorIndex).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out Double dMin))
              {
                throw new Exception("Eine defaultRange Angabe muss immer im Format x..y sein (ohne Verweise ect.). x war leider keine Zahl.");
              }
              if (!Double.TryParse(rangeStr.Substring(iSeperatorIndex + 2).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out Double dMax))
              {
                throw new Exception("Eine defaultRange Angabe muss immer im Format x..y sein (ohne Verweise ect.). y war leider keine Zahl.");
              }
              rangeDict.Add(paramID, new Double[] { dMin, dMax });
            }
          }

          // Tables that produced no entries are left out, so the apply methods find no key for
          // them and do nothing.
          if (colorDict.Count > 0)
          {
            m_parameterColorsDict.Add(table.name, colorDict);
          }
          if (rangeDict.Count > 0)
          {
            m_parameterDefaultRangeDict.Add(table.name, rangeDict);
          }
        }
        if (table.name == "_DIRECTORY")
        {
          Int32 idColIndex = table.indexOfColumn("ID");
          Int32 columnWidthColIndex = table.indexOfColumn("ColumnWidth");
          for (Int32 r = 0; r < table.rowCount; r++)
          {
            Int32 directoryId = Int32.Parse(table.getItem(idColIndex, r));
            // Rows whose ID is unknown to the database are skipped silently, as is every row when
            // the width column index is negative.
            if (database.directoryTable.directories.ContainsKey(directoryId) && columnWidthColIndex >= 0)
            {
              // Widths are comma-separated integers, e.g. "100,250" becomes {100, 250}; a
              // non-numeric part makes Int32.Parse throw.
              String[] colWidthStr = table.getItem(columnWidthColIndex, r).Split(new Char[] { ',' });
              Int32[] colWidth = new Int32[colWidthStr.Length];
              for (Int32 i = 0; i < colWidth.Length; i++)
              {
                colWidth[i] = Int32.Parse(colWidthStr[i]);
              }
              ((IDirectoryLayout)database.directoryTable.directories[directoryId]).columnWidth = colWidth;
            }
          }
        }
      }

      // Applying must follow the scan, because it reads the dictionaries built above.
      applyValuesToCurrentVersion();
      // Runs inside this constructor, so an override executes before any derived constructor body.
      onInitialized();
    }

    /// <summary>
    /// Every stored ID must exist in the table or an exception stops the loop; only value, string
    /// and combo parameters receive the colour, other kinds are passed over.
    /// </summary>
    private void applyColors(CBaseParameterTable a_parameterTable)
    {
      if (m_parameterColorsDict.ContainsKey(a_parameterTable.name))
      {
        foreach (KeyValuePair<Int32, Int32> pair in m_parameterColorsDict[a_parameterTable.name])
        {
          if (a_parameterTable.parameters.ContainsKey(pair.Key))
          {
            IBaseParameter param = a_parameterTable.parameters[pair.Key];
            if (param is CValueParameter)
            {
              ((IParameterLayout)param).defaultColor = pair.Value;
            }
            if (param is CStringParameter)
            {
              ((IParameterLayout)param).defaultColor = pair.Value;
            }
            if (param is CComboParameter)
            {
              ((IParameterLayout)param).defaultColor = pair.Value;
            }
          }
          else
          {
            throw new Exception("Parameter " + pair.Key + " was not found in " + a_parameterTable.name);
          }
        }
      }
    }

    /// <summary>
    /// Ranges go only to CValueParameter entries; a missing ID throws just as in applyColors.
    /// </summary>
    private void applyDefaultRanges(CBaseParameterTable a_parameterTable)
    {
      if (m_parameterDefaultRangeDict.ContainsKey(a_parameterTable.name))
      {
        foreach (KeyValuePair<Int32, Double[]> pair in m_parameterDefaultRangeDict[a_parameterTable.name])
        {
          if (a_parameterTable.parameters.ContainsKey(pair.Key))
          {
            IBaseParameter param = a_parameterTable.parameters[pair.Key];
            if (param is CValueParameter)
            {
              ((IParameterLayout)param).defaultRangeMin = pair.Value[0];
              ((IParameterLayout)param).defaultRangeMax = pair.Value[1];
            }
          }
          else
          {
            throw new Exception("Parameter " + pair.Key + " was not found in " + a_parameterTable.name);
          }
        }
      }
    }

    /// <summary>
    /// Touches only the table the database reports as current; other versions' tables receive
    /// nothing here.
    /// </summary>
    protected void applyValuesToCurrentVersion()
    {
      CBaseParameterTable currentParameterTable = database.versionTableInternal.currentParameterTable;

      applyColors(currentParameterTable);
      applyDefaultRanges(currentParameterTable);
    }

    protected virtual void onInitialized()
    {
      //this can be overridden from child classes!
    }

  }
}
