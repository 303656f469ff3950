using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using System.Globalization;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// Stellt einen Parameter für die parametrische Steuerung des Programms bereit.
    /// </summary>
    /// <remarks>
    /// Parameter werden für die geordnete Konfiguration von Programmabläufen
    /// eingesetzt. Die strukturierte Ablage der Parameter in Bäumen
    /// erlaubt deren komfortable Bearbeitung, Visualisierung und die leichte
    /// Umschaltung von Parameter-Profilen in komplexen Programmen.
    /// <para />
    /// Ein Parameter-Objekt kann Bezug auf eine oder mehrere Arrayposistionen
    /// beziehen. Ein Parameter-Array entspricht dem Verhalten der Arrays wie
    /// man sie aus Programmiersprachen kennt, wobei ein Parameter-Array einen
    /// skalaren Wert darstellt. Diese Werte werden im selben Format
    /// konvertiert mit der selben Einheit angenommen und aktualisiert.
    /// </remarks>
    /// <child type="CBaseParameter+CArrayLinkBaseParameter" relation="ArrayLink">
    /// Objekt-Parameter für die Daten von einzelnen Array-Positionen des Vater-Objekts.
    /// </child>
    public abstract class CBaseParameter : CFunctionEnabled, IBaseParameter, ITreeItem
    {
        //iconIndex = -1 is undefined, >=0 Index to simply icon array
        private int m_nIconIndex = -1;

        //If this member is null, there is no error. otherwise it contains a string for an ErrorString column
        string m_strErrorMessage;

        /// <summary>
        /// ParameterDataSource.
        /// </summary>
        private TParameterDataSource[] m_parameterDataSource = new TParameterDataSource[1];

        protected CBaseParameterTable m_parameterTable;

        /// <summary>
        /// Zuletzt gesetzte Flags.
        /// </summary>
        private TParameterFlags m_flags;

        /// <summary>
        /// Defaultflags
        /// </summary>
        protected TParameterFlags m_defaultFlags = 0;

        /// <summary>
        /// Aktueller Baumknoten.
        /// </summary>
        private IBaseTreeNode m_currentTreeNode;

        /// <summary>
        /// The dependent parameters of this parameter are stored in this array.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int[][] directCommunicationDependentParameters { protected get; set; }

        /// <summary>
        /// Xml-table-compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TParameterFlags defaultFlags
        {
            private get { return m_defaultFlags; }
            set { m_defaultFlags = value; }
        }

        /// <summary>
        /// Contains the communication address for every database proxy, or all special strings.
        /// </summary>
        public string[] communicationColumns { protected get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public CBaseParameter(CBaseParameterTable a_parameterTable)
        {
            // The table's database is read before anything is stored, so a null table throws here
            // and leaves the parameter unbuilt. The base class field is filled first because the
            // name, comment and help getters and the flag logic all go through m_database.
            this.m_database = a_parameterTable.database;
            m_parameterTable = a_parameterTable;
        }

        public abstract bool loadDefault(bool a_bForceDefault, bool a_bCheckValid);

        public abstract void checkValid(int a_nChangedArrayIndex);

        public abstract IBaseParameter createArrayLinkParameter(int a_nArrayIndex);

        #region Event handling
        /// <summary>
        /// Raised before the value of a parameter is changed. The event handler may cancel
        /// the change. This is only invoked by the overloads of the setter that expect a new
        /// value.
        /// </summary>
        public event TBeforeParameterValueChangedDelegate beforeParameterValueChangedEvent;

        /// <summary>
        /// With no subscriber, the change is allowed. With subscribers, a single handler setting
        /// Cancel to true blocks the change.
        /// </summary>
        protected virtual bool onBeforeParameterValueChanged()
        {
            if (beforeParameterValueChangedEvent != null)
            {
                CancelEventArgs e = new CancelEventArgs(false);
                // The args start with Cancel set to false. All handlers share the same args, so a
                // later handler can undo an earlier handler's cancel.
                beforeParameterValueChangedEvent(this, e);

                return !e.Cancel;
            }

            return true;
        }

        /// <summary>
        /// Raised after the value of a parameter is changed.
        /// </summary>
        public event TParameterValueChangedDelegate parameterValueChangedEvent;
        
        protected virtual void onParameterValueChanged()
        {
            if (parameterValueChangedEvent != null)
            {
                parameterValueChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the value of a parameter has not changed.
        /// </summary>
        public event TParameterValueNotChangedDelegate parameterValueNotChangedEvent;

        protected virtual void onParameterValueNotChanged()
        {
            if (parameterValueNotChangedEvent != null)
            {
                parameterValueNotChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when a flag changed.
        /// </summary>
        public event TParameterFlagsChangedDelegate parameterFlagsChangedEvent;

        protected virtual void onParameterFlagChanged(TParameterFlags a_changedFlag)
        {
            if (parameterFlagsChangedEvent != null)
            {
                parameterFlagsChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the error message changed.
        /// </summary>
        public event TErrorMessageChangedDelegate errorMessageChangedEvent;

        protected virtual void onErrorMessageChanged()
        {
            if (errorMessageChangedEvent != null)
            {
                errorMessageChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the icon index changed.
        /// </summary>
        public event TIconIndexChangedDelegate iconIndexChangedEvent;

        protected virtual void onIconIndexChanged()
        {
            if (iconIndexChangedEvent != null)
            {
                iconIndexChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after the parameter data source is changed.
        /// </summary>
        public event EventHandler parameterSourceChanged;

        /// <summary>
        /// Raised when the parameter source is "changed" to the same value.
        /// </summary>
        public event EventHandler parameterSourceNotChanged;

        /// <summary>
        /// Source of the parameter data source.
        /// </summary>
        /// <value>Source of the parameter data source.</value>
        public TParameterDataSource parameterSource
        {
            get { return getParameterDataSource(0); }
            set { setParameterDataSource(value, 0); }
        }

        /// <summary>
        /// Source of the parameter data source.
        /// </summary>
        /// <param name="a_nArrayIndex">Array index</param>
        /// <returns>Source of the parameter data source.</returns>
        public TParameterDataSource getParameterDataSource(int a_nArrayIndex)
        {
            // The index must be smaller than the length of the source array. The length is 1 until
            // dimension is set above 1, and an index outside the array throws
            // IndexOutOfRangeException.
            return m_parameterDataSource[a_nArrayIndex];
        }

        public void setParameterDataSource(TParameterDataSource a_source, int a_nArrayIndex)
        {
            // This uses value equality on TParameterDataSource. Assigning the same source raises
            // only the "not changed" event and its hook, never both pairs.
            if (m_parameterDataSource[a_nArrayIndex] != a_source)
            {
                m_parameterDataSource[a_nArrayIndex] = a_source;

                // The public event fires before the virtual hook, so subscribers see the new
                // source before a derived class reacts to it.
                if (parameterSourceChanged != null)
                {
                    parameterSourceChanged(this, EventArgs.Empty);
                }

                onParameterDataSourceChanged();
            }
            else
            {
                if (parameterSourceNotChanged != null)
                {
                    parameterSourceNotChanged(this, EventArgs.Empty);
                }

                onParameterDataSourceNotChanged();
            }
        }

        protected virtual void onParameterDataSourceChanged()
        {
            // Default reaction on a parameter source change request.
        }

        /// <summary>
        /// Default reaction on a parameter source change request.
        /// </summary>
        protected virtual void onParameterDataSourceNotChanged()
        {
            // Default reaction on a parameter source change request.
        }

        #endregion

        #region IBaseParameter Members

        /// <summary>
        /// ID.
        /// </summary>
        /// <value>ID.</value>
        /// <remarks>
        /// Parameter IDs identify Parameter objects unambiguously and stay
        /// the same during the whole life time of a Parameter object.
        /// </remarks>
        public virtual int id
        {
            get { return defaultConstID; }
        }

        /// <summary>
        /// Constant default ID.
        /// </summary>
        /// <value>Default ID.</value>
        /// <remarks>
        /// Xml-Table-Compatibility
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int defaultConstID { private get; set; }


        /// <summary>
        /// Xml-Table-Compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int defaultConstNameLangID { private get; set; } = -1;

        /// <summary>
        /// Xml-Table-Compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string defaultConstName { private get; set; } = "";

        /// <summary>
        /// Name.
        /// </summary>
        /// <value>Name.</value>
        /// <remarks>
        /// The name of a Parameter is used to give the user an impression which 
        /// purpose the Parameter serves in the program. If a language ID is set,
        /// the translated text is returned.
        /// </remarks>
        public virtual string name
        {
            get
            {
                // A language ID of 0 or more takes precedence over the stored name. The default of
                // -1 selects the plain text.
                if (defaultConstNameLangID >= 0)
                {
                    return m_database.translateString(defaultConstNameLangID);
                }
                else
                {
                    return defaultConstName;
                }
            }
        }
    
        /// <summary>
        /// Short name.
        /// </summary>
        /// <value>Short name.</value>
        /// <remarks>
        /// The short name is used for the ShortName column which is an ASCII column
        /// with a size of 12.
        /// </remarks>
        public virtual string shortName
        {
            get { return defaultConstShortName; }
        }

        /// <summary>
        /// Xml-Table-Compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string defaultConstShortName { private get; set; } = "";


        /// <summary>
        /// Comment.
        /// </summary>
        /// <value>Comment.</value>
        /// <remarks>
        /// The comment is used for arbitrary additional notes about the parameter.
        /// </remarks>
        public virtual string comment
        {
            get
            {
                if (defaultConstCommentLangID >= 0)
                {
                    return m_database.translateString(defaultConstCommentLangID);
                }
                else
                {
                    return defaultConstComment;
                }
            }
        }
        
        /// <summary>
        /// xml-Table-Compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string defaultConstComment { private get; set; } = "";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int defaultConstCommentLangID { private get; set; } = -1;


        /// <summary>
        /// Manual.
        /// </summary>
        /// <value>Help texts for the current parameter. Maybe empty.</value>
        /// <remarks>
        /// What does this parameter do?
        /// </remarks>
        public virtual string help
        {
            get
            {
                if (defaultConstHelpLangID >= 0)
                {
                    return m_database.translateString(defaultConstHelpLangID);
                }
                else
                {
                    return defaultConstHelp;
                }
            }
        }
        
        /// <summary>
        /// xml-Table-Compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string defaultConstHelp { private get; set; } = "";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int defaultConstHelpLangID { private get; set; } = -1;

        /// <summary>
        /// Value.
        /// </summary>
        /// <value>Raw Value of the last communication.</value>
        /// <remarks>
        /// Value stores the data stored in the parameter. Please note that you must
        /// check for successful data access by calling the isParameterValueInitialized function. <br />
        /// If this function returns true, the data access was successful. When the
        /// function returns false, a communication error occured or the parameter
        /// was not communicated at all. In the latter case the value of this
        /// property is invalid. <br />
        /// The storage format of the Value after Update of the Parameter may vary
        /// with the type of the Parameter.
        /// </remarks>
        public string Value
        {
            get { return getRawValue(0); }
            set { setRawValue(value, 0); }
        }

        //Performance access functions that are specific to parameters

        /// <summary>
        /// Returns the parameter value as double.
        /// </summary>
        public double doubleValue
        {
            get { return this.getDoubleValue(0); }
            set { this.setDoubleValue(value, 0); }
        }

        /// <summary>
        /// Returns the parameter value as integer.
        /// </summary>
        public int intValue
        {
            get { return this.getIntValue(0); }
            set { this.setIntValue(value, 0); }
        }

        /// <summary>
        /// Is the parameter value an initialized and valid value?.
        /// </summary>
        /// <value>Is the parameter value an initialized and valid value?.</value>
        /// <remarks>
        /// Value stores the data stored in the parameter. Please note that you must
        /// check for successful data access by calling this function right after
        /// the value property is accessed. If the function returns true, the data
        /// access was successful. When the function returns false, a communication
        /// error occured or the parameter was not communicated at all. In the
        /// latter case the value of the property is invalid.
        /// </remarks>
        public bool isParameterValueInitialized
        {
            get { return getIsParameterValueInitialized(0); }
        }

        public abstract string getRawValue(int a_nArrayIndex);

        public virtual double getDoubleValue(int a_nArrayIndex)
        {
            double fValue;
            // The helper's success result is not checked. The value returned is whatever the
            // helper writes to its out argument, including when the raw string is null or not a
            // number.
            CMathHelper.tryParseDouble(getRawValue(a_nArrayIndex), out fValue);
            return fValue;
        }

        public virtual void setDoubleValue(double a_fValue, int a_nArrayIndex)
        {
            // The "r" round-trip format with the invariant culture always writes '.' as the
            // decimal separator and keeps enough digits to parse back to the same double. For
            // example, 0.1 is stored as "0.1" whatever the current UI culture is.
            setRawValue(a_fValue.ToString("r", NumberFormatInfo.InvariantInfo), a_nArrayIndex);
        }

        /// <summary>
        /// Rounds half away from zero. The (int) cast truncates toward zero, so the 0.5 is added
        /// for positive values and subtracted for negative ones. Examples: 2.5 gives 3, 2.4 gives
        /// 2, -2.5 gives -3 and -2.4 gives -2.
        /// </summary>
        public int getIntValue(int a_nArrayIndex)
        {
            double fValue = getDoubleValue(a_nArrayIndex);

            //round to have floor(fvalue+0.5), but with negative values as rounding
            //function too.
            if (fValue >= 0)
            {
                return (int)(fValue + (double)0.5);
            }

            return (int)(fValue - (double)0.5);
        }

        public void setIntValue(int a_nValue, int a_nArrayIndex)
        {
            setRawValue(a_nValue.ToString(), a_nArrayIndex);
        }

        public abstract bool getIsParameterValueInitialized(int a_nArrayIndex);

        /// <summary>
        /// Sets the raw value of this parameter.
        /// </summary>
        /// <param name="a_strRawValue">Raw value of this parameter.</param>
        /// <param name="a_nArrayIndex">Array index.</param>
        public abstract void setRawValue(string a_strRawValue, int a_nArrayIndex);

        /// <summary>
        /// Parameter flags bitfield must be a combination of the TParameterFlags flags. <br />
        /// </summary>
        /// <remarks>
        /// This field combines various information about the parameter in a 
        /// bitfield. To toggle a single Flag it is more comfortable to use the Xxxflag
        /// properties.<br />
        /// Setting a flag in a data row of a table, e.g. in a memory image, that is
        /// currently displayed in a parametric Treeview window may make the 
        /// corresponding item flicker as some flags cause a color change.
        /// </remarks>
        public TParameterFlags parameterFlags
        {
            get
            {
                // From version 4.2 on, the visible, read, write and lock bits are ORed onto the
                // stored flags. Read and write are evaluated over all tree nodes of this
                // parameter, so every read of this getter queries the tree table.
                if (m_database.isVersion42OrNewer)
                {
                    //build parameter flags based on tree if tree knows about values.
                    TParameterFlags all = m_flags;
                    if (this.visibleFlag)
                        all |= TParameterFlags.Visible;
                    if (this.readFlag)
                        all |= TParameterFlags.Read;
                    if (this.writeFlag)
                        all |= TParameterFlags.Write;
                    if (this.lockedFlag)
                        all |= TParameterFlags.Locked;
                    return all;
                }
                else
                {
                    //simply return flags.
                    return this.m_flags;
                }

            }
            set
            {
                if (m_flags != value)
                {
                    // The invalid-count bookkeeping in the parent directories runs only when the
                    // INVALID bit actually flips. Each addInvalid must be balanced by exactly one
                    // removeInvalid, or the directories' counters drift.
                    if ((m_flags & TParameterFlags.Invalid) != (value & TParameterFlags.Invalid))
                    {
                        IList<IBaseTreeNode> treeNodes = m_database.currentTreeTable.getParameterTreeNodes(this);
                        if (treeNodes != null)
                        {
                            // This tests the old value of m_flags, so it has to run before m_flags
                            // is reassigned below. Moving the assignment above this block would
                            // invert the add/remove decision.
                            if ((m_flags & TParameterFlags.Invalid) == TParameterFlags.Invalid)
                            {
                                //parameter was invalid, now it is valid
                                foreach (IBaseTreeNode treeNode in treeNodes)
                                {
                                    // Like the invalidFlag setter, this loop checks
                                    // parentTreeNode before using parentDirectoryTreeNode.
                                    if (treeNode.parentTreeNode != null)
                                    {
                                        treeNode.parentDirectoryTreeNode.removeInvalid();
                                    }
                                }
                            }
                            else
                            {
                                //parameter was valid, now it is invalid
                                foreach (IBaseTreeNode treeNode in treeNodes)
                                {
                                    if (treeNode.parentTreeNode != null)
                                    {
                                        treeNode.parentDirectoryTreeNode.addInvalid();
                                    }
                                }
                            }
                        }
                    }

                    // The old flags are kept so that each bit can be compared one by one below.
                    // One assignment can raise several flag-changed events, one per bit that
                    // differs.
                    TParameterFlags oldFlags = m_flags;
                    // Status in m_flags always follows the default flags,
                    // whatever the caller passes. For example, if the defaults lack it, assigning
                    // a value that contains it stores the value without that bit.
                    if ((m_defaultFlags & TParameterFlags.Status) == TParameterFlags.Status)
                    {
                        m_flags = value | TParameterFlags.Status;
                    }
                    else
                    {
                        m_flags = value & ~TParameterFlags.Status;
                    }

                    // From version 4.2 on, visibility, lock, read and write come from the tree,
                    // and the getter derives them. So changes to these four bits raise no event
                    // here in that mode.
                    if (!m_database.isVersion42OrNewer)
                    {
                        if ((m_flags & TParameterFlags.Visible) != (oldFlags & TParameterFlags.Visible))
                        {
                            this.onParameterFlagChanged(TParameterFlags.Visible);
                        }

                        if ((m_flags & TParameterFlags.Locked) != (oldFlags & TParameterFlags.Locked))
                        {
                            this.onParameterFlagChanged(TParameterFlags.Locked);
                        }

                        if ((m_flags & TParameterFlags.Read) != (oldFlags & TParameterFlags.Read))
                        {
                            this.onParameterFlagChanged(TParameterFlags.Read);
                        }

                        if ((m_flags & TParameterFlags.Write) != (oldFlags & TParameterFlags.Write))
                        {
                            this.onParameterFlagChanged(TParameterFlags.Write);
                        }
                    }
                    // The remaining bits raise an event in every database version. The handlers
                    // receive EventArgs.Empty, so they cannot tell which flag changed and must
                    // re-read parameterFlags.
                    if ((m_flags & TParameterFlags.Invalid) != (oldFlags & TParameterFlags.Invalid))
                    {
                        this.onParameterFlagChanged(TParameterFlags.Invalid);
                    }

                    if ((m_flags & TParameterFlags.Modified) != (oldFlags & TParameterFlags.Modified))
                    {
                        this.onParameterFlagChanged(TParameterFlags.Modified);
                    }

                    if ((m_flags & TParameterFlags.LowerLimit) != (oldFlags & TParameterFlags.LowerLimit))
                    {
                        this.onParameterFlagChanged(TParameterFlags.LowerLimit);
                    }

                    if ((m_flags & TParameterFlags.UpperLimit) != (oldFlags & TParameterFlags.UpperLimit))
                    {
                        this.onParameterFlagChanged(TParameterFlags.UpperLimit);
                    }

                    if ((m_flags & TParameterFlags.Execute) != (oldFlags & TParameterFlags.Execute))
                    {
                        this.onParameterFlagChanged(TParameterFlags.Execute);
                    }

                    if ((m_flags & TParameterFlags.Communication) != (oldFlags & TParameterFlags.Communication))
                    {
                        this.onParameterFlagChanged(TParameterFlags.Communication);
                    }

                    if ((m_flags & TParameterFlags.KeepUnchangedByLoadingDefault) != (oldFlags & TParameterFlags.KeepUnchangedByLoadingDefault))
                    {
                        this.onParameterFlagChanged(TParameterFlags.KeepUnchangedByLoadingDefault);
                    }

                    if ((m_flags & TParameterFlags.Action) != (oldFlags & TParameterFlags.Action))
                    {
                        this.onParameterFlagChanged(TParameterFlags.Action);
                    }

                    if ((m_flags & TParameterFlags.Info) != (oldFlags & TParameterFlags.Info))
                    {
                        this.onParameterFlagChanged(TParameterFlags.Info);
                    }

                    if ((m_flags & TParameterFlags.Direct) != (oldFlags & TParameterFlags.Direct))
                    {
                        this.onParameterFlagChanged(TParameterFlags.Direct);
                    }
                }
            }
        }

        /// <summary>
        /// The current tree node being selected for this parameter.
        /// 
        /// Setting this value will keep the flags untouched and will not fire any events.
        /// </summary>
        /// <remarks>
        /// This is used internaly for flags that are tree specific in the previous releases and need
        /// to receive the tree flags.
        /// </remarks>
        public IBaseTreeNode currentTreeNode { get { return m_currentTreeNode; } set { m_currentTreeNode = value; } }

        /// <summary>
        /// Tree item flags of the current tree node. Setting is not supported from version 4.2 on.
        /// </summary>
        public TTreeItemFlags treeItemFlags
        {
            // Reading this requires a current tree node. Setting it is allowed only before version
            // 4.2 and writes through to that node.
            get { return m_currentTreeNode.treeItemFlags; }
            set
            {
                if (m_database.isVersion42OrNewer)
                {
                    throw new NotSupportedException();
                }
                else
                {
                    m_currentTreeNode.treeItemFlags = value;
                }
            }
        }

        /// <summary>
        /// Xml-Table-Compatibility: This function is not supported.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TSeparatorFlags separatorFlags
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Xml-Table-Compatibility: This function is not supported.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TDirectoryFlags directoryFlags
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Default value.
        /// </summary>
        /// <value>Default value.</value>
        /// <remarks>
        /// Defaultvalue stores the default value of the parameter.
        /// A parameter whose default has not been declared has the value: '0'.
        /// </remarks>
        public virtual string defaultValue
        {
            get { return defaultConstDefaultValue; }
        }

        /// <summary>
        /// Xml-Table-Compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string defaultConstDefaultValue { private get; set; } = "0";


        public virtual bool isDefaultValueConst
        {
            get { return true; }
        }

        /// <summary>
        /// Unit.
        /// </summary>
        /// <value>Unit.</value>
        /// <remarks>
        /// A parameter may carry information about its physical unit of measurement. Unit defines a string
        /// that signals the Unit.
        /// </remarks>
        public virtual string unit
        {
            get { return defaultConstUnit; }
        }

        /// <summary>
        /// Xml-Table-Compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string defaultConstUnit { private get; set; } = "";


        #region Array Support

        private int m_dimension = 1;

        /// <summary>
        /// Dimension of parameter array (integer 1..n).
        /// </summary>
        /// <value>Dimension of parameter array (integer 1..n).</value>
        /// <remarks>An integer value wich equals the length of the Parameter array. The 
        /// default value of this property is 1 because an ordianry ("non-array") 
        /// Parameter has a count of 1. The first Parameter has the Index 0.</remarks>
        public virtual int dimension
        {
            get { return m_dimension; }
            set
            {
                // The source array is reallocated only for dimensions above 1. Each reallocation
                // drops all existing sources and leaves every entry at the default value of
                // TParameterDataSource. Setting 1 or less keeps the current array, whatever its
                // length. Because of that, for a dimension of 1 the array length can stay greater
                // than 1, and index 0 is always valid.
                m_dimension = value;

                // do not waste any memory here.
                if (m_dimension > 1)
                {
                    m_parameterDataSource = new TParameterDataSource[m_dimension];
                }
            }
        }

        public int dimensionIDInc { get; set; }

        #endregion

        /// <summary>
        /// The base hooks do nothing and report success. Derived parameters override the ones they
        /// need.
        /// </summary>
        public virtual IActionResult preRead(IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        public virtual IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        public virtual IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        public virtual IActionResult postRead(IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        public virtual IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        public virtual IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        public abstract IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);

        /// <summary>
        /// Min Value.
        /// </summary>
        /// <value>Min value for editing and visualisation</value>
        public virtual double minValue
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Max Value.
        /// </summary>
        /// <value>Max value for editing and visualisation</value>
        public virtual double maxValue
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Min and Max Value as translatable _XXXX_ string.
        /// </summary>
        /// <value>Min and Max value as translatable _XXXX_ string for editing and visualisation</value>
        public virtual string rangeString
        {
            get { return defaultConstRangeString; }
        }

        /// <summary>
        /// Xml-Table-Compatibility
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string defaultConstRangeString { private get; set; } = "";

        /// <summary>
        /// Processed value of parameter as string.
        /// </summary>
        /// <returns>Processed value of the parameter as string.</returns>
        /// <remarks>
        /// e.g. if a parameter's Value is "h142100" and it has a note text
        /// parameter list for the Value "1421:0" then "1421:0" is returned.
        /// </remarks>
        public string getProcessed()
        {
            return getProcessed(0);
        }

        /// <summary>
        /// Processed value of parameter as string.
        /// </summary>
        /// <param name="a_nArrayIndex"> Array index</param>
        /// <returns>Processed value of the parameter as string.</returns>
        /// <remarks>
        /// e.g. if a parameter's Value is "h142100" and it has a note text
        /// parameter list for the Value "1421:0" then "1421:0" is returned.
        /// </remarks>
        public string getProcessed(int a_nArrayIndex)
        {
            // This updates iconIndex as a side effect of reading the processed value, and that can
            // raise iconIndexChanged. The icon shared by all array positions follows the position
            // read last.
            TConvertInResult cResult = getProcessedFromRaw(getRawValue(a_nArrayIndex));
            this.iconIndex = cResult.iconIndex;
            // This uses the explicit string conversion defined on TConvertInResult.
            return (string)cResult;
        }

        /// <summary>
        /// sets the processed value.
        /// </summary>
        public void setProcessed(string a_strProc)
        {
            setProcessed(a_strProc, 0);
        }

        /// <summary>
        /// sets the processed value.
        /// </summary>
        public void setProcessed(string a_strProc, int a_nArrayIndex)
        {
            setRawValue(getRawFromProcessed(a_strProc), a_nArrayIndex);
        }

        /// <summary>
        /// converts a processed value to a raw value.
        /// </summary>
        public virtual string getRawFromProcessed(string a_strProcValue)
        {
            // The base conversion is the identity, so setProcessed stores the text as the raw
            // value unchanged.
            return a_strProcValue;
        }

        /// <summary>
        /// converts a raw value to a processed value.
        /// </summary>
        public virtual TConvertInResult getProcessedFromRaw(string a_strRawValue)
        {
            // The base conversion passes the raw text through unchanged and uses the default icon
            // of TConvertInResult.
            return new TConvertInResult(a_strRawValue); // But a different icon might be chosen after the first set operation, e.g. combo boxes 
        }

        /// <summary>
        /// Icon 
        /// </summary>
        public virtual int iconIndex
        {
            get { return m_nIconIndex; }
            set
            {
                // The event fires only on a real change, so repeatedly reading the processed value
                // with the same icon stays silent.
                if (m_nIconIndex != value)
                {
                    m_nIconIndex = value;
                    onIconIndexChanged();
                }
            }
        }

        /// <summary>
        /// Error Message Column field content
        /// </summary>
        public virtual string errorMessage
        {
            get { return m_strErrorMessage; }
            set
            {
                // A null message and an empty message both mean "no error". Only a switch between
                // error and no error updates the parent directories' error counters. For example,
                // changing null to "" raises errorMessageChanged but leaves the counters alone.
                bool oldError = (m_strErrorMessage != null) && (m_strErrorMessage != "");
                bool changed = m_strErrorMessage != value;
                m_strErrorMessage = value;
                bool nowError = (m_strErrorMessage != null) && (m_strErrorMessage != "");

                if (nowError != oldError)
                {
                    IList<IBaseTreeNode> treeNodes = m_database.currentTreeTable.getParameterTreeNodes(this);
                    if (treeNodes != null)
                    {
                        foreach (IBaseTreeNode treeNode in treeNodes)
                        {
                            // oldError is the inverse of nowError here, because this block only
                            // runs when the two differ. So a node's parent directory gets exactly
                            // one add or one remove per transition.
                            if (oldError)
                            {
                                if (treeNode.parentTreeNode != null)
                                {
                                    treeNode.parentDirectoryTreeNode.removeErrorMessage();
                                }
                            }
                            else
                            {
                                if (treeNode.parentTreeNode != null)
                                {
                                    treeNode.parentDirectoryTreeNode.addErrorMessage();
                                }
                            }
                        }
                    }
                }

                // The event compares the strings themselves, not the error state. Replacing one
                // non-empty message with another raises it without touching the tree counters.
                if (changed)
                {
                    this.onErrorMessageChanged();
                }
            }
        }

        /// <see cref="CTreeItem.getValue(string,int)"/>
        public string getValue(string a_strColumnField)
        {
            return getValue(a_strColumnField, 0);
        }

        /// <summary>
        /// These are the column keys of the tree views. An empty key returns the raw value, and an
        /// unknown key returns null. "Edit" and "Conversion" always throw here.
        /// </summary>
        public virtual string getValue(string a_strColumnField, int a_nArrayIndex)
        {
            switch (a_strColumnField)
            {
                case "":
                    return this.getRawValue(a_nArrayIndex);
                case "ID":
                    return this.id.ToString();
                case "Name":
                    return this.name;
                case "Unit":
                    return this.unit;
                case "Default":
                    return this.defaultValue;
                case "ShortName":
                    return this.shortName;
                case "comm":
                    return this.communicationItem;
                case "Edit":
                    throw new NotSupportedException("&ID.Edit Verweise sind nicht erlaubt. ID:" + this.GetType().Name);
                case "Range":
                    return this.rangeString;
                case "proc":
                    return this.getProcessed(a_nArrayIndex);
                case "Comment":
                    return this.comment;
                case "Range.Min":
                    // In the base class, minValue and maxValue throw NotSupportedException, so
                    // these columns work only where a derived class overrides them.
                    return this.minValue.ToString("r", NumberFormatInfo.InvariantInfo);
                case "Range.Max":
                    return this.maxValue.ToString("r", NumberFormatInfo.InvariantInfo);
                case "Conversion":
                    throw new NotSupportedException("&ID.Conversion Verweise sind nicht erlaubt. ID:" + this.GetType().Name);
                case "Dimension":
                    return this.dimension.ToString();
                case "DimensionIDInc":
                    return this.dimensionIDInc.ToString();
                default:
                    return null;
            }
        }

        /// <see cref="CTreeItem.getITreeItems(string)" />
        public virtual IEnumerable<ITreeItem> getITreeItems(string a_strColumnField)
        {
            // Always a single item wrapping the column text, which may be null for unknown
            // columns.
            return new ITreeItem[] { new TConstStringITreeItem(this.getValue(a_strColumnField)) };
        }

        #endregion

        #region ITreeItem Members

        /// <summary>
        /// Returns a collection of parameters, on which this parameter depends from the
        /// chosen column.
        /// </summary>
        /// <param name="a_strSourceCol">Source column. "COMM_DEPENDENCY" returns the communication dependencies.</param>
        /// <returns>A collection of parameters, on which this parameter depends from the
        /// chosen column.</returns>
        public IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, TDependencyResolveFlags a_resolveFlags)
        {
            // Only the exact string "COMM_DEPENDENCY" selects the communication dependencies. The
            // resolve flags are then ignored.
            if (a_strSourceCol == "COMM_DEPENDENCY")
            {
                return this.getDirectCommunicationDependetParameters();
            }
            else
            {
                // -1 is passed as the array index for non-communication columns.
                return getDependentParametersInternal(a_strSourceCol, -1, a_resolveFlags);
            }
        }

        /// <summary>
        /// Returns the dependend parameters of this item if the communication dependencies
        /// were resolved for all dependend parameters of this parameter. That means that
        /// direct user dependencies are ignored. They show as communication dependencies,
        /// instead.
        /// </summary>
        /// <returns>The parameters registered as communication dependencies for the current SDC;
        /// an empty enumeration if there are none.</returns>
        public IEnumerable<IBaseParameter> getDirectCommunicationDependetParameters()
        {
            // The outer array is indexed by the current SDC global index, and that index must lie
            // within the array. An absent list for the current SDC yields an empty sequence.
            if (directCommunicationDependentParameters != null && directCommunicationDependentParameters[m_database.currentSdcGlobalIndex] != null)
            {
                // This is an iterator method, so nothing runs until the result is enumerated. The
                // parameter table and the SDC index in force at that moment are the ones used.
                foreach (int a_keyValue in directCommunicationDependentParameters[m_database.currentSdcGlobalIndex])
                {
                    // Each stored value is used as a key into the current parameter table's
                    // parameters collection.
                    yield return database.currentParameterTable.parameters[a_keyValue];
                }
            }
        }



        /// <summary>
        /// The caller ID is the parameter ID, so overriding id changes it too.
        /// </summary>
        public override int callerID
        {
            get { return id; }
        }

        /// <summary>
        /// This goes through the parameterFlags setter, so changes to the invalid bit adjust the
        /// tree counters and changed bits raise events.
        /// </summary>
        public void loadDefaultFlags()
        {
            if (this.modifiedFlag)
            {
                // Reloading the default flags keeps the modified state, so unsaved edits stay
                // marked.
                parameterFlags = m_defaultFlags | TParameterFlags.Modified;
            }
            else
            {
                parameterFlags = m_defaultFlags;
            }
        }

        /// <summary>
        /// This function validates the paramter.
        /// </summary>
        public void checkValid()
        {
            checkValid(-1);
        }

        #endregion


        /// <summary>
        /// Action flag 
        /// </summary>
        public bool actionFlag
        {
            get
            {
                // The individual flag setters below change only their own bit and raise one event.
                // Apart from invalidFlag, they do not update the tree counters.
                return ((m_flags & TParameterFlags.Action) == TParameterFlags.Action);
            }
            set
            {
                if (actionFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.Action;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.Action;               //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.Action);
                }
                
            }
        }

        /// <summary>
        /// Communication flag 
        /// </summary>
        public bool communicationFlag
        {
            get
            {
                return ((m_flags & TParameterFlags.Communication) == TParameterFlags.Communication);
            }
            set
            {
                if (communicationFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.Communication;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.Communication;               //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.Communication);
                }
            }
        }

        /// <summary>
        /// Execute flag (not access) 
        /// </summary>
        public bool executeFlag
        {
            get
            {
                return ((m_flags & TParameterFlags.Execute) == TParameterFlags.Execute);
            }
            set
            {
                if (executeFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.Execute;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.Execute;               //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.Execute);
                }
            }
        }

        /// <summary>
        /// Invalid flag (not modified) 
        /// </summary>
        public bool invalidFlag
        {
            get
            {
                return ((m_flags & TParameterFlags.Invalid) == TParameterFlags.Invalid);
            }
            set
            {
                if (invalidFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.Invalid;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.Invalid;               //aritm NAND for flag settings
                    }
                    // The tree is updated after the bit is written, so the decision is based on
                    // the new value. This block is reached only when the value really changed,
                    // which keeps addInvalid and removeInvalid paired.
                    IList<IBaseTreeNode> treeNodes = m_database.currentTreeTable.getParameterTreeNodes(this);
                    if (treeNodes != null)
                    {
                        if (!value)
                        {
                            //parameter was invalid, now it is valid
                            foreach (IBaseTreeNode treeNode in treeNodes)
                            {
                                // Nodes without a parent are skipped because they have no
                                // directory whose invalid count could be adjusted.
                                if (treeNode.parentTreeNode != null)
                                {
                                    treeNode.parentDirectoryTreeNode.removeInvalid();
                                }
                            }
                        }
                        else
                        {
                            //parameter was valid, now it is invalid
                            foreach (IBaseTreeNode treeNode in treeNodes)
                            {
                                if (treeNode.parentTreeNode != null)
                                {
                                    treeNode.parentDirectoryTreeNode.addInvalid();
                                }
                            }
                        }
                    }
                    this.onParameterFlagChanged(TParameterFlags.Invalid);
                }
            }
        }

        /// <summary>
        /// Keep unchanged by Loading Default (dont set value) 
        /// </summary>
        public bool keepUnchangedByLoadingDefaultFlag
        {
            get
            {
                return ((m_flags & TParameterFlags.KeepUnchangedByLoadingDefault) == TParameterFlags.KeepUnchangedByLoadingDefault);
            }
            set
            {
                if (keepUnchangedByLoadingDefaultFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.KeepUnchangedByLoadingDefault;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.KeepUnchangedByLoadingDefault;               //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.KeepUnchangedByLoadingDefault);
                }
            }
        }

        /// <summary>
        /// Information 
        /// </summary>
        public bool infoFlag
        {
            get
            {
                return ((m_flags & TParameterFlags.Info) == TParameterFlags.Info);
            }
            set
            {
                if (infoFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.Info;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.Info;               //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.Info);
                }
            }
        }

        /// <summary>
        /// Direct modification of a parameter need this flag set (Parameter Dependence, Break Dependence) 
        /// </summary>
        public bool directFlag
        {
            get
            {
                return ((m_flags & TParameterFlags.Direct) == TParameterFlags.Direct);
            }
            set
            {
                if (directFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.Direct;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.Direct;               //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.Direct);
                }
            }
        }

        /// <summary>
        /// Locked 
        /// </summary>
        public bool lockedFlag
        {
            get 
            {
                return ((m_flags & TParameterFlags.Locked) == TParameterFlags.Locked);
            }
            set
            {
                // From version 4.2 on, lock, read, write and visibility are tree-driven, so
                // setting them throws NotSupportedException.
                if (m_database.isVersion42OrNewer)
                {
                    throw new NotSupportedException();
                }
                else
                {
                    if (lockedFlag != value)
                    {
                        if (value)
                        {
                            m_flags |= TParameterFlags.Locked;
                        }
                        else
                        {
                            m_flags &= ~TParameterFlags.Locked;               //aritm NAND for flag settings
                        }
                        this.onParameterFlagChanged(TParameterFlags.Locked);
                    }
                }
            }
        }

        /// <summary>
        /// Lower Limit 
        /// </summary>
        public bool lowerLimitFlag
        {
            get 
            {
                return((m_flags & TParameterFlags.LowerLimit) == TParameterFlags.LowerLimit);
            }
            set
            {
                if (lowerLimitFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.LowerLimit;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.LowerLimit;               //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.LowerLimit);
                }
               
            }
        }

        /// <summary>
        /// Modified 
        /// </summary>
        public bool modifiedFlag
        {
            get 
            {
                return ((m_flags & TParameterFlags.Modified) == TParameterFlags.Modified);
            }
            set
            {
                if (modifiedFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.Modified;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.Modified;               //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.Modified);
                }
                
            }
        }

        /// <summary>
        /// Read Permission 
        /// </summary>
        public bool readFlag
        {
            get 
            {
                if (m_database.isVersion42OrNewer)
                {
                    IList<IBaseTreeNode> nodes = m_database.currentTreeTable.getParameterTreeNodes(this);

                    if (nodes == null)
                    {
                        return false;
                    }

                    // A parameter counts as readable when at least one of its tree nodes is
                    // readable. It counts as not readable when it has no nodes at all.
                    return nodes.Any(node => { return node.isTreeNodeReadable; });
                }
                else
                {
                    return ((m_flags & TParameterFlags.Read) == TParameterFlags.Read);
                }
            }
            set
            {
                if (m_database.isVersion42OrNewer)
                {
                    throw new NotSupportedException();
                }
                else
                {
                    if (readFlag != value)
                    {
                        if (value)
                        {
                            m_flags |= TParameterFlags.Read;
                        }
                        else
                        {
                            m_flags &= ~TParameterFlags.Read;               //aritm NAND for flag settings
                        }
                        this.onParameterFlagChanged(TParameterFlags.Read);
                    }
                }
            }
        }

        /// <summary>
        /// Status 
        /// </summary>
        public bool statusFlag
        {
            get
            {
                // The status flag reports the ALWAYS_SET_VALUE bit, which the parameterFlags
                // setter keeps equal to the default flags.
                return ((m_flags & TParameterFlags.Status) == TParameterFlags.Status);
            }
        }

        /// <summary>
        /// Upper Limit 
        /// </summary>
        public bool upperLimitFlag
        {
            get
            {
                return ((m_flags & TParameterFlags.UpperLimit) == TParameterFlags.UpperLimit);
            }
            set
            {
                if (upperLimitFlag != value)
                {
                    if (value)
                    {
                        m_flags |= TParameterFlags.UpperLimit;
                    }
                    else
                    {
                        m_flags &= ~TParameterFlags.UpperLimit;           //aritm NAND for flag settings
                    }
                    this.onParameterFlagChanged(TParameterFlags.UpperLimit);
                }
            }
        }

        /// <summary>
        /// Write Permission 
        /// </summary>
        public bool writeFlag
        {
            get
            {
                if (m_database.isVersion42OrNewer)
                {
                    IList<IBaseTreeNode> nodes = m_database.currentTreeTable.getParameterTreeNodes(this);

                    if (nodes == null)
                    {
                        return false;
                    }

                    // A parameter counts as writeable when at least one of its tree nodes is
                    // writeable. A parameter with no tree nodes reports false.
                    return nodes.Any(node => { return node.isTreeNodeWriteable; });
                }
                else
                {
                    return ((m_flags & TParameterFlags.Write) == TParameterFlags.Write);
                }
            }
            set
            {
                if (m_database.isVersion42OrNewer)
                {
                    throw new NotSupportedException();
                }
                else
                {
                    if (writeFlag != value)
                    {
                        if (value)
                        {
                            m_flags |= TParameterFlags.Write;
                        }
                        else
                        {
                            m_flags &= ~TParameterFlags.Write;               //aritm NAND for flag settings
                        }
                        this.onParameterFlagChanged(TParameterFlags.Write);
                    }
                }
            }
        }

        /// <summary>
        /// Visibility 
        /// </summary>
        public bool visibleFlag
        {
            get
            {
                return ((m_flags & TParameterFlags.Visible) == TParameterFlags.Visible);
            }
            set
            {
                if (m_database.isVersion42OrNewer)
                {
                    throw new NotSupportedException();
                }
                else
                {
                    if (visibleFlag != value)
                    {
                        if (value)
                        {
                            m_flags |= TParameterFlags.Visible;
                        }
                        else
                        {
                            m_flags &= ~TParameterFlags.Visible;               //aritm NAND for flag settings
                        }
                        this.onParameterFlagChanged(TParameterFlags.Visible);
                    }
                }
            }
        }



        public virtual string communicationItem
        {
            get
            {
                if (communicationColumns != null)
                {
                    // Indexed by the current SDC global index, so the result changes when the
                    // database switches SDC. Without any communication columns the result is null,
                    // which hasCommunicationEntries treats like an empty string.
                    return communicationColumns[this.m_database.currentSdcGlobalIndex];
                }
                else
                {
                    return null;
                }

            }
        }

        /// <summary>
        /// Returns true or false, whether the parameter has communication entries in the current SDC.
        /// </summary>
        public virtual bool hasCommunicationEntries
        {
            get
            {
                if (string.IsNullOrEmpty(this.communicationItem))
                {
                    // The iterator method never returns null, so this branch is always taken. The
                    // answer is decided by the recursive search.
                    if (this.getDirectCommunicationDependetParameters() != null)
                    {
                        // A fresh visited set per query keeps the recursion from looping on
                        // dependency cycles.
                        HashSet<IBaseParameter> usedSet = new HashSet<IBaseParameter>();
                        if (hasAnyDependentParameterCommunicationEntries(this, usedSet) == false)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Depth-first search through the communication dependencies. It returns true at the first
        /// reachable parameter with a non-empty communication item. The set marks every parameter
        /// already looked at, so one reached through two paths is examined only once and cycles
        /// end.
        /// </summary>
        public static bool hasAnyDependentParameterCommunicationEntries(IBaseParameter a_parameter, HashSet<IBaseParameter> a_usedSet)
        {
            IEnumerable<IBaseParameter> directCommunicationDependentParameters = a_parameter.getDirectCommunicationDependetParameters();
            if (directCommunicationDependentParameters != null)
            {
                foreach (IBaseParameter cConvertionParameter in directCommunicationDependentParameters)
                {
                    if (a_usedSet.Contains(cConvertionParameter) == false)
                    {
                        // The parameter is marked before the recursive call, so a cycle back to it
                        // is skipped instead of recursing again.
                        a_usedSet.Add(cConvertionParameter);
                        if (string.IsNullOrEmpty(cConvertionParameter.communicationItem))
                        {
                            // A dependency without its own entry is searched further. If nothing
                            // below it has an entry, the loop moves on to the next sibling instead
                            // of returning false.
                            if (hasAnyDependentParameterCommunicationEntries(cConvertionParameter, a_usedSet) == false)
                                continue;

                            return true;
                        }

                        return true;
                    }
                }
            }
            return false;
        }

        public IBaseObjectParameterLink objectParameterLink { get; set; }

        public override string ToString()
        {
            // The ID appears in decimal and as eight hexadecimal digits. For example, 255 gives
            // "CParameter255(0x000000ff)".
            return "CParameter" + id.ToString() + "(0x" + id.ToString("x8") + ")";
        }

        public abstract class CArrayLinkBaseParameter : IBaseParameter, ITreeItem
        {
            private CBaseParameter m_originalParameter;

            protected int m_nArrayIndex;

            #region Event handling

            public event TBeforeParameterValueChangedDelegate beforeParameterValueChangedEvent
            {
                // Subscriptions go straight to the underlying parameter. Handlers are therefore
                // raised with that parameter as sender, and removing one through any array link
                // removes it from the whole parameter.
                add { this.m_originalParameter.beforeParameterValueChangedEvent += value; }
                remove { this.m_originalParameter.beforeParameterValueChangedEvent -= value; }
            }

            public event EventHandler parameterSourceChanged
            {
                add { this.m_originalParameter.parameterSourceChanged += value; }
                remove { this.m_originalParameter.parameterSourceChanged -= value; }
            }

            public event EventHandler parameterSourceNotChanged
            {
                add { this.m_originalParameter.parameterSourceNotChanged += value; }
                remove { this.m_originalParameter.parameterSourceNotChanged -= value; }
            }

            public abstract TParameterDataSource parameterSource
            {
                get;
                set;
            }

            public event TParameterValueChangedDelegate parameterValueChangedEvent
            {
                add { this.m_originalParameter.parameterValueChangedEvent += value; }
                remove { this.m_originalParameter.parameterValueChangedEvent -= value; }
            }

            public event TParameterValueNotChangedDelegate parameterValueNotChangedEvent
            {
                add { this.m_originalParameter.parameterValueNotChangedEvent += value; }
                remove { this.m_originalParameter.parameterValueNotChangedEvent -= value; }
            }

            public event TParameterFlagsChangedDelegate parameterFlagsChangedEvent
            {
                add { this.m_originalParameter.parameterFlagsChangedEvent += value; }
                remove { this.m_originalParameter.parameterFlagsChangedEvent -= value; }
            }

            #endregion

            public override string ToString()
            {
                // Uses the computed position ID, so every array link prints a distinct ID when
                // dimensionIDInc is not 0.
                return "CArrayLinkBaseParameter" + id.ToString() + "(0x" + id.ToString("x8") + ")";
            }

            /// <summary>
            /// Constructor of ArrayLinkParameter...sets underlaying parameter and the
            ///  ParameterArrayIndex of target.
            /// </summary>
            /// <param name="a_originalParameter"></param>
            /// <param name="a_nArrayIndex"></param>
            protected internal CArrayLinkBaseParameter(CBaseParameter a_originalParameter, int a_nArrayIndex)
            {
                this.m_originalParameter = a_originalParameter;
                this.m_nArrayIndex = a_nArrayIndex;
            }

            #region IBaseParameter Members

            public bool actionFlag
            {
                get
                {
                    return this.m_originalParameter.actionFlag;
                }
                set
                {
                    this.m_originalParameter.actionFlag = value;
                }
            }

            public bool communicationFlag
            {
                get
                {
                    return this.m_originalParameter.communicationFlag;
                }
                set
                {
                    this.m_originalParameter.communicationFlag = value;
                }
            }

            public bool executeFlag
            {
                get
                {
                    return this.m_originalParameter.executeFlag;
                }
                set
                {
                    this.m_originalParameter.executeFlag = value;
                }
            }

            public int id
            {
                // Each array position gets its own ID, spaced by dimensionIDInc. For example, base
                // ID 1000, an increment of 4 and index 3 give 1012. With an increment of 0, every
                // position shares the base ID.
                get { return m_originalParameter.id + m_nArrayIndex * m_originalParameter.dimensionIDInc; }
            }

            public bool invalidFlag
            {
                get
                {
                    return this.m_originalParameter.invalidFlag;
                }
                set
                {
                    this.m_originalParameter.invalidFlag = value;
                }
            }

            public bool keepUnchangedByLoadingDefaultFlag
            {
                get
                {
                    return this.m_originalParameter.keepUnchangedByLoadingDefaultFlag;
                }
                set
                {
                    this.m_originalParameter.keepUnchangedByLoadingDefaultFlag = value;
                }
            }

            public bool lockedFlag
            {
                get
                {
                    return this.m_originalParameter.lockedFlag;
                }
                set
                {
                    this.m_originalParameter.lockedFlag = value;
                }
            }

            public bool lowerLimitFlag
            {
                get
                {
                    return this.m_originalParameter.lowerLimitFlag;
                }
                set
                {
                    this.m_originalParameter.lowerLimitFlag = value;
                }
            }

            public bool modifiedFlag
            {
                get
                {
                    return this.m_originalParameter.modifiedFlag;
                }
                set
                {
                    this.m_originalParameter.modifiedFlag = value;
                }
            }

            public bool readFlag
            {
                get
                {
                    return this.m_originalParameter.readFlag;
                }
                set
                {
                    this.m_originalParameter.readFlag = value;
                }
            }

            public bool statusFlag
            {
                get { return this.m_originalParameter.statusFlag; }
            }

            public bool upperLimitFlag
            {
                get
                {
                    return this.m_originalParameter.upperLimitFlag;
                }
                set
                {
                    this.m_originalParameter.upperLimitFlag = value;
                }
            }

            public bool visibleFlag
            {
                get
                {
                    return this.m_originalParameter.visibleFlag;
                }
                set
                {
                    this.m_originalParameter.visibleFlag = value;
                }
            }

            public bool writeFlag
            {
                get
                {
                    return this.m_originalParameter.writeFlag;
                }
                set
                {
                    this.m_originalParameter.writeFlag = value;
                }
            }

            public bool infoFlag
            {
                get
                {
                    return this.m_originalParameter.infoFlag;
                }
                set
                {
                    this.m_originalParameter.infoFlag = value;
                }
            }

            public bool directFlag
            {
                get
                {
                    return this.m_originalParameter.directFlag;
                }
                set
                {
                    this.m_originalParameter.directFlag = value;
                }
            }

            public bool hasCommunicationEntries
            {
                get { return this.m_originalParameter.hasCommunicationEntries; }
            }

            public bool isDefaultValueConst
            {
                get { return this.m_originalParameter.isDefaultValueConst; }
            }

            public IBaseTreeNode currentTreeNode
            {
                get { return this.m_originalParameter.currentTreeNode; }
            }

            public IBaseObjectParameterLink objectParameterLink
            {
                get { return m_originalParameter.objectParameterLink; }
            }

            public string name
            {
                // Array positions are labelled with a '#' and their index. For example, "Speed" at
                // index 2 becomes "Speed#2".
                get { return this.m_originalParameter.name + "#" + this.m_nArrayIndex.ToString(); }
            }

            public string shortName
            {
                get { return this.m_originalParameter.shortName + "#" + this.m_nArrayIndex.ToString(); }
            }

            public string comment
            {
                get { return this.m_originalParameter.comment; }
            }

            public string help
            {
                get { return this.m_originalParameter.help; }
            }

            public string rangeString
            {
                get { return this.m_originalParameter.rangeString; }
            }

            public string defaultValue
            {
                get { return this.m_originalParameter.defaultValue; }
            }

            public string unit
            {
                get { return this.m_originalParameter.unit; }
            }

            public string communicationItem
            {
                // The communication item of an array position is its computed ID as text, not an
                // entry from the communication columns.
                get { return this.id.ToString(); }
            }

            public string Value
            {
                get
                {
                    return this.m_originalParameter.getRawValue(this.m_nArrayIndex);
                }
                set
                {
                    this.m_originalParameter.setRawValue(value, this.m_nArrayIndex);
                }
            }

            public bool isParameterValueInitialized
            {
                get { return this.m_originalParameter.getIsParameterValueInitialized(this.m_nArrayIndex); }
            }

            public TDirectoryFlags directoryFlags
            {
                get
                {
                    return this.m_originalParameter.directoryFlags;
                }
                set
                {
                    this.m_originalParameter.directoryFlags = value;
                }
            }

            public TParameterFlags parameterFlags
            {
                get
                {
                    return this.m_originalParameter.parameterFlags;
                }
                set
                {
                    this.m_originalParameter.parameterFlags = value;
                }
            }

            public TSeparatorFlags separatorFlags
            {
                get
                {
                    return this.m_originalParameter.separatorFlags;
                }
                set
                {
                    this.m_originalParameter.separatorFlags = value;
                }
            }

            public TTreeItemFlags treeItemFlags
            {
                get
                {
                    return this.m_originalParameter.treeItemFlags;
                }
                set
                {
                    this.m_originalParameter.treeItemFlags = value;
                }
            }

            public double doubleValue
            {
                get
                {
                    return this.m_originalParameter.getDoubleValue(m_nArrayIndex);
                }
                set
                {
                    this.m_originalParameter.setDoubleValue(value, m_nArrayIndex);
                }
            }

            public int intValue
            {
                get
                {
                    return this.m_originalParameter.getIntValue(m_nArrayIndex);
                }
                set
                {
                    this.m_originalParameter.setIntValue(value, m_nArrayIndex);
                }
            }

            public int iconIndex
            {
                get
                {
                    return this.m_originalParameter.iconIndex;
                }
                set
                {
                    this.m_originalParameter.iconIndex = value;
                }
            }

            public string errorMessage
            {
                get
                {
                    return this.m_originalParameter.errorMessage;
                }
                set
                {
                    this.m_originalParameter.errorMessage = value;
                }
            }

            public double minValue
            {
                get { return this.m_originalParameter.minValue; }
            }

            public double maxValue
            {
                get { return this.m_originalParameter.maxValue; }
            }

            public IBaseDatabase database
            {
                get { return this.m_originalParameter.database; }
            }

            public IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
            {
                return this.m_originalParameter.doEdit(a_treeNode, a_delayedOperations);
            }

            public IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol,
                TDependencyResolveFlags a_resolveFlags)
            {
                return m_originalParameter.getDependentParameters(a_strSourceCol, a_resolveFlags);
            }

            public bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
            {
                // Loading defaults and all the action hooks act on the whole underlying parameter,
                // not only on this position.
                return this.m_originalParameter.loadDefault(a_bForceDefault, a_bCheckValid);
            }

            public void checkValid()
            {
                // Validation is called with this position's index. The parameterless overload of
                // the underlying parameter passes -1 instead.
                this.m_originalParameter.checkValid(m_nArrayIndex);
            }

            public void loadDefaultFlags()
            {
                this.m_originalParameter.loadDefaultFlags();
            }

            public IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations)
            {
                return this.m_originalParameter.postEdit(a_delayedOperations);
            }

            public IActionResult postRead(IList<IDelayedOperation> a_delayedOperations)
            {
                return this.m_originalParameter.postRead(a_delayedOperations);
            }

            public IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations)
            {
                return this.m_originalParameter.postWrite(a_delayedOperations);
            }

            public IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations)
            {
                return this.m_originalParameter.preEdit(a_delayedOperations);
            }

            public IActionResult preRead(IList<IDelayedOperation> a_delayedOperations)
            {
                return this.m_originalParameter.preRead(a_delayedOperations);
            }

            public IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations)
            {
                return this.m_originalParameter.preWrite(a_delayedOperations);
            }

            public IEnumerable<IBaseParameter> getDirectCommunicationDependetParameters()
            {
                return m_originalParameter.getDirectCommunicationDependetParameters();
            }

            #endregion

            #region TreeItem Members

            public string getValue(string a_strColumnField)
            {
                return this.m_originalParameter.getValue(a_strColumnField, m_nArrayIndex);
            }

            public IEnumerable<ITreeItem> getITreeItems(string m_strColumn)
            {
                // The values come from the underlying parameter's getValue at this position.
                return new ITreeItem[] { new TConstStringITreeItem(this.getValue(m_strColumn)) };
            }

            #endregion

            #region IProcessibleElement Members

            public string getProcessed()
            {
                return this.m_originalParameter.getProcessed(m_nArrayIndex);
            }

            public void setProcessed(string a_strProc)
            {
                this.m_originalParameter.setProcessed(a_strProc, m_nArrayIndex);
            }

            public TConvertInResult getProcessedFromRaw(string a_strRawValue)
            {
                return this.m_originalParameter.getProcessedFromRaw(a_strRawValue);
            }

            public string getRawFromProcessed(string a_strProcValue)
            {
                return this.m_originalParameter.getRawFromProcessed(a_strProcValue);
            }

            #endregion
        }
    }
}
