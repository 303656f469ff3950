/*
 * Holds typed tables (language, version, static, directory, separator, device tree and reset, plus
 * any tables named "_IncludeIn…"), copies them between this object and a CTurboDataSet read from
 * or written to XML, and resolves links to text. Loads build the language table first, pass it to
 * each other table and load the version table last. Saves set lstring.language to 1 and write the
 * language table last. The resolve overloads reduce parameter lists, function strings and linked
 * strings to a CLink, which resolveStaticLink follows until resolveStaticParameterLink reads a
 * parameter column from the given CVersionTableSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    public class CTroDatabase : CTroDBObject
    {
        /// <summary>
        /// Returns the instance itself, since the database is its own root object.
        /// </summary>
        public override CTroDatabase database
        {
            get
            {
                return this;
            }
        }

        public bool saveWithHex
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by the table name without its first character, so a data-set table
        /// "_IncludeInAlpha" is stored under "IncludeInAlpha". It is rebuilt from scratch on each
        /// load and written back on every save, after the version table.
        /// </summary>
        public Dictionary<string, CIncludeInConfigTable> IncludeInConfigs { get; private set; } = new Dictionary<string, CIncludeInConfigTable>();

        /// <summary>
        /// Replaced by a new instance on every load, so a reference taken before a load still
        /// points at the old language table; the other table properties keep their objects.
        /// </summary>
        public CLanguageTable _LANGUAGE { get; private set; }

        /// <summary>
        /// Non-null only during a load: loadFrom or createDeepCopyClone assign it, and
        /// loadFromInternalDS sets it back to null at the end. Saves write into data sets that are
        /// passed in or created there.
        /// </summary>
        public CTurboDataSet dataSet { get; private set; }


        /// <summary>
        /// Gives each table property an object owned by this database. The get-only ones, such as
        /// _STATIC and _VERSION, can only be assigned here, so every later load refills these same
        /// objects; _LANGUAGE alone is swapped for a new one.
        /// </summary>
        public CTroDatabase()
        {
            _LANGUAGE = new CLanguageTable(this);

            _VERSION = new CVersionTable(this);

            _STATIC = new CStaticTable(this);

            _DIRECTORY = new CDirectoryTable(this);

            _SEPARATOR = new CSeparatorTable(this);

            _DEV_TREE = new CDevTreeTable(this);

            _RESET = new CResetTable(this);
        }

        /// <summary>
        /// Copies through a save-and-load round trip. Every table is saved into a fresh in-memory
        /// data set with a_bExplain false, and a new database loads from it, so the clone's tables
        /// are separate objects filled from the saved data rather than shared references.
        /// </summary>
        public CTroDatabase createDeepCopyClone()
        {
            CTurboDataSet ds = new CTurboDataSet();
            // This overload leaves the language table's external file name as it is, unlike the
            // file-name overloads.
            saveTo(ds, false);

            CTroDatabase db = new CTroDatabase();
            db.dataSet = ds;
            db.loadFromInternalDS(null);

            return db;
        }

        /// <summary>
        /// Load the database from a given file.
        /// The database will be completely overwritten.
        /// </summary>
        /// <param name="a_strFilename">The filename, where the database shall be loaded from.</param>
        public void loadFrom(string a_strFilename)
        {
            // A fresh data set for each call means nothing from an earlier file survives;
            // loadFromInternalDS releases it again at the end.
            dataSet = new CTurboDataSet();

            UInt32 uiTick = (UInt32)Environment.TickCount;
            dataSet.readXml(a_strFilename);
            // The file name doubles as the language table's external file name hint.
            loadFromInternalDS(a_strFilename);
        }

        /// <summary>
        /// Requires dataSet to be filled, and the order matters. The language table is loaded first
        /// because each later loadFrom receives it, the _IncludeIn tables are rebuilt next, and the
        /// version table comes last. The method then drops the data set, so any table that reads it
        /// must run before that.
        /// </summary>
        private void loadFromInternalDS(string a_strLanguageHintFileName)
        {
            UInt32 uiTick = (UInt32)Environment.TickCount;
            // Unlike the other tables, which are reloaded in place, the language table is rebuilt,
            // and it is loaded with null for both the language table and the table name.
            _LANGUAGE = new CLanguageTable(this);
            _LANGUAGE.setExternalFileName(a_strLanguageHintFileName);
            _LANGUAGE.loadFrom(this.dataSet, null, null);

            _STATIC.loadFrom(this.dataSet, _LANGUAGE, null);

            _DIRECTORY.loadFrom(this.dataSet, _LANGUAGE, null);

            _SEPARATOR.loadFrom(this.dataSet, _LANGUAGE, null);

            _DEV_TREE.loadFrom(this.dataSet, _LANGUAGE, null);
            _RESET.loadFrom(this.dataSet, _LANGUAGE, null);

            // Cleared first so that a second load neither keeps stale entries nor makes
            // Dictionary.Add throw on a key that is already present.
            this.IncludeInConfigs.Clear();

            // Names are collected into an array before any table is read. Every table whose name
            // starts with "_IncludeIn" is picked up, however many there are, including none.
            var includeInTables = this.dataSet.tables
                .Where(t => t.name.StartsWith("_IncludeIn"))
                .Select(t => t.name)
                .ToArray();

            foreach(var includeInTableName in includeInTables)
            {
                // Each include-in table gets the name of its own data-set table as the third
                // argument, where the fixed tables pass null.
                var includeInTable = new CIncludeInConfigTable(this);
                includeInTable.loadFrom(this.dataSet, _LANGUAGE, includeInTableName);
                this.IncludeInConfigs.Add(includeInTableName.Substring(1), includeInTable);
            }

            uiTick = (UInt32)Environment.TickCount;
            _VERSION.loadFrom(this.dataSet, _LANGUAGE, null);

            // Releasing the parsed data set and forcing a full collection frees its memory once
            // the tables hold the content; dataSet is null from here on.
            dataSet = null;
            GC.Collect();
        }

        /// <summary>
        /// Sets the external language file name to null and runs a full save into a data set that
        /// is then dropped, so the only lasting effects are those the tables' save calls have on
        /// this object's state.
        /// </summary>
        public void saveTo()
        {
            _LANGUAGE.setExternalFileName(null);

            CTurboDataSet ds = new CTurboDataSet();
            saveTo(ds, false);
        }

        /// <summary>
        /// With a file name, writes the whole data set to it and then a second file that holds just
        /// the _VERSION and _STATIC tables. With null, the tables are still saved into memory and
        /// no file is written.
        /// </summary>
        public void saveTo(string a_strFilename, bool a_bExplain)
        {
            _LANGUAGE.setExternalFileName(a_strFilename);

            CTurboDataSet ds = new CTurboDataSet();
            saveTo(ds, a_bExplain);

            if (a_strFilename != null)
            {
                ds.saveXml(a_strFilename);


                // The companion data set is named "_VERSION" and receives the two tables taken
                // from the full data set that was just written.
                CTurboDataSet versionTableSet = new CTurboDataSet("_VERSION");
                CTurboDataTable verTable = ds.getTable("_VERSION");
                versionTableSet.addTable(verTable);

                CTurboDataTable staticTable = ds.getTable("_STATIC");
                versionTableSet.addTable(staticTable);

                // The companion path replaces the extension: "data.xml" becomes "data", then
                // "data_version.xml".
                string strVerFilename = a_strFilename.Substring(0, a_strFilename.LastIndexOf("."));
                strVerFilename  = strVerFilename + "_version.xml";
                versionTableSet.saveXml(strVerFilename);
            }
        }

        /// <summary>
        /// Saves the tables in a fixed order into a_ds with the global lstring.language set to 1,
        /// and restores the caller's index at the end. An exception from any table's saveTo skips
        /// that restore and leaves the index at 1.
        /// </summary>
        public void saveTo(CTurboDataSet a_ds, bool a_bExplain)
        {
            int iSavedLanguageIndex = lstring.language;
            lstring.language = 1;

            // Runs before any table writes; the language table's own save comes last.
            _LANGUAGE.newSave();

            a_ds.name = (string)_STATIC.name;

            _STATIC.saveTo(a_ds, _LANGUAGE, a_bExplain);

            _DIRECTORY.saveTo(a_ds, _LANGUAGE, a_bExplain);

            _SEPARATOR.saveTo(a_ds, _LANGUAGE, a_bExplain);

            _DEV_TREE.saveTo(a_ds, _LANGUAGE, a_bExplain);

            _RESET.saveTo(a_ds, _LANGUAGE, a_bExplain);

            _VERSION.saveTo(a_ds, _LANGUAGE, a_bExplain);

            // Include-in tables are written after the version table, in the dictionary's
            // enumeration order.
            foreach(var includeInTable in this.IncludeInConfigs.Values)
            {
                includeInTable.saveTo(a_ds, _LANGUAGE, a_bExplain);
            }

            // Passes null instead of a language table, since this is the language table itself.
            _LANGUAGE.saveTo(a_ds, null, a_bExplain);
            lstring.language = iSavedLanguageIndex;
        }

        public CStaticTable _STATIC { get; }

        public CVersionTable _VERSION { get; }

        public CDirectoryTable _DIRECTORY { get; }

        public CSeparatorTable _SEPARATOR { get; }

        public CDevTreeTable _DEV_TREE { get; }

        public CResetTable _RESET { get; }

        /// <summary>
        /// Exception throwing Settings for resolveToLString and resolveToString
        /// </summary>
        public enum ExceptionSettings
        {
            /// <summary>
            /// doesn't throw exceptions
            /// </summary>
            dontThrow = 0,

            /// <summary>
            /// throw exception only when link can't be resolved but the link is correct
            /// </summary>
            throwOnInvalidLink = 1,

            /// <summary>
            /// thow exceptions always
            /// </summary>
            throwAllwaysIfNotResolvable = 2
        }

        /// <summary>
        /// Focus settings for resolveToLString
        /// </summary>
        public enum ResolveFocus
        {
            /// <summary>
            /// Normal resolve
            /// </summary>
            Normal,

            /// <summary>
            /// resolve with device prerequisites
            /// if the device has an own language string or link use the device-informations
            /// else compute an language string
            /// </summary>
            Device
        };

        //Function - Accessors

        public lstring resolveToLString(CVersionTableSet a_vts, CFunctionParameterListLinkedString a_FunctionParameterListLinkedString,
            IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            // A function parameter list can't become text. throwAllwaysIfNotResolvable throws at
            // once, throwOnInvalidLink resolves each parameter only so that a broken link inside
            // raises its exception, and every non-throwing path returns null. Any other value is
            // passed on to the CFunctionLinkedString overload.
            if (a_FunctionParameterListLinkedString.isFunctionParameterList)
            {
                if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
                {
                    throw new NotSupportedException("Verweis konnte nicht in einen Text aufgelöst werden. (Funktionsaufrufparameterliste hier nicht erlaubt)");
                }

                if (a_throwException == ExceptionSettings.throwOnInvalidLink)
                {
                    foreach(var paramter in a_FunctionParameterListLinkedString.functionParameterList.parameters)
                    {
                        // The result is discarded; the call exists only for the exceptions it may
                        // raise.
                        resolveToLString(a_vts, paramter, a_Caller, a_throwException, a_resolveFocus);
                    }
                }

                return null;
            }


            return resolveToLString(a_vts, a_FunctionParameterListLinkedString.functionLinkedString, a_Caller, a_throwException, a_resolveFocus);
        }

        [Obsolete]
        public lstring resolveToLString(CVersionTableSet a_vts, CFunctionParameterListLinkedString a_FunctionParameterListLinkedString, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            // The obsolete bool form maps true to throwAllwaysIfNotResolvable and false to
            // dontThrow, so throwOnInvalidLink can't be reached from it.
            return resolveToLString(a_vts, a_FunctionParameterListLinkedString, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }

        /// <summary>
        /// Takes the same path as the lstring overload above but ends in the string overloads,
        /// which also reject multilingual text.
        /// </summary>
        public string resolveToString(CVersionTableSet a_vts, CFunctionParameterListLinkedString a_FunctionParameterListLinkedString, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            if (a_FunctionParameterListLinkedString.isFunctionParameterList)
            {
                if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
                {
                    throw new NotSupportedException("Verweis konnte nicht in einen Text aufgelöst werden. (Funktionsaufrufparameterliste hier nicht erlaubt)");
                }

                if (a_throwException == ExceptionSettings.throwOnInvalidLink)
                {
                    foreach (var paramter in a_FunctionParameterListLinkedString.functionParameterList.parameters)
                    {
                        resolveToString(a_vts, paramter, a_Caller, a_throwException, a_resolveFocus);
                    }
                }

                return null;
            }


            return resolveToString(a_vts, a_FunctionParameterListLinkedString.functionLinkedString, a_Caller, a_throwException, a_resolveFocus);
        }

        [Obsolete]
        public string resolveToString(CVersionTableSet a_vts, CFunctionParameterListLinkedString a_FunctionParameterListLinkedString, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            return resolveToString(a_vts, a_FunctionParameterListLinkedString, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }




        /// <summary>
        /// A function call can't become text either. Under throwOnInvalidLink, every parameter of
        /// every parameter list is resolved only to surface invalid links, and then null is
        /// returned. A plain linked string goes on to the CLinkedString overload.
        /// </summary>
        public lstring resolveToLString(CVersionTableSet a_vts, CFunctionLinkedString a_FunctionLinkedString, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            if (a_FunctionLinkedString.isFunction)
            {
                if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
                {
                    throw new NotSupportedException("Verweis konnte nicht in einen Text aufgelöst werden. (Funktionsaufruf hier nicht erlaubt)");
                }

                if (a_throwException == ExceptionSettings.throwOnInvalidLink)
                {
                    foreach (var list in a_FunctionLinkedString.function.parameterLists)
                    {
                        foreach (var paramter in list.parameters)
                        {
                            resolveToLString(a_vts, paramter, a_Caller, a_throwException, a_resolveFocus);
                        }
                    }
                }

                return null;
            }


            return resolveToLString(a_vts, a_FunctionLinkedString.linkedString, a_Caller, a_throwException, a_resolveFocus);
        }

        [Obsolete]
        public lstring resolveToLString(CVersionTableSet a_vts, CFunctionLinkedString a_FunctionLinkedString, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            return resolveToLString(a_vts, a_FunctionLinkedString, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }

        public string resolveToString(CVersionTableSet a_vts, CFunctionLinkedString a_FunctionLinkedString, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            if (a_FunctionLinkedString.isFunction)
            {
                if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
                {
                    throw new NotSupportedException("Verweis konnte nicht in einen Text aufgelöst werden. (Funktionsaufruf hier nicht erlaubt)");
                }

                if (a_throwException == ExceptionSettings.throwOnInvalidLink)
                {
                    foreach (var list in a_FunctionLinkedString.function.parameterLists)
                    {
                        foreach (var paramter in list.parameters)
                        {
                            resolveToString(a_vts, paramter, a_Caller, a_throwException, a_resolveFocus);
                        }
                    }
                }

                return null;
            }


            return resolveToString(a_vts, a_FunctionLinkedString.linkedString, a_Caller, a_throwException, a_resolveFocus);
        }

        [Obsolete]
        public string resolveToString(CVersionTableSet a_vts, CFunctionLinkedString a_FunctionLinkedString, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            return resolveToString(a_vts, a_FunctionLinkedString, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }




        /// <summary>
        /// Follows a link through the CLink overload. A direct lstring is returned unchanged,
        /// whether invariant or multilingual, and is never checked against the exception setting.
        /// </summary>
        public lstring resolveToLString(CVersionTableSet a_vts, CLinkedString a_LinkedString, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            if (a_LinkedString.isLink)
            {
                return resolveToLString(a_vts, a_LinkedString.link, a_Caller, a_throwException, a_resolveFocus);
            }

            return (a_LinkedString.lstring);
        }

        [Obsolete]
        public lstring resolveToLString(CVersionTableSet a_vts, CLinkedString a_LinkedString, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            return resolveToLString(a_vts, a_LinkedString, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }

        /// <summary>
        /// Direct text counts only when it is invariant, and it is read with getString(0).
        /// Multilingual text returns null, and it throws only under throwAllwaysIfNotResolvable.
        /// </summary>
        public string resolveToString(CVersionTableSet a_vts, CLinkedString a_LinkedString, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            if (a_LinkedString.isLink)
            {
                return resolveToString(a_vts, a_LinkedString.link, a_Caller, a_throwException, a_resolveFocus);
            }

            if (a_LinkedString.lstring.isInvariant)
                return a_LinkedString.lstring.getString(0);

            if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
            {
                throw new NotSupportedException("Verweis konnte nicht in einen Text aufgelöst werden.");
            }

            return null;
        }

        [Obsolete]
        public string resolveToString(CVersionTableSet a_vts, CLinkedString a_LinkedString, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            return resolveToString(a_vts, a_LinkedString, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }



        /// <summary>
        /// Interprets whatever resolveStaticLink returns. An lstring is returned as is, and a plain
        /// string, such as the "ID" column, is wrapped in a new lstring. Anything else, such as an
        /// unresolved CLink, a function, a parameter list or null, becomes null, or an exception
        /// under throwAllwaysIfNotResolvable only.
        /// </summary>
        public lstring resolveToLString(CVersionTableSet a_vts, CLink a_Link, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            object objTemp = resolveStaticLink(a_vts, a_Link, a_Caller, a_throwException, a_resolveFocus);

            if (objTemp is lstring)
            {
                return (lstring)objTemp;
            }
            else if (objTemp is string)
            {
                // The wrapper belongs to the language table of the link's parent database, which
                // need not be this one, and holds the text at index 0 with Source.Other.
                lstring strTemp = new lstring(a_Link.parent._LANGUAGE, lstring.Source.Other);
                strTemp.setString(objTemp.ToString(), 0);

                return (strTemp);
            }

            if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
            {
                throw new NotSupportedException("Verweis konnte nicht in einen Text aufgelöst werden.");
            }

            return null;
        }

        [Obsolete]
        public lstring resolveToLString(CVersionTableSet a_vts, CLink a_Link, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            return resolveToLString(a_vts, a_Link, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }

        /// <summary>
        /// Works like the lstring overload, but an lstring result is accepted only when it is
        /// invariant and is converted with the explicit string cast; a plain string is returned
        /// through ToString.
        /// </summary>
        public string resolveToString(CVersionTableSet a_vts, CLink a_Link, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            object objTemp = resolveStaticLink(a_vts, a_Link, a_Caller, a_throwException, a_resolveFocus);

            if (objTemp is lstring)
            {
                // Multilingual text can't be returned as one string, so the result is null, or an
                // exception under throwAllwaysIfNotResolvable.
                if (!((lstring)objTemp).isInvariant)
                {
                    if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
                    {
                        throw new NotSupportedException("Es wurde ein mehrspachiger Text gefunden bei einem Verweis, wo nur direkte Textangaben erlaubt sind.");
                    }

                    return null;
                }

                return (string)((lstring)objTemp);
            }
            else if (objTemp is string)
            {
                return (objTemp.ToString());
            }

            if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
            {
                throw new NotSupportedException("Verweis konnte nicht in einen Text aufgelöst werden.");
            }

            return null;
        }

        [Obsolete]
        public string resolveToString(CVersionTableSet a_vts, CLink a_Link, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            return resolveToString(a_vts, a_Link, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }



        [Obsolete]
        public object resolveStaticLink(CVersionTableSet a_vts, CLink a_Link, IParameter a_Caller, bool a_bThrowException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            return resolveStaticLink(a_vts, a_Link, a_Caller, a_bThrowException ? ExceptionSettings.throwAllwaysIfNotResolvable : ExceptionSettings.dontThrow, a_resolveFocus);
        }

        /// <summary>
        /// Works on newLink, which is built from a_Link, so the target and ID rewrites below leave
        /// a_Link's own fields untouched. The loop turns TREE links, and VERSION values that hold a
        /// link, into a new link and goes round again; every other case returns. The result can be
        /// an lstring, a string, a function, a function parameter list, the CLink when it can't be
        /// taken further, or null.
        /// </summary>
        public object resolveStaticLink(CVersionTableSet a_vts, CLink a_Link, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            CLink newLink = new CLink(a_Link);

            for (; ; )
            {
                switch (newLink.target)
                {
                    case CLink.TARGET.CALLER:
                        // Without a caller, the link is handed back as a CLink, which the text
                        // overloads treat as unresolved.
                        if (a_Caller == null)
                        {
                            return newLink;
                        }

                        // The caller's ID replaces the linked ID. An object-parameter caller
                        // becomes a plain PARAMETER target. Any other caller gets LOCAL_PARAMETER,
                        // which resolveStaticParameterLink rejects with null or, under
                        // throwAllwaysIfNotResolvable, an exception.
                        newLink.linkedID = a_Caller.id;

                        if (a_Caller is CAbsolutObjectParameter)
                        {
                            newLink.target = CLink.TARGET.PARAMETER;
                        }
                        else
                        {
                            newLink.target = CLink.TARGET.LOCAL_PARAMETER;
                        }

                        return resolveStaticParameterLink(a_vts, newLink, a_Caller, a_throwException, a_resolveFocus);

                    // Only an object-parameter caller can anchor a local link. Its entry ID is
                    // ORed into the linked ID, for example 0x00000012 | 0x00340000 = 0x00340012,
                    // and the result is looked up as a parameter. Any other caller, null included,
                    // gets the link back unchanged.
                    case CLink.TARGET.LOCAL_PARAMETER:
                        if (a_Caller is CAbsolutObjectParameter)
                        {
                            CAbsolutObjectParameter localParameter = (CAbsolutObjectParameter)a_Caller;
                            newLink.linkedID = newLink.linkedID | localParameter.objectParameterEntry.id;

                        }
                        else
                        {
                            return newLink;
                        }

                        newLink.target = CLink.TARGET.PARAMETER;
                        return resolveStaticParameterLink(a_vts, newLink, a_Caller, a_throwException, a_resolveFocus);

                    // Group links need an object-parameter caller to find the object ID by group
                    // and name. A failure throws under both throwing settings, not only
                    // throwAllwaysIfNotResolvable, and the found ID is ORed into the linked ID as
                    // for a local link.
                    case CLink.TARGET.GROUP_PARAMETER:
                        if (a_Caller is CAbsolutObjectParameter)
                        {
                            uint objID;
                            if (!newLink.getObjectIDFromGroupAndName((CAbsolutObjectParameter)a_Caller, out objID))
                            {
                                if (a_throwException != ExceptionSettings.dontThrow)
                                {
                                    throw new NotSupportedException("Der Verweis konnte nicht aufgelöst werden.");
                                }

                                return null;
                            }

                            newLink.linkedID = newLink.linkedID | (int)(objID);
                            newLink.target = CLink.TARGET.PARAMETER;
                            return resolveStaticParameterLink(a_vts, newLink, a_Caller, a_throwException, a_resolveFocus);

                        }

                        return newLink;

                    // Tree links must point at an existing node in the version table set's tree
                    // whose source is _PARAMETER; otherwise the result is null, or an exception
                    // under either throwing setting.
                    case CLink.TARGET.TREE:
                        if (a_vts.TREE.TREENodes.getByID(newLink.linkedID) == null)
                        {
                            if (a_throwException != ExceptionSettings.dontThrow)
                            {
                                throw new NotSupportedException("TREE-Verweis ungültig.");
                            }

                            return null;
                        }

                        if (a_vts.TREE.TREENodes.getByID(newLink.linkedID).source != CTreeNode.SOURCE._PARAMETER)
                        {
                            if (a_throwException != ExceptionSettings.dontThrow)
                            {
                                throw new NotSupportedException("TREE-Verweis bezieht sich nicht auf einen Parameter.");
                            }

                            return null;
                        }

                        // The new link is built from the parent instead of the old link, so only
                        // the PARAMETER target, the node's item ID and the column carry over;
                        // continue then sends it through the PARAMETER case.
                        newLink = new CLink(newLink.parent)
                        {
                            target = CLink.TARGET.PARAMETER,
                            linkedID = a_vts.TREE.TREENodes.getByID(newLink.linkedID).itemID,
                            column = newLink.column
                        };

                        continue;

                    case CLink.TARGET.PARAMETER:
                        return resolveStaticParameterLink(a_vts, newLink, a_Caller, a_throwException, a_resolveFocus);

                    case CLink.TARGET.VERSION:
                        // The column name is looked up in the parent database's
                        // _VERSION.otherColumns, and its index is used in a_vts.otherColumns, so
                        // both lists must share one order: a column at index 2 reads
                        // a_vts.otherColumns[2]. An unknown column throws a plain Exception under
                        // either throwing setting.
                        int iIndex = newLink.parent._VERSION.otherColumns.IndexOf(newLink.column);

                        if (iIndex < 0)
                        {
                            if (a_throwException != ExceptionSettings.dontThrow)
                            {
                                throw new Exception("Spalte " + newLink.column + " konnte in der _VERSION Tabelle nicht gefunden werden.");
                            }

                            return null;
                        }

                        CFunctionParameterListLinkedString flstring = a_vts.otherColumns[iIndex];

                        // A parameter list or function value is returned as is, and the text
                        // overloads then treat it as unresolvable.
                        if (flstring.isFunctionParameterList)
                        {
                            return flstring.functionParameterList;
                        }

                        if (flstring.functionLinkedString.isFunction)
                        {
                            return flstring.functionLinkedString.function;
                        }



                        // A version value that is itself a link is followed on the next pass, with
                        // the same caller.
                        if (flstring.functionLinkedString.linkedString.isLink)
                        {
                            newLink = new CLink(flstring.functionLinkedString.linkedString.link);
                            continue;
                        }


                        return flstring.functionLinkedString.linkedString.lstring;
                }

                // Reached only for a target that no case handles, since every case returns or
                // continues.
                if (a_throwException != ExceptionSettings.dontThrow)
                {
                    throw new NotSupportedException();
                }

                return null;
            }
        }

        /// <summary>
        /// Accepts only PARAMETER links. Any other target returns null and throws only under
        /// throwAllwaysIfNotResolvable, while an ID missing from a_vts.PARAMETER throws under
        /// either throwing setting. Once the parameter is found, the column decides what to return.
        /// For Name, Unit, ShortName, Comment and Default, a nested link is resolved again with the
        /// stored parameter as caller, so CALLER and local links inside it refer to that parameter.
        /// </summary>
        private object resolveStaticParameterLink(CVersionTableSet a_vts, CLink a_Link, IParameter a_Caller, ExceptionSettings a_throwException, CTroDatabase.ResolveFocus a_resolveFocus)
        {
            IParameter paramStored;

            if (a_Link.target != CLink.TARGET.PARAMETER)
            {
                if (a_throwException == ExceptionSettings.throwAllwaysIfNotResolvable)
                {
                    throw new Exception("Konnte Verweis auf Parameter &0x" + a_Link.linkedID.ToString("X8") + " nicht finden.");
                }

                return null;
            }

            if (a_vts.PARAMETER.parameters.ContainsKey(a_Link.linkedID))
            {
                paramStored = a_vts.PARAMETER.parameters[a_Link.linkedID];
            }
            else
            {
                if (a_throwException != ExceptionSettings.dontThrow)
                {
                    throw new Exception("Konnte Verweis auf Parameter &0x" + a_Link.linkedID.ToString("X8") + " nicht finden.");
                }

                return null;
            }

            // With no column, the link names the parameter itself rather than a text, so the CLink
            // is returned.
            if (string.IsNullOrEmpty(a_Link.column))
            {
                return a_Link;
            }

            switch (a_Link.column)
            {
                case "ID":
                    // The ID is returned as a plain string, which the lstring overload wraps in a
                    // new lstring.
                    return paramStored.id.ToString();

                case "Name":
                    // With Device focus, a non-empty device name takes precedence over the name
                    // column.
                    if (a_resolveFocus == ResolveFocus.Device && paramStored.deviceName.ToString() != "")
                    {
                        return paramStored.deviceName;
                    }

                    CFunctionLinkedString fName = paramStored.name;

                    if (fName.isFunction)
                    {
                        return fName.function;
                    }

                    if (fName.linkedString.isLink)
                    {
                        return resolveStaticLink(a_vts, fName.linkedString.link, paramStored, a_throwException, a_resolveFocus);
                    }

                    return fName.linkedString.lstring;

                case "Unit":
                    CFunctionLinkedString fUnit = paramStored.unit;

                    if (fUnit.isFunction)
                    {
                        return fUnit.function;
                    }


                    if (fUnit.linkedString.isLink)
                    {
                        return resolveStaticLink(a_vts, fUnit.linkedString.link, paramStored, a_throwException, a_resolveFocus);
                    }

                    return fUnit.linkedString.lstring;

                case "ShortName":
                    CLinkedString lShortName = paramStored.shortName;
                    if (lShortName.isLink)
                    {
                        return resolveStaticLink(a_vts, lShortName.link, paramStored, a_throwException, a_resolveFocus);
                    }

                    return lShortName.lstring;

                case "Comment":
                    CFunctionLinkedString fComment = paramStored.comment;

                    if (fComment.isFunction)
                    {
                        return fComment.function;
                    }

                    if (fComment.linkedString.isLink)
                    {
                        return resolveStaticLink(a_vts, fComment.linkedString.link, paramStored, a_throwException, a_resolveFocus);
                    }

                    return fComment.linkedString.lstring;

                case "Default":
                    CFunctionLinkedString fDefault = paramStored.Default;
                    // With Device focus, a non-empty dependency default returns the link
                    // unresolved, so the text overloads give null or throw.
                    if (a_resolveFocus == ResolveFocus.Device && paramStored.dependencyDefault.ToString() != "")
                    {
                        return a_Link;
                    }

                    if (fDefault.isFunction)
                    {
                        return fDefault.function;
                    }

                    if (fDefault.linkedString.isLink)
                    {
                        return resolveStaticLink(a_vts, fDefault.linkedString.link, paramStored, a_throwException, a_resolveFocus);
                    }

                    return fDefault.linkedString.lstring;

                // Any other column name leaves the link unresolved.
                default:
                    return a_Link;
            }
        }
    }
}
