/*
 * Numeric setting that records, for each array element, where its value came from, and passes
 * value, source, flag, error and icon changes to the database's view change manager. Value and
 * error hooks go through CStaticTV4ParameterHelper, which derives a source from the database's
 * current action unless m_bSetParameterSourceAccordingToCurrentAction is cleared.
 * setValueAndParameterSource writes a value and then applies an explicit source, and loadDefault
 * resets sources to Default. CArrayLinkTV4ValueParameter exposes one element with its own source
 * and takes everything else from the owning setting.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Numeric setting with the same source tracking, device time and view notifications as
    /// CTV4StringParameter, plus a default range.
    /// </summary>
    public class CTV4ValueParameter : CValueParameter, ITV4Parameter
    {
        #region public/protected members
        /// <summary>
        /// Packed ARGB colour; the constructor's 0 renders as "0x00000000" through
        /// getValue("defaultColor").
        /// </summary>
        public int defaultColor { get; set; }

        /// <summary>
        /// Holds the default DateTime until first assigned, so assigning DateTime.MinValue first
        /// fires no event.
        /// </summary>
        private DateTime m_lastDeviceTime;
        public DateTime lastDeviceTime
        {
            get
            {
                return m_lastDeviceTime;
            }
            set
            {
                // The event fires only when the time actually differs from the stored one.
                if (value != m_lastDeviceTime)
                {
                    m_lastDeviceTime = value;
                    // Raised after the new time is stored, so handlers that read lastDeviceTime
                    // see the new value.
                    lastDeviceTimeChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler lastDeviceTimeChangedEvent;

        /// <summary>
        /// One delegate serves all numeric settings; doEdit calls it unchecked, so it must be set
        /// before editing.
        /// </summary>
        public static doEditDelegate editDelegate
        {
            get
            {
                return m_DoEditFunction;
            }
            set
            {
                m_DoEditFunction = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Range limits are left untouched here, so a new setting reports NaN for both.
        /// </summary>
        public CTV4ValueParameter(CBaseParameterTable a_table)
            : base(a_table)
        {
            this.defaultColor = 0;
        }
        #endregion

        #region methods

        /// <summary>
        /// Range limits start as NaN until they are assigned.
        /// </summary>
        public bool parameterHasValueRange { get { return true; } }
        /// <summary>
        /// Unlike text settings, both limits are writable. Comparisons with NaN are always false,
        /// so a value checked against an unset limit is neither below nor above it.
        /// </summary>
        public double defaultRangeMin { get; set; } = double.NaN;
        public double defaultRangeMax { get; set; } = double.NaN;

        public override IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
        {
            // The delegate gets this setting as a CValueParameter, and its result and the delayed
            // operation list pass through unchanged.
            return m_DoEditFunction(this, a_treeNode, a_delayedOperations);
        }

        public void setParameterSourceAccordingToCurrentAction()
        {
            // Passes the owner itself, so the helper's rules act on this setting's
            // parameterSource; for example, with the upload bit set in tv4Action the source
            // becomes Device.
            CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)m_database, this);
        }

        /// <summary>
        /// The base load runs first, then every element is marked as default and the error is
        /// cleared. Settings kept unchanged by default loading are only re-marked on a forced load
        /// and keep their modified flag.
        /// </summary>
        public override bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
        {
            bool bSuccess = base.loadDefault(a_bForceDefault, a_bCheckValid);
            // The source and error steps below run whatever bSuccess the base load returned.
            if (this.keepUnchangedByLoadingDefaultFlag)
            {
                if (a_bForceDefault)
                {
                    // With dimension 0 the loop runs no iterations, so only the error message is
                    // cleared.
                    for (int dimensionIndex = 0; dimensionIndex < this.dimension; dimensionIndex++)
                        setParameterDataSource(TParameterDataSource.Default, dimensionIndex);
                    // This path never clears modifiedFlag.
                    this.errorMessage = null;
                }

            }
            else
            {
                for (int dimensionIndex = 0; dimensionIndex < this.dimension; dimensionIndex++)
                    setParameterDataSource(TParameterDataSource.Default, dimensionIndex);
                this.errorMessage = null;
                // Must come after the source loop, which sets modifiedFlag through
                // onParameterDataSourceChanged.
                this.modifiedFlag = false;
            }
            return bSuccess;
        }


        public override string getValue(string a_strColumnField, int a_nArrayIndex)
        {
            // Plain string comparison, so it is case-sensitive: "ParameterSource" falls through to
            // the base class.
            if (a_strColumnField == "parameterSource")
            {
                // Enum ToString gives the member name, such as "Device" or "eViewAccess".
                return getParameterDataSource(a_nArrayIndex).ToString();
            }
            if (a_strColumnField == "defaultColor")
            {
                // The shifts are arithmetic, but each byte is masked: -16777216 (0xFF000000) gives
                // alpha 255 and renders as "0xff000000", with lowercase hex from "x2".
                return CStaticTV4ParameterHelper.getColorString(defaultColor);
            }
            return base.getValue(a_strColumnField, a_nArrayIndex);
        }

        public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
        {
            // For an array setting only the first element is written; the other elements keep
            // their values and sources.
            setValueAndParameterSource(a_strValue, a_parameterSource, 0);
        }

        /// <summary>
        /// The value is written with source derivation switched off, which stops it replacing the
        /// source given here. Only then is the explicit source applied.
        /// </summary>
        internal void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource, int a_nArrayIndex)
        {
            m_bSetParameterSourceAccordingToCurrentAction = false;
            setRawValue(a_strValue, a_nArrayIndex);
            m_bSetParameterSourceAccordingToCurrentAction = true;
            setParameterDataSource(a_parameterSource, a_nArrayIndex);
        }

        public override IBaseParameter createArrayLinkParameter(int a_nArrayIndex)
        {
            // Each call builds a new link; two links for the same index read and write the same
            // source on this owner.
            return new CArrayLinkTV4ValueParameter(this, a_nArrayIndex);
        }

        protected override void onParameterDataSourceChanged()
        {
            // The view is signalled before modifiedFlag is set, so a listener that reads the flag
            // at that moment still sees its old value.
            base.onParameterDataSourceChanged();
            ((CTV4BaseDatabase)m_database).viewChangeManager?.signalChangedParameterSource(this);
            // A source change always counts as a modification.
            modifiedFlag = true;
        }

        protected override void onParameterFlagChanged(TParameterFlags a_changedFlag)
        {
            base.onParameterFlagChanged(a_changedFlag);
            // The helper takes the database from the current tree table, not from m_database, so
            // flag changes reach that table's view change manager.
            CStaticTV4ParameterHelper.onParameterFlagChanged(this, (CTV4TreeTable)m_database.currentTreeTable, a_changedFlag);
        }

        protected override void onParameterValueChanged()
        {
            base.onParameterValueChanged();
            // The helper checks the calling thread, derives the source from the current action
            // when the flag is true, and then signals the view. For example, during eViewAccess a
            // plain value change sets the source to eViewAccess.
            CStaticTV4ParameterHelper.onParameterValueChanged((CTV4BaseDatabase)m_database, this, this.m_bSetParameterSourceAccordingToCurrentAction);
        }

        protected override void onParameterValueNotChanged()
        {
            base.onParameterValueNotChanged();
            // Only the thread check runs; the view is not signalled because nothing changed.
            CStaticTV4ParameterHelper.onParameterValueNotChanged((CTV4BaseDatabase)m_database, this);
        }

        protected override void onErrorMessageChanged()
        {
            base.onErrorMessageChanged();
            // During an upload or a download the source becomes eError before the view hears of
            // the new message.
            CStaticTV4ParameterHelper.onErrorMessageChanged((CTV4BaseDatabase)m_database, this);
        }

        protected override void onIconIndexChanged()
        {
            // Icon changes only signal the view; the source and modifiedFlag are left alone.
            base.onIconIndexChanged();
            ((CTV4BaseDatabase)m_database).viewChangeManager?.signalChangedParameterIconIndex(this);
        }
        #endregion


        /// <summary>
        /// True except during the raw write inside setValueAndParameterSource.
        /// </summary>
        private bool m_bSetParameterSourceAccordingToCurrentAction = true;

        /// <summary>
        /// The handler receives the base CValueParameter type; the TV4 members are reached only
        /// through a cast.
        /// </summary>
        public delegate IEditActionResult doEditDelegate(
            CValueParameter a_Parameter,
            IBaseTreeNode a_treeNode,
            IList<IDelayedOperation> a_delayedOperations);

        /// <summary>
        /// Backs editDelegate and is null until assigned.
        /// </summary>
        private static doEditDelegate m_DoEditFunction;

        #region CArrayLinkTV4ValueParameter
        /// <summary>
        /// Per-element link for a numeric setting. All state except the array index is held by the
        /// owning setting.
        /// </summary>
        public class CArrayLinkTV4ValueParameter : CValueParameter.CArrayLinkValueParameter, ITV4Parameter
        {
            /// <summary>
            /// Set once in the constructor; all state except the array index is read through it.
            /// </summary>
            private CTV4ValueParameter m_originalParameter;

            protected internal CArrayLinkTV4ValueParameter(CTV4ValueParameter a_originalParameter, int a_nArrayIndex)
                : base(a_originalParameter, a_nArrayIndex)
            {
                m_originalParameter = a_originalParameter;
            }

            #region ITV4Parameter member

            public override TParameterDataSource parameterSource
            {
                get
                {
                    // The source is stored per element on the owner, indexed by this link.
                    return m_originalParameter.getParameterDataSource(this.m_nArrayIndex);
                }
                set
                {
                    // Writes only this link's element on the owner, so any change handling runs on
                    // the owner and signals the view with the owner.
                    m_originalParameter.setParameterDataSource(value, this.m_nArrayIndex);
                }
            }

            public DateTime lastDeviceTime
            {
                get
                {
                    return m_originalParameter.lastDeviceTime;
                }
                set
                {
                    // Device time is one value for the whole setting: setting it through the link
                    // for element 1 changes what the link for element 0 reads.
                    m_originalParameter.lastDeviceTime = value;
                }
            }
            /// <summary>
            /// Handlers are added to the owner's event, so every link of one setting shares them.
            /// </summary>
            public event EventHandler lastDeviceTimeChangedEvent
            {
                add
                {
                    m_originalParameter.lastDeviceTimeChangedEvent += value;
                }
                remove
                {
                    m_originalParameter.lastDeviceTimeChangedEvent -= value;
                }
            }

            #endregion

            #region IParameterLayout Members
            /// <summary>
            /// Links of numeric settings therefore report true.
            /// </summary>
            public bool parameterHasValueRange { get { return m_originalParameter.parameterHasValueRange; } }
            public int defaultColor
            {
                get
                {
                    return m_originalParameter.defaultColor;
                }
                set
                {
                    m_originalParameter.defaultColor = value;
                }
            }

            public double defaultRangeMin
            {
                get
                {
                    return m_originalParameter.defaultRangeMin;
                }
                set
                {
                    // Writes the owner's auto-property, so a limit set through one link applies to
                    // every element.
                    m_originalParameter.defaultRangeMin = value;
                }
            }

            public double defaultRangeMax
            {
                get
                {
                    return m_originalParameter.defaultRangeMax;
                }
                set
                {
                    m_originalParameter.defaultRangeMax = value;
                }
            }

            #endregion

            #region IBaseParameter Members

            public bool postEdit()
            {
                // Each hook runs through the database's delayMethodInvoker with the owner's
                // method, so it acts on the whole setting rather than this element, and the bool
                // comes from the invoker.
                return m_originalParameter.m_database.delayMethodInvoker.invokeActionMethod(m_originalParameter.postEdit);
            }

            public bool postRead()
            {
                return m_originalParameter.m_database.delayMethodInvoker.invokeActionMethod(m_originalParameter.postRead);
            }

            public bool postWrite()
            {
                return m_originalParameter.m_database.delayMethodInvoker.invokeActionMethod(m_originalParameter.postWrite);
            }

            public bool preEdit()
            {
                return m_originalParameter.m_database.delayMethodInvoker.invokeActionMethod(m_originalParameter.preEdit);
            }

            public bool preRead()
            {
                return m_originalParameter.m_database.delayMethodInvoker.invokeActionMethod(m_originalParameter.preRead);
            }

            public bool preWrite()
            {
                return m_originalParameter.m_database.delayMethodInvoker.invokeActionMethod(m_originalParameter.preWrite);
            }

            public void setParameterSourceAccordingToCurrentAction()
            {
                // Passes the link so the derived source lands on this element only.
                CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)this.m_originalParameter.database, this);
            }

            public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
            {
                // Uses the internal overload with this link's index, so the link for element 2
                // writes element 2 and applies its source there.
                m_originalParameter.setValueAndParameterSource(a_strValue, a_parameterSource, this.m_nArrayIndex);
            }
            #endregion
        }
        #endregion
    }
}
