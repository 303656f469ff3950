/*
 * Represents one protocol definition table whose name starts with _SDC, stored in a CTurboDataSet
 * as rows of Type/Name pairs. loadFrom checks the table, resets every field to its default, then
 * maps the known Type rows (NAME, LIBRARY, DATA_SOURCE, HIDDEN, ADDRESS_INFOBAR) onto properties.
 * It collects ADDRESS and every other row into communicationParameters in file order, then removes
 * the table from the data set. saveTo builds a table with the same name, leaving out DATA_SOURCE
 * and HIDDEN when they hold their defaults, and adds it back. copyFrom and the copy constructor
 * deep-copy the protocol name, the parameters and the address, so two tables never share those
 * objects.
 */
#region using 
using System;
using IXRIRIO.TurboDataSet;
using System.Collections.Generic;
#endregion

namespace IXRIRIO.TroDatabase
{
    public class CProtocolTable : CTroDBObject, ITroTable
    {
        #region ITroDBObject Methods

        /// <summary>
        /// The database is two levels up, the version table's parent, which is the same object the
        /// constructor uses for the language and the address link.
        /// </summary>
        public override CTroDatabase database
        {
            get
            {
                return parent.parent;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// An ordered list of Type/value pairs rather than a dictionary, so file order and repeated
        /// keys survive a load and save; getCommunicationParameter returns the first match. It also
        /// holds the ADDRESS row, but saveTo writes ADDRESS from the address property instead.
        /// </summary>
        public List<KeyValuePair<string, CFunctionLinkedString>> communicationParameters { get; private set; }

        private string m_strLibrary = "";

        public string library
        {
            get
            {
                return m_strLibrary;
            }
            set
            {
                m_strLibrary = value;
            }
        }

        #endregion

        #region Constructor / CopyConstructor

        /// <summary>
        /// A new table starts with an empty library, an empty address link and no parameters;
        /// tableName and dataSource stay null and hidden false until they are set or loaded.
        /// </summary>
        public CProtocolTable(CVersionTable a_parent)
        {
            parent = a_parent;
            protocolName = new lstring(a_parent.parent._LANGUAGE, lstring.Source.SdcProtcolName);
            communicationParameters = new List<KeyValuePair<string, CFunctionLinkedString>>();
            address = new CLink(a_parent.parent);
        }

        /// <summary>
        /// parent is assigned before copyFrom, which does not touch parent, so the copy can belong
        /// to a different version table than its source.
        /// </summary>
        public CProtocolTable(CVersionTable a_parent, CProtocolTable a_ToCopy)
        {
            parent = a_parent;
            copyFrom(a_ToCopy);
        }

        #endregion

        #region CopyConstructor Helper Methods

        /// <summary>
        /// dataSource and hidden are copied along with the other settings.
        /// </summary>
        public void copyFrom(CProtocolTable a_TableToCopy)
        {
            tableName = a_TableToCopy.tableName;
            // protocolName, each parameter value and the address are rebuilt through their copy
            // constructors; the remaining strings and flags are plain assignments.
            protocolName = new lstring(a_TableToCopy.protocolName);
            communicationParameters = new List<KeyValuePair<string, CFunctionLinkedString>>();
            foreach (var oldEntry in a_TableToCopy.communicationParameters)
            {
                communicationParameters.Add(
                    new KeyValuePair<string, CFunctionLinkedString>(
                        oldEntry.Key,
                        new CFunctionLinkedString(oldEntry.Value)
                    )
                );
            }
            m_strLibrary = a_TableToCopy.m_strLibrary;
            address = new CLink(a_TableToCopy.address);
            addressInfoBar = a_TableToCopy.addressInfoBar;
            dataSource = a_TableToCopy.dataSource;
            hidden = a_TableToCopy.hidden;
        }

        #endregion

        #region Load / Save

        public CVersionTable parent
        {
            get;
            set;
        }


        public string tableName
        {
            get;
            set;
        }

        public lstring protocolName
        {
            get;
            set;
        }

        public string dataSource
        {
            get;
            set;
        }

        public bool hidden
        {
            get;
            set;
        }

        public CLink address
        {
            get;
            set;
        }

        public bool addressInfoBar
        {
            get;
            set;
        }

        public override string ToString()
        {
            return tableName;
        }

        public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
        {
            // The prefix check is case-sensitive and runs before any lookup, so a wrongly named
            // table throws even if it exists in the data set.
            if (!a_strTableName.StartsWith("_SDC"))
            {
                throw new Exception("Tabelle " + a_strTableName + ": Protokoll Tabellen müssen mit _SDC beginnen !");
            }
            tableName = a_strTableName;

            var table = a_DataSet.getTable(tableName);
            if (table == null)
            {
                throw new Exception("Tabelle " + tableName + " wurde nicht gefunden.");
            }
            if (!table.containsColumn("Type"))
            {
                throw new Exception(tableName + " Tabelle muss eine Spalte Type haben.");
            }
            if (!table.containsColumn("Name"))
            {
                throw new Exception(tableName + " Tabelle muss eine Spalte Name haben.");
            }
            // protocolName and m_strLibrary are set to null as markers that the checks after the
            // loop test; the other fields get the defaults that saveTo leaves out.
            protocolName = null;
            m_strLibrary = null;
            dataSource = "DEVICE";
            hidden = false;
            address = new CLink(this.parent.parent);
            addressInfoBar = false;
            communicationParameters = new List<KeyValuePair<string, CFunctionLinkedString>>();
            for (int i = 0; i < table.getRowCount(); i++)
            {
                // The Name column carries the value and the Type column selects how the row is
                // handled.
                string sValue = table.getItem("Name", i);
                var type = table.getItem("Type", i);
                {
                    switch (type)
                    {
                        case "NAME":
                            {
                                protocolName = a_LanguageTable.getLString(sValue, lstring.Source.SdcProtcolName);
                                // This continue applies to the for loop, so the generic add after
                                // the switch is skipped for this row.
                                continue;
                            }
                        case "LIBRARY":
                            {
                                m_strLibrary = sValue;
                                continue;
                            }
                        case "DATA_SOURCE":
                            {
                                dataSource = sValue;
                                continue;
                            }
                        case "HIDDEN":
                            {
                                // bool.Parse accepts only true or false, ignoring letter case and
                                // surrounding whitespace; any other text throws and aborts the
                                // whole load.
                                hidden = bool.Parse(sValue);
                                continue;
                            }
                        case "ADDRESS":
                            {
                                // ADDRESS is parsed into the address link and is also kept in
                                // communicationParameters under the key ADDRESS, with the
                                // SdcAddress source.
                                address.parse(sValue, false, false);
                                communicationParameters.Add(
                                    new KeyValuePair<string, CFunctionLinkedString>(
                                        table.getItem("Type", i),
                                        new CFunctionLinkedString(sValue, a_LanguageTable, lstring.Source.SdcAddress)
                                    )
                                );
                                continue;
                            }
                        case "ADDRESS_INFOBAR":
                            {
                                // Any value other than OFF, in any letter case, turns the bar on:
                                // "off" gives false, while "yes" or an empty value give true.
                                addressInfoBar = sValue.ToUpperInvariant() != "OFF";
                                continue;
                            }
                    }
                }
                // Rows whose Type matches no case, including unknown or null types, are stored as
                // SdcOtherEntry parameters.
                communicationParameters.Add(
                    new KeyValuePair<string, CFunctionLinkedString>(
                        table.getItem("Type", i),
                        new CFunctionLinkedString(sValue, a_LanguageTable, lstring.Source.SdcOtherEntry)
                    )
                );
            }
            // NAME and LIBRARY are required. If either appears more than once, the last row wins
            // because each row overwrites the field.
            if (protocolName == null)
            {
                throw new Exception(tableName + " Tabelle muss eine NAME Zeile haben.");
            }
            if (m_strLibrary == null)
            {
                throw new Exception(tableName + " Tabelle muss eine LIBRARY Zeile haben.");
            }
            // The table is removed only after a successful load; if any check throws, it stays in
            // the data set.
            a_DataSet.removeTable(a_strTableName);
        }

        /// <summary>
        /// Rows are written in a fixed order: NAME, LIBRARY, the optional DATA_SOURCE and HIDDEN,
        /// the other parameters in list order, ADDRESS, then ADDRESS_INFOBAR.
        /// </summary>
        public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
        {
            var table = new CTurboDataTable(tableName);
            table.addColumn("Type");
            table.addColumn("Name");
            addRow(table, "NAME", a_LanguageTable.saveTolken(protocolName));
            addRow(table, "LIBRARY", m_strLibrary);
            if (dataSource != "DEVICE")
            {
                addRow(table, "DATA_SOURCE", dataSource);
            }
            if (hidden)
            {
                addRow(table, "HIDDEN", "true");
            }
            foreach (var communicationParameter in communicationParameters)
            {
                // The stored ADDRESS entry is skipped because the row is written from the address
                // property below, so an edited address wins over the loaded text.
                if (communicationParameter.Key != "ADDRESS")
                {
                    addRow(table, communicationParameter.Key, communicationParameter.Value.saveTolken(a_LanguageTable));
                }
            }
            // An empty address writes no ADDRESS row at all.
            if (address.ToString() != "")
            {
                addRow(table, "ADDRESS", address.ToString());
            }
            // Unlike DATA_SOURCE and HIDDEN, ADDRESS_INFOBAR is always written, as ON or OFF,
            // which loadFrom reads back as true or false.
            if (addressInfoBar)
            {
                addRow(table, "ADDRESS_INFOBAR", "ON");
            }
            else
            {
                addRow(table, "ADDRESS_INFOBAR", "OFF");
            }
            a_DataSet.addTable(table);
        }

        /// <summary>
        /// The two values are placed in the column order that saveTo creates, Type first and Name
        /// second.
        /// </summary>
        private void addRow(CTurboDataTable a_table, string a_strType, string a_strName)
        {
            var sValues = new string[2];
            sValues[0] = a_strType;
            sValues[1] = a_strName;
            a_table.addRow(sValues);
        }

        /// <summary>
        /// A linear search that returns the first entry with a matching key, or null when none
        /// matches.
        /// </summary>
        public CFunctionLinkedString getCommunicationParameter(string a_strCommunicationParameterName)
        {
            foreach (var commPara in communicationParameters)
            {
                if (commPara.Key == a_strCommunicationParameterName)
                {
                    return commPara.Value;
                }
            }
            return null;
        }

        #endregion
    }

}
