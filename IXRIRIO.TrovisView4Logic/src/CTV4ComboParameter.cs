/*
 * Adapts a combo parameter to the TV4 layer. The base value, flag, error, icon and data-source
 * hooks are overridden to run the base first and then report the change to
 * CStaticTV4ParameterHelper or to the database's view change manager. Editing goes through one
 * static delegate shared by every instance. The nested array link class stands for a single
 * element and forwards source, device time, colour, range and pre/post hooks to its parent.
 * setValueAndParameterSource clears an instance flag only while the raw value is set, so the
 * value-changed hook does not derive a source that the explicit one then overwrites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
   /// <summary>
   /// Combo parameter that tracks the data source of each array element and reports changes to the
   /// view change manager.
   /// </summary>
   public class CTV4ComboParameter : CComboParameter, ITV4Parameter
   {
      /// <summary>
      /// The delegate receives the parameter itself, so one static handler can serve every
      /// instance.
      /// </summary>
      public delegate IEditActionResult doEditDelegate(CComboParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);

      /// <summary>
      /// Shared by all instances; doEdit calls it without a null check, so it has to be set before
      /// any edit.
      /// </summary>
      private static doEditDelegate m_DoEditFunction;

      /// <summary>
      /// Because the field is static, setting this replaces the handler for all instances at once,
      /// including those already created.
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

      /// <summary>
      /// Set to 0 in the constructor; getValue turns it into text through
      /// CStaticTV4ParameterHelper.getColorString for the "defaultColor" column.
      /// </summary>
      public int defaultColor
      {
         get;
         set;
      }

      /// <summary>
      /// False for combo values, which matches the NaN bounds of the range properties.
      /// </summary>
      public bool parameterHasValueRange
      {
         get
         {
            return false;
         }
      }
      /// <summary>
      /// Combo values have no range, so NaN is returned and setting throws.
      /// </summary>
      public double defaultRangeMin
      {
         get
         { 
            return double.NaN;
         }
         set
         {
            throw new NotSupportedException();
         }
      }

      private DateTime m_lastDeviceTime;
      /// <summary>
      /// The event fires only when the new time differs from the stored one, so setting the same
      /// time twice raises it once.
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
               if (lastDeviceTimeChangedEvent != null)
               {
                  lastDeviceTimeChangedEvent(this, EventArgs.Empty);
               }
            }
         }
      }

      /// <summary>
      /// Element links add their handlers here through the parent, so a change made through any
      /// link reaches every subscriber.
      /// </summary>
      public event EventHandler lastDeviceTimeChangedEvent;

      /// <summary>
      /// There is no maximum either, so the getter returns NaN and the setter throws
      /// NotSupportedException.
      /// </summary>
      public double defaultRangeMax
      {
         get
         {
            return double.NaN;
         }
         set
         {
            throw new NotSupportedException();
         }
      }

      /// <summary>
      /// Read by onParameterValueChanged; it is false only while setValueAndParameterSource writes
      /// the raw value.
      /// </summary>
      private bool m_bSetParameterSourceAccordingToCurrentAction = true;

      public CTV4ComboParameter(CBaseParameterTable a_table) :
         base(a_table)
      {
         defaultColor = 0;
      }

      /// <summary>
      /// The installed handler receives this parameter and decides the result; nothing of the edit
      /// is done here.
      /// </summary>
      public override IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
      {
         return m_DoEditFunction(this, a_treeNode, a_delayedOperations);
      }

      /// <summary>
      /// The cast of m_database to CTV4BaseDatabase needs the parameter to belong to a TV4
      /// database, and the hooks below use the same cast.
      /// </summary>
      public void setParameterSourceAccordingToCurrentAction()
      {
         CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)m_database, this);
      }

      /// <summary>
      /// Parameters that keep their value when defaults load change their source and error only on
      /// a forced default. All others are reset to auto, lose the error and are marked unmodified.
      /// </summary>
      public override bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
      {
         // Base default loading runs first, so the source and flag changes below are applied after
         // the values have been reset.
         bool bResult = base.loadDefault(a_bForceDefault, a_bCheckValid);
         // check, whether we shall keep
         if (keepUnchangedByLoadingDefaultFlag)
         {
            if (a_bForceDefault)
            {
               // update value source
               for (int i = 0; i < dimension; i++)
               {
                  // For example, with dimension 3, elements 0, 1 and 2 each get the Default
                  // source.
                  setParameterDataSource(TParameterDataSource.Default, i);
               }
               errorMessage = null;
            }
         }
         else
         {
            for (int i = 0; i < dimension; i++)
            {
               setParameterDataSource(TParameterDataSource.Default, i);
            }
            errorMessage = null;
            // Cleared after the loop, so it overrides the modified mark that
            // onParameterDataSourceChanged sets when a source changes.
            modifiedFlag = false;
         }
         return bResult;
      }


      /// <summary>
      /// Two extra columns are answered before the base lookup: "parameterSource" gives the enum
      /// name of that element's source and "defaultColor" gives the colour string. Any other column
      /// goes to the base.
      /// </summary>
      public override string getValue(string a_strColumnField, int a_nArrayIndex)
      {
         if (a_strColumnField == "parameterSource")
         {
            return getParameterDataSource(a_nArrayIndex).ToString();
         }
         else if (a_strColumnField == "defaultColor")
         {
            return CStaticTV4ParameterHelper.getColorString(defaultColor);
         }
         else
         {
            return base.getValue(a_strColumnField, a_nArrayIndex);
         }
      }

      /// <summary>
      /// This public overload writes element 0; element links use the internal overload with their
      /// own index.
      /// </summary>
      public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
      {
         setValueAndParameterSource(a_strValue, a_parameterSource, 0);
      }

      internal void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource, int a_nArrayIndex)
      {
         // The flag keeps the value change handler from setting the source by the current action,
         // because an explicit source is set right after.
         m_bSetParameterSourceAccordingToCurrentAction = false;
         setRawValue(a_strValue, a_nArrayIndex);
         // The flag is restored before the source is set, so source changes made afterwards follow
         // the normal rule again.
         m_bSetParameterSourceAccordingToCurrentAction = true;
         setParameterDataSource(a_parameterSource, a_nArrayIndex);
      }

      /// <summary>
      /// create arrayLink parameter
      /// </summary>
      /// <param name="a_nArrayIndex"> arrayIndex </param>
      /// <returns> arrayLinkParameter</returns>
      public override IBaseParameter createArrayLinkParameter(int a_nArrayIndex)
      {
         // A new link object is created on each call; links keep no state of their own beyond the
         // index and share everything else through this parent.
         return new CArrayLinkTV4ComboParameter(this, a_nArrayIndex);
      }

      protected override void onParameterDataSourceChanged()
      {
         base.onParameterDataSourceChanged();
         // The manager may be null, and then only the modified flag is set.
         if (((CTV4BaseDatabase)m_database).viewChangeManager != null)
         {
            ((CTV4BaseDatabase)m_database).viewChangeManager.signalChangedParameterSource(this);
         }
         // Any change of the data source marks the parameter as modified.
         modifiedFlag = true;
      }

      protected override void onParameterFlagChanged(TParameterFlags a_changedFlag)
      {
         base.onParameterFlagChanged(a_changedFlag);
         // The helper receives the database's current tree table cast to CTV4TreeTable, next to
         // this parameter and the changed flag.
         CStaticTV4ParameterHelper.onParameterFlagChanged(this, (CTV4TreeTable)m_database.currentTreeTable, a_changedFlag);
      }

      protected override void onParameterValueChanged()
      {
         base.onParameterValueChanged();
         // The flag is passed so the helper knows whether to derive the source from the current
         // action.
         CStaticTV4ParameterHelper.onParameterValueChanged((CTV4BaseDatabase)m_database, this, m_bSetParameterSourceAccordingToCurrentAction);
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
      /// <summary>
      /// Only the view change manager is told; unlike a source change, an icon change leaves the
      /// modified flag as it is.
      /// </summary>
      protected override void onIconIndexChanged()
      {
         base.onIconIndexChanged();
         if (((CTV4BaseDatabase)m_database).viewChangeManager != null)
         {
            ((CTV4BaseDatabase)m_database).viewChangeManager.signalChangedParameterIconIndex(this);
         }
      }

      /// <summary>
      /// View of one array element that forwards source, time, colour, range and hook calls to the
      /// parent parameter, so element and parent share one state.
      /// </summary>
      public class CArrayLinkTV4ComboParameter : CArrayLinkComboParameter, ITV4Parameter
      {
         /// <summary>
         /// Set once in the constructor; every forwarding member below reads through it.
         /// </summary>
         private CTV4ComboParameter m_originalParameter;

         public override TParameterDataSource parameterSource
         {
            get
            {
               // The link's own index selects the element's source in the parent, so links with
               // different indices keep separate sources.
               return m_originalParameter.getParameterDataSource(m_nArrayIndex);
            }
            set
            {
               m_originalParameter.setParameterDataSource(value, m_nArrayIndex);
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
         /// Handlers are stored on the parent's event, so the sender they receive is the parent and
         /// not this link.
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

         /// <summary>
         /// Each pre and post call hands the parent's method to the database's delayMethodInvoker
         /// and returns whatever the invoker reports.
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

         public void setParameterSourceAccordingToCurrentAction()
         {
            // Unlike the other members, this passes the link itself and its own database property
            // rather than the parent.
            CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)database, this);
         }

         public bool parameterHasValueRange
         {
            get
            {
               return m_originalParameter.parameterHasValueRange;
            }
         }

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

         /// <summary>
         /// Setting goes to the parent, so it throws NotSupportedException just as the parent does.
         /// </summary>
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

         public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
         {
            // The internal overload is used with this link's index, so the flag handling applies
            // to the right element.
            m_originalParameter.setValueAndParameterSource(a_strValue, a_parameterSource, m_nArrayIndex);
         }


         /// <summary>
         /// Reached from the parent's createArrayLinkParameter, which passes the parent and the
         /// element index.
         /// </summary>
         protected internal CArrayLinkTV4ComboParameter(CTV4ComboParameter a_originalParameter, int a_nArrayIndex) :
            base(a_originalParameter, a_nArrayIndex)
         {
            m_originalParameter = a_originalParameter;
         }
      }


   }
}
