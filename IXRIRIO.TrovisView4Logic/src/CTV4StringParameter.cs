/*
 * Adds TV4 behavior to a string parameter: each array element carries a data source, and value,
 * flag, source, error and icon changes go on to the database's view change manager, mostly through
 * CStaticTV4ParameterHelper. A value change normally sets the source from the database's current
 * action. setValueAndParameterSource turns that off for one write and sets the source it is given
 * instead. Editing goes to one static delegate shared by every instance. The nested link class
 * exposes one array element; it keeps its own source index but shares device time, color, range
 * and pre/post calls with the parent parameter.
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
    public abstract class CTV4StringParameter : CStringParameter, ITV4Parameter
    {
        /// <summary>
        /// An ARGB color int. getValue renders it as hex for the defaultColor column, so the 0 set
        /// by the constructor reads 0x00000000.
        /// </summary>
        public int defaultColor { get; set; }

        private DateTime m_lastDeviceTime;
        /// <summary>
        /// The event fires only when the stored time actually changes; setting the same value again
        /// raises nothing.
        /// </summary>
        public DateTime lastDeviceTime
        {
            get
            {
                return m_lastDeviceTime;
            }
            set
            {
                if (value != m_lastDeviceTime)
                {
                    m_lastDeviceTime = value;
                    lastDeviceTimeChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler lastDeviceTimeChangedEvent;

        /// <summary>
        /// One delegate is shared by every string parameter. doEdit invokes it without a null
        /// check, so it must be assigned before any edit, or the call throws
        /// NullReferenceException.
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

        private static doEditDelegate m_DoEditFunction;

        /// <summary>
        /// True except while setValueAndParameterSource is writing a value. It is passed to the
        /// helper so that this one write does not take its source from the current action.
        /// </summary>
        private bool m_bSetParameterSourceAccordingToCurrentAction = true;

        public CTV4StringParameter(CBaseParameterTable a_table)
            : base(a_table)
        {
            this.defaultColor = 0;
        }

        /// <summary>
        /// String parameters have no value range: both bounds read NaN, and setting either one
        /// throws NotSupportedException.
        /// </summary>
        public bool parameterHasValueRange { get { return false; } }

        public double defaultRangeMin
        {
            get
            {
                return double.NaN;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        public double defaultRangeMax
        {
            get
            {
                return double.NaN;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        public override IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
        {
            return m_DoEditFunction(this, a_treeNode, a_delayedOperations);
        }

        public void setParameterSourceAccordingToCurrentAction()
        {
            CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)m_database, this);
        }

        /// <summary>
        /// The base load runs first, and its result is returned unchanged. With
        /// keepUnchangedByLoadingDefaultFlag set, sources and the error message are reset only when
        /// the default is forced, and modifiedFlag is left alone. Otherwise each element's source
        /// becomes Default, the error is cleared and modifiedFlag is reset.
        /// </summary>
        public override bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
        {
            bool bSuccess = base.loadDefault(a_bForceDefault, a_bCheckValid);
            if (this.keepUnchangedByLoadingDefaultFlag)
            {
                if (a_bForceDefault)
                {
                    for (int dimensionIndex = 0; dimensionIndex < this.dimension; dimensionIndex++)
                        setParameterDataSource(TParameterDataSource.Default, dimensionIndex);
                    this.errorMessage = null;
                }

            }
            else
            {
                for (int dimensionIndex = 0; dimensionIndex < this.dimension; dimensionIndex++)
                    setParameterDataSource(TParameterDataSource.Default, dimensionIndex);
                this.errorMessage = null;
                // This comes after the source loop, so a true set by onParameterDataSourceChanged
                // during the loop does not survive.
                this.modifiedFlag = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Two extra column names are answered here before the base lookup. parameterSource gives
        /// the enum name of the source at the given index. defaultColor gives the hex string and
        /// ignores the index.
        /// </summary>
        public override string getValue(string a_strColumnField, int a_nArrayIndex)
        {
            if (a_strColumnField == "parameterSource")
            {
                return getParameterDataSource(a_nArrayIndex).ToString();
            }
            if (a_strColumnField == "defaultColor")
            {
                return CStaticTV4ParameterHelper.getColorString(defaultColor);
            }
            return base.getValue(a_strColumnField, a_nArrayIndex);
        }

        public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
        {
            setValueAndParameterSource(a_strValue, a_parameterSource, 0);
        }

        /// <summary>
        /// The order matters. The flag is dropped so the value change does not apply the
        /// action-based source, then restored, and only then is the given source set, so that
        /// source is the one that stays. During a download, for example, a plain value change would
        /// set Device, but here the passed source wins.
        /// </summary>
        internal void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource, int a_nArrayIndex)
        {
            m_bSetParameterSourceAccordingToCurrentAction = false;
            setRawValue(a_strValue, a_nArrayIndex);
            m_bSetParameterSourceAccordingToCurrentAction = true;
            setParameterDataSource(a_parameterSource, a_nArrayIndex);
        }

        /// <summary>
        /// The link reads and writes the source of this one index and passes everything else to
        /// this parameter.
        /// </summary>
        public override IBaseParameter createArrayLinkParameter(int a_nArrayIndex)
        {
            return new CArrayLinkTV4StringParameter(this, a_nArrayIndex);
        }

        /// <summary>
        /// After the view is told, any change of data source also marks the parameter as modified.
        /// </summary>
        protected override void onParameterDataSourceChanged()
        {
            base.onParameterDataSourceChanged();
            ((CTV4BaseDatabase)m_database).viewChangeManager?.signalChangedParameterSource(this);
            modifiedFlag = true;
        }

        /// <summary>
        /// The flag change is forwarded with the database's current tree table, which must be a
        /// CTV4TreeTable for the cast to succeed.
        /// </summary>
        protected override void onParameterFlagChanged(TParameterFlags a_changedFlag)
        {
            base.onParameterFlagChanged(a_changedFlag);
            CStaticTV4ParameterHelper.onParameterFlagChanged(this, (CTV4TreeTable)m_database.currentTreeTable, a_changedFlag);
        }

        protected override void onParameterValueChanged()
        {
            base.onParameterValueChanged();
            // The flag is passed on so that a value written through setValueAndParameterSource
            // keeps its explicit source.
            CStaticTV4ParameterHelper.onParameterValueChanged((CTV4BaseDatabase)m_database, this, this.m_bSetParameterSourceAccordingToCurrentAction);

        }

        protected override void onParameterValueNotChanged()
        {
            base.onParameterValueNotChanged();
            CStaticTV4ParameterHelper.onParameterValueNotChanged((CTV4BaseDatabase)m_database, this);
        }

        protected override void onErrorMessageChanged()
        {
            base.onErrorMessageChanged();
            CStaticTV4ParameterHelper.onErrorMessageChanged((CTV4BaseDatabase)m_database, this);
        }

        protected override void onIconIndexChanged()
        {
            base.onIconIndexChanged();
            ((CTV4BaseDatabase)m_database).viewChangeManager?.signalChangedParameterIconIndex(this);
        }
        public delegate IEditActionResult doEditDelegate(
                    CStringParameter a_Parameter,
                    IBaseTreeNode a_treeNode,
                    IList<IDelayedOperation> a_delayedOperations);

        #region CArrayLinkTV4StringParameter
        /// <summary>
        /// Views one array element. The data source is read and written at the element's own index
        /// on the parent. Device time, color and range go to the parent as a whole, so changing
        /// them through any link affects every element.
        /// </summary>
        public class CArrayLinkTV4StringParameter : CArrayLinkStringParameter, ITV4Parameter
        {
            private CTV4StringParameter m_originalParameter;

            protected internal CArrayLinkTV4StringParameter(CTV4StringParameter a_originalParameter, int a_nArrayIndex)
                : base(a_originalParameter, a_nArrayIndex)
            {
                m_originalParameter = a_originalParameter;
            }

            #region ITV4Parameter member

            public override TParameterDataSource parameterSource
            {
                get
                {
                    return m_originalParameter.getParameterDataSource(this.m_nArrayIndex);
                }
                set
                {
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
                    m_originalParameter.lastDeviceTime = value;
                }
            }
            /// <summary>
            /// Handlers are attached to the parent's event, so they fire for the parent's time
            /// change and receive the parent, not the link, as sender.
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

            /// <summary>
            /// Each pre/post call runs through the parent database's delayMethodInvoker and calls
            /// the parent's method, not one specific to this element.
            /// </summary>
            public bool postEdit()
            {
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

            /// <summary>
            /// The link itself is passed, so the source chosen from the action is written only at
            /// this element's index.
            /// </summary>
            public void setParameterSourceAccordingToCurrentAction()
            {
                CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)this.m_originalParameter.database, this);
            }

            /// <summary>
            /// Writes the value and source at this element's index through the parent's internal
            /// overload, with the same suppression of the action-based source.
            /// </summary>
            public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
            {
                m_originalParameter.setValueAndParameterSource(a_strValue, a_parameterSource, this.m_nArrayIndex);
            }
            #endregion
        }
        #endregion
    }
}
