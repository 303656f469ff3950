/*
 * Static actions move tank geometry and gas (medium) properties between a tree's list of parameter
 * items and an XML data set on disk, and show a fill-level table. Each action walks a_params by
 * position with a running index, opens a modal WPF window owned by the main window, and returns a
 * bool that is converted to CSimpleEditActionResult. Load actions read the file, offer the Tank or
 * Gas table in the dialog and, on acceptance, write the chosen values back into a_params. Save
 * actions prefill the dialog from a_params, pass the table to the dialog's saveDataRow and write
 * the file only when that returns true. Every file access resolves its path through getPathnameDB,
 * and only IOException is caught, its message shown through the application's message box
 * provider.
 */
using System;
using System.IO;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5006_TV4
{
    //---------------------------------------------------------------

    public class CAction
    {
        //---

        const string        STR_PATH_APPDATA_COMPANY   = "IXRIRIO AG";
        /// <summary>
        /// These three folder names are nested, in this order, under the Personal folder by
        /// getPathnameDB.
        /// </summary>
        const string        STR_PATH_APPDATA_APPLICATION = "TROVIS-VIEW";
        const string        STR_PATH_APPDATA_MODULE    = "5006";
        /// <summary>
        /// Appended to the ModuleName value in getPathnameDB: a module name "M" gives the file name
        /// "M_data.xml".
        /// </summary>
        const string        STR_DB_FILENAME_POSTFIX    = "_data";
        const string        STR_DB_FILENAME_EXTENSION  = ".xml" ;
        /// <summary>
        /// Table names inside the data set: Tank for the two tank actions, Gas for every gas action
        /// including the _300 and _310 variants.
        /// </summary>
        const string        STR_DB_TABLE_TANK          = "Tank"            ;
        const string        STR_DB_TABLE_GAS           = "Gas"             ;

        //---

        static string getPathnameDB(IApplicationInfo a_applicationInfo)
        {
            // The ModuleName additional value is turned into text with ToString, and the extension
            // is appended in a second statement, so the name is always ModuleName followed by
            // "_data.xml".
            string filename = a_applicationInfo.getAdditionalValue("ModuleName").ToString() + STR_DB_FILENAME_POSTFIX; filename += STR_DB_FILENAME_EXTENSION;
            // The per-user copy under the Personal (Documents) folder, in the IXRIRIO
            // AG\TROVIS-VIEW\5006 subfolders, takes precedence. Saves therefore go there once that
            // file exists.
            string pathname = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), STR_PATH_APPDATA_COMPANY, STR_PATH_APPDATA_APPLICATION, STR_PATH_APPDATA_MODULE), filename);
            // Only the per-user file's existence is tested; the module-directory path is returned
            // without any check, so a missing file there is left to the caller's readXml.
            if (!File.Exists(pathname))
            {
                pathname = Path.Combine(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), filename);
            }
            // Each action calls this anew, so a per-user file that appears between two actions is
            // picked up by the next one.
            return pathname;
        }


        //------------------------------------------------------------

        public static CSimpleEditActionResult DB_Tank_Load(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // setLanguage runs before the dialog is built and before any getString call in this
            // method.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // Stays true when the Tank table is missing or empty and when an IOException is
            // caught; only a dialog that closes without acceptance makes it false.
            bool result = true;

            //---
            //---assign dlg object

            CTankDataWindow l_dlg = new CTankDataWindow(a_applicationInfo);
            // ShowDialog below blocks until the window closes; Owner is set first so the dialog is
            // attached to the main window.
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;

            l_dlg.Title = CStaticLanguage.rm.getString("strCTankDataLoadTitle");
            // DB_Tank_Save uses the same window class with isLoadingData false and prefilled
            // fields instead of a dataTable.
            l_dlg.isLoadingData = true;
            //---
            //---load CQ DB()

            try
            {
                // Path lookup and file read sit inside the try, so an IOException from either is
                // shown in a message box instead of leaving the method.
                string pathname = getPathnameDB(a_applicationInfo);
                CTurboDataSet dataset = new CTurboDataSet();
                dataset.readXml(pathname);
                // getTable may return null when the file has no Tank table; the check below treats
                // null the same as a table with zero rows.
                l_dlg.dataTable = dataset.getTable(STR_DB_TABLE_TANK);

                //---

                if ((l_dlg.dataTable != null) && (l_dlg.dataTable.getRowCount() > 0))
                {
                    // ShowDialog returns a nullable bool, and Value takes its closing result; true
                    // means the user accepted a row.
                    result = l_dlg.ShowDialog().Value;

                    if (result)
                    {
                        // The writes fill consecutive a_params entries from index 0 in a fixed
                        // order, so this action's parameter list needs at least nine items laid
                        // out exactly like this.
                        int pos = 0;
                                               a_params[pos].Value     = l_dlg.displayName      ; ++pos;
                                               a_params[pos].Value     = l_dlg.fillingLevel     ; ++pos;
                                               a_params[pos].intValue  = l_dlg.bottom           ; ++pos;
                                               a_params[pos].Value     = l_dlg.diameter         ; ++pos;
                                               a_params[pos].Value     = l_dlg.length           ; ++pos;
                                               a_params[pos].Value     = l_dlg.angle            ; ++pos;
                                               // The seventh entry (index 6) always receives the
                                               // constant 2 rather than a value from the dialog.
                                               a_params[pos].intValue  = 2                      ; ++pos;
                                               a_params[pos].Value     = l_dlg.bottomRadius     ; ++pos;
                                               a_params[pos].Value     = l_dlg.cornerRadius     ; ++pos;
                    }
                }
                else
                {
                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
                }
            }
            catch (IOException e)
            {
                ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(e.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
            }

            // The bool is returned through the conversion CSimpleEditActionResult accepts from
            // bool.
            return result;
        }


        //------------------------------------------------------------

        public static CSimpleEditActionResult DB_Tank_Save(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // As in every action, the language is set before the window and its title are created.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);


            //---
            //---assign dlg object

            CTankDataWindow l_dlg = new CTankDataWindow(a_applicationInfo);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;

            l_dlg.Title = CStaticLanguage.rm.getString("strCTankDataSaveTitle");
            l_dlg.isLoadingData = false;

            // Eight entries are read from index 0 and copied into the dialog's fields before it
            // opens.
            int k = 0;
            l_dlg.nameID         =             a_params[k].Value   ; ++k;
            // displayName starts out equal to nameID, both taken from the first parameter entry.
            l_dlg.displayName    =             l_dlg.nameID        ;
            l_dlg.fillingLevel   =             a_params[k].Value   ; ++k;
            l_dlg.bottom         =             a_params[k].intValue; ++k;
            l_dlg.diameter       =             a_params[k].Value   ; ++k;
            l_dlg.length         =             a_params[k].Value   ; ++k;
            l_dlg.angle          =             a_params[k].Value   ; ++k;
            l_dlg.bottomRadius   =             a_params[k].Value   ; ++k;
            l_dlg.cornerRadius   =             a_params[k].Value   ; ++k;

            //---
            //---save CQ data

            bool result = true;

            try
            {
                string pathname = getPathnameDB(a_applicationInfo);
                CTurboDataSet dataset = new CTurboDataSet();
                // The file is read before the dialog opens, so an IOException here skips the
                // dialog entirely and result stays true.
                dataset.readXml(pathname);

                // When the dialog is not accepted nothing below runs and the file is left
                // unchanged.
                result = l_dlg.ShowDialog().Value;

                if (result)
                {
                    CTurboDataTable table = dataset.getTable(STR_DB_TABLE_TANK);
                    // A file without a Tank table gets an empty one added, so saveDataRow always
                    // receives a non-null table.
                    if (table == null)
                    {
                        table = new CTurboDataTable(STR_DB_TABLE_TANK);
                        dataset.addTable(table);
                    }

                    // The data set is written back to the same pathname it was read from, and only
                    // when saveDataRow returns true; otherwise nothing is written.
                    if (l_dlg.saveDataRow(table))
                    {
                        dataset.saveXml(pathname);
                    }
                }
            }
            catch (IOException e)
            {
                ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(e.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
            }

            // Returns the dialog result, whether or not saveDataRow succeeded and the file was
            // written.
            return result;
        }


        //------------------------------------------------------------

        public static CSimpleEditActionResult DB_Gas_Load(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // As in DB_Tank_Load, a missing or empty Gas table and a caught IOException leave this
            // true.
            bool result = true;

            //---
            //---create old gas-dependent objects
            //---extract and assign old data

            CObject5006_200 objectData = new CObject5006_200();

            int j = 0;
            // a_params is read with the single cursor j: container values first, then one int
            // entry, then the medium values; each extract call advances j past the entries it
            // consumes.
            objectData.container.extractData( a_params, ref j);

            // The entry right after the container data holds the index; for example, if container
            // data use entries 0 to 9, idx comes from entry 10 and medium data start at 11.
            int idx = a_params[j].intValue;

           ++j;
            // idx comes from a_params and selects which medium object of objectData receives the
            // extracted and later updated values.
            CMedium gas = objectData.getMedium(idx);
            // The extracted values stay in gas for every field the dialog below does not
            // overwrite.
            gas.ExtractData(a_params, ref j);

            //---
            //---assign dlg object

            CMediumDataWindow l_dlg = new CMediumDataWindow(a_applicationInfo);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;

            l_dlg.Title = CStaticLanguage.rm.getString("strCMediumDataLoadTitle");
            // Unlike DB_Gas_Save, the dialog gets no field values from gas; it receives the Gas
            // table as dataTable instead.
            l_dlg.isLoadingData = true;
            //---
            //---load CQ data

            try
            {
                string pathname = getPathnameDB(a_applicationInfo);
                CTurboDataSet dataset = new CTurboDataSet();
                dataset.readXml(pathname);
                // getTable returns null when the file has no Gas table, which the check below
                // handles like an empty table.
                l_dlg.dataTable = dataset.getTable(STR_DB_TABLE_GAS);

                //---

                if ((l_dlg.dataTable != null) && (l_dlg.dataTable.getRowCount() > 0))
                {
                    result = l_dlg.ShowDialog().Value;

                    if (result)
                    {
                        // Only these seven gas fields are replaced from the accepted dialog row;
                        // everything else in gas keeps its extracted value.
                        gas.gasName         =  l_dlg.displayName    ;
                        gas.rPressure       =  l_dlg.tankPressure   ;
                        gas.RRho_FL         =  l_dlg.liquidDensity  ;
                        gas.RRho_FL_mix     =  l_dlg.mixingDensity  ;
                        gas.RRho_GN         =  l_dlg.gasDensity     ;
                        gas.RRho_GB         =  l_dlg.tankGasDensity ;
                        gas.RRho_GL         =  l_dlg.lineGasDensity ;

                        // The cursor restarts at 0 because the write-back walks the same layout as
                        // the extraction: container entries first, then the medium data through
                        // objectData.
                        j = 0;
                        objectData.container.updateData(a_params, ref j);
                        objectData.updateMediumData(a_params, ref j);
                                       // The entry following the one updateMediumData leaves j at
                                       // receives gas.RRho_GN as a double, so the list must hold
                                       // at least one more entry past that point.
                                       a_params[j].doubleValue  =  gas.RRho_GN  ; ++j;
                    }
                }
                else
                {
                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
                }
            }
            catch (IOException e)
            {
                ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(e.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
            }

            // The returned value is false only when the dialog was opened and not accepted.
            return result;
        }


        //------------------------------------------------------------

        public static CSimpleEditActionResult DB_Gas_Save(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // The language is set before the medium window is created and titled.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);


            //---
            //---assign dlg object

            CMediumDataWindow l_dlg = new CMediumDataWindow(a_applicationInfo);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;

            l_dlg.Title = CStaticLanguage.rm.getString("strCMediumDataSaveTitle");
            // The window is in save mode; its fields are prefilled from the extracted medium below
            // rather than from a dataTable.
            l_dlg.isLoadingData = false;

            //---
            //---create and extract current gas-dependent objects
            //---assign current data

            CObject5006_200 objectData = new CObject5006_200();

            // Same extraction layout as DB_Gas_Load, done before the dialog so the medium's
            // current values can prefill its fields.
            int j = 0;
            objectData.container.extractData(a_params, ref j);
            int idx = a_params[j].intValue;
            ++j;
            CMedium gas = objectData.getMedium(idx);
            gas.ExtractData( a_params, ref j);
            
            l_dlg.nameID            =  gas.gasName          ;
            // nameID and displayName both start as the medium's gasName.
            l_dlg.displayName       =  l_dlg.nameID         ;
            
            // manufacturerID is always the literal "Standard", independent of the medium data in
            // a_params.
            l_dlg.manufacturerID    =  "Standard";
            l_dlg.tankPressure      =  gas.rPressure        ;
            l_dlg.liquidDensity     =  gas.RRho_FL          ;
            l_dlg.mixingDensity     =  gas.RRho_FL_mix      ;
            l_dlg.gasDensity        =  gas.RRho_GN          ;
            l_dlg.tankGasDensity    =  gas.RRho_GB          ;
            l_dlg.lineGasDensity    =  gas.RRho_GL          ;

            //---
            //---save CQ data

            bool result = true;

            try
            {
                string pathname = getPathnameDB(a_applicationInfo);
                CTurboDataSet dataset = new CTurboDataSet();
                dataset.readXml(pathname);

                // As in DB_Tank_Save, the file is read before the dialog, so an IOException skips
                // the dialog and result stays true.
                result = l_dlg.ShowDialog().Value;
                //---

                if (result)
                {
                    // The Gas table is created and added when absent, so saving into a file
                    // without one still succeeds.
                    CTurboDataTable table = dataset.getTable(STR_DB_TABLE_GAS);
                    if (table == null)
                    {
                        table = new CTurboDataTable(STR_DB_TABLE_GAS);
                        dataset.addTable(table);
                    }

                    // The file is written back only when saveDataRow returns true.
                    if (l_dlg.saveDataRow(table))
                    {
                        dataset.saveXml(pathname);
                    }

                    //---
                }
            }
            catch (IOException e)
            {
                ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(e.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
            }

            // Returns the dialog result; a false saveDataRow does not change it.
            return result;
        }


        //------------------------------------------------------------

        public static CSimpleEditActionResult DB_Gas_Load_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            bool result = true;

            //---
            //---create old gas-dependent objects
            //---extract and assign old data

            CObject5006_300 objectData = new CObject5006_300();

            // Same flow as DB_Gas_Load, but the parameter layout follows CObject5006_300's
            // container extractData and CMedium300's ExtractData.
            int j = 0;
            objectData.container.extractData(a_params, ref j);

            int idx = a_params[j].intValue;

            ++j;
            // getMedium300 selects the medium by the index read from the entry after the container
            // data.
            CMedium300 gas = objectData.getMedium300(idx);
            gas.ExtractData(a_params, ref j);

            //---
            //---assign dlg object

            CMediumDataWindow l_dlg = new CMediumDataWindow(a_applicationInfo);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;

            l_dlg.Title = CStaticLanguage.rm.getString("strCMediumDataLoadTitle");
            l_dlg.isLoadingData = true;
            //---
            //---load CQ data

            try
            {
                string pathname = getPathnameDB(a_applicationInfo);
                CTurboDataSet dataset = new CTurboDataSet();
                dataset.readXml(pathname);
                l_dlg.dataTable = dataset.getTable(STR_DB_TABLE_GAS);

                //---

                if ((l_dlg.dataTable != null) && (l_dlg.dataTable.getRowCount() > 0))
                {
                    result = l_dlg.ShowDialog().Value;

                    if (result)
                    {
                        gas.gasName         = l_dlg.displayName;
                        gas.rPressure       = l_dlg.tankPressure;
                        gas.RRho_FL         = l_dlg.liquidDensity;
                        gas.RRho_FL_mix     = l_dlg.mixingDensity;
                        gas.RRho_GN         = l_dlg.gasDensity;
                        gas.RRho_GB         = l_dlg.tankGasDensity;
                        gas.RRho_GL         = l_dlg.lineGasDensity;

                        // Same write-back order as DB_Gas_Load: container data, medium data, then
                        // gas.RRho_GN in the next entry.
                        j = 0;
                        objectData.container.updateData(a_params, ref j);
                        objectData.updateMediumData(a_params, ref j);
                        a_params[j].doubleValue = gas.RRho_GN; ++j;
                    }
                }
                else
                {
                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
                }
            }
            catch (IOException e)
            {
                ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(e.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
            }

            // True unless the dialog was shown and not accepted.
            return result;
        }


        //------------------------------------------------------------

        public static CSimpleEditActionResult DB_Gas_Save_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);


            //---
            //---assign dlg object

            CMediumDataWindow l_dlg = new CMediumDataWindow(a_applicationInfo);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;

            l_dlg.Title = CStaticLanguage.rm.getString("strCMediumDataSaveTitle");
            l_dlg.isLoadingData = false;

            //---
            //---create and extract current gas-dependent objects
            //---assign current data

            CObject5006_300 objectData = new CObject5006_300();

            // Prefills with the CObject5006_300 layout; dialog fields and the Gas table are the
            // same as in DB_Gas_Save.
            int j = 0;
            objectData.container.extractData(a_params, ref j);
            int idx = a_params[j].intValue;
            ++j;
            CMedium300 gas = objectData.getMedium300(idx);
            gas.ExtractData(a_params, ref j);

            l_dlg.nameID = gas.gasName;
            l_dlg.displayName = l_dlg.nameID;

            // The manufacturer is fixed to "Standard" here as well.
            l_dlg.manufacturerID = "Standard";
            l_dlg.tankPressure = gas.rPressure;
            l_dlg.liquidDensity = gas.RRho_FL;
            l_dlg.mixingDensity = gas.RRho_FL_mix;
            l_dlg.gasDensity = gas.RRho_GN;
            l_dlg.tankGasDensity = gas.RRho_GB;
            l_dlg.lineGasDensity = gas.RRho_GL;

            //---
            //---save CQ data

            bool result = true;

            try
            {
                string pathname = getPathnameDB(a_applicationInfo);
                CTurboDataSet dataset = new CTurboDataSet();
                dataset.readXml(pathname);

                // The file is read before ShowDialog, so an IOException during reading skips the
                // dialog.
                result = l_dlg.ShowDialog().Value;
                //---

                if (result)
                {
                    CTurboDataTable table = dataset.getTable(STR_DB_TABLE_GAS);
                    if (table == null)
                    {
                        table = new CTurboDataTable(STR_DB_TABLE_GAS);
                        dataset.addTable(table);
                    }

                    // The file is written only when saveDataRow reports success.
                    if (l_dlg.saveDataRow(table))
                    {
                        dataset.saveXml(pathname);
                    }

                    //---
                }
            }
            catch (IOException e)
            {
                ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(e.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
            }

            // Returns the dialog result, not the outcome of saveDataRow.
            return result;
        }


        //------------------------------------------------------------

        public static CSimpleEditActionResult DB_Gas_Load_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            bool result = true;

            //---
            //---create old gas-dependent objects
            //---extract and assign old data

            CObject5006_310 objectData = new CObject5006_310();

            // The layout is that of CObject5006_310; the dialog and the Gas table are shared with
            // the other gas actions.
            int j = 0;
            objectData.container.extractData(a_params, ref j);

            int idx = a_params[j].intValue;

            ++j;
            // getMedium310 selects the medium whose fields the accepted dialog row will replace.
            CMedium310 gas = objectData.getMedium310(idx);
            gas.ExtractData(a_params, ref j);

            //---
            //---assign dlg object

            CMediumDataWindow l_dlg = new CMediumDataWindow(a_applicationInfo);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;

            l_dlg.Title = CStaticLanguage.rm.getString("strCMediumDataLoadTitle");
            l_dlg.isLoadingData = true;
            //---
            //---load CQ data

            try
            {
                string pathname = getPathnameDB(a_applicationInfo);
                CTurboDataSet dataset = new CTurboDataSet();
                dataset.readXml(pathname);
                l_dlg.dataTable = dataset.getTable(STR_DB_TABLE_GAS);

                //---

                if ((l_dlg.dataTable != null) && (l_dlg.dataTable.getRowCount() > 0))
                {
                    // Accepting the dialog triggers the write-back below; cancelling leaves
                    // a_params unchanged and makes the result false.
                    result = l_dlg.ShowDialog().Value;

                    if (result)
                    {
                        gas.gasName = l_dlg.displayName;
                        gas.rPressure = l_dlg.tankPressure;
                        gas.RRho_FL = l_dlg.liquidDensity;
                        gas.RRho_FL_mix = l_dlg.mixingDensity;
                        gas.RRho_GN = l_dlg.gasDensity;
                        gas.RRho_GB = l_dlg.tankGasDensity;
                        gas.RRho_GL = l_dlg.lineGasDensity;

                        // Write-back restarts at entry 0 with the CObject5006_310 layout, then
                        // stores gas.RRho_GN in the entry after the medium data.
                        j = 0;
                        objectData.container.updateData(a_params, ref j);
                        objectData.updateMediumData(a_params, ref j);
                        a_params[j].doubleValue = gas.RRho_GN; ++j;
                    }
                }
                else
                {
                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
                }
            }
            catch (IOException e)
            {
                ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(e.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
            }

            // True unless the dialog was shown and not accepted.
            return result;
        }


        //------------------------------------------------------------

        public static CSimpleEditActionResult FillLevelTable(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);


            //---
            //---create current gas-dependent objects
            //---assign current data

            CObject5006_200 objectData = new CObject5006_200();

            // Extraction matches the gas actions, but nothing is written back to a_params
            // afterwards.
            int j = 0;
            objectData.container.extractData(a_params, ref j);
            int idx = a_params[j].intValue;
            ++j;

            CMedium gas = objectData.getMedium(idx);
            gas.ExtractData(a_params, ref j);

            // The window receives the container, the selected medium and the container's Hmark as
            // its third argument.
            CFillLevelTableWindow l_dlg = new CFillLevelTableWindow(objectData.container, gas, objectData.container.Hmark);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;
            // The closing result is discarded and the action returns true regardless of how the
            // window was closed.
            _ = l_dlg.ShowDialog().Value;


            return true;
        }


        /// <summary>
        /// Unlike FillLevelTable, the window gets container300 while Hmark is still read from
        /// container, and containerHs is set after construction.
        /// </summary>
        public static CSimpleEditActionResult FillLevelTable_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);


            //---
            //---create current gas-dependent objects
            //---assign current data

            CObject5006_300 objectData = new CObject5006_300();

            int j = 0;
            objectData.container.extractData(a_params, ref j);
            int idx = a_params[j].intValue;
            ++j;

            // The cast throws InvalidCastException if getMedium returns an object that is not a
            // CMedium300.
            CMedium300 gas = (CMedium300) objectData.getMedium(idx);
            gas.ExtractData(a_params, ref j);

            CFillLevelTableWindow l_dlg = new CFillLevelTableWindow(objectData.container300, gas, objectData.container.Hmark);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;
            // containerHs must be assigned before ShowDialog, because ShowDialog blocks until the
            // window is closed.
            l_dlg.containerHs = objectData.container300.Hs;
            _ = l_dlg.ShowDialog().Value;


            // Always true; no value in a_params is changed.
            return true;
        }


        /// <summary>
        /// Same as FillLevelTable_300 apart from the object type and the choice of the height
        /// passed as the third window argument.
        /// </summary>
        public static CSimpleEditActionResult FillLevelTable_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);


            //---
            //---create current gas-dependent objects
            //---assign current data

            CObject5006_310 objectData = new CObject5006_310();

            int j = 0;
            objectData.container.extractData(a_params, ref j);
            int idx = a_params[j].intValue;
            ++j;

            CMedium300 gas = (CMedium300) objectData.getMedium(idx);
            gas.ExtractData(a_params, ref j);

            // Hmark starts as the container's value and is replaced below for containers where
            // IsMCN is false.
            double Hmark = objectData.container.Hmark;

            if (!objectData.container.IsMCN())
            {
                // The reference height of the selected medium index takes the place of Hmark; for
                // idx 2 the window receives getReferenceHeight(2).
                Hmark = objectData.getReferenceHeight(idx);
            }

            CFillLevelTableWindow l_dlg = new CFillLevelTableWindow(objectData.container300, gas, Hmark);
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;
            // Set before ShowDialog for the same reason as in FillLevelTable_300.
            l_dlg.containerHs = objectData.container300.Hs;
            _ = l_dlg.ShowDialog().Value;


            // Always true, whatever the dialog returned.
            return true;
        }
    }

    //---------------------------------------------------------------
}
