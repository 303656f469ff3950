using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// A parameter whose values are the rows of a user table: the raw value is the row's value
	/// column, the processed value its name column. The range string limits the rows offered.
	/// </summary>
	public class CComboParameter : CStoredValueParameter, IBaseComboParameter
	{

		[EditorBrowsable(EditorBrowsableState.Never)]
		public CComboParameter(CBaseParameterTable a_parameterTable)
			: base(a_parameterTable)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string defaultConstLinkedTableName { private get; set; } = "";

		public virtual bool isToggle
		{
			get { return false; }
		}

		public virtual IBaseUserTable getLinkedTable()
		{
			CBaseUserTable table;
			if ((m_database.userTables == null) || !m_database.userTables.TryGetValue(defaultConstLinkedTableName, out table))
			{
				return null;
			}
			return table;
		}

		public virtual string getValueColumn()
		{
			return "Value";
		}

		public virtual string getNameColumn()
		{
			return "Name";
		}

		/// <summary>
		/// The row of the linked table that holds the raw value and lies in the range, -1 if none.
		/// </summary>
		private int getRowIndex(double a_fRaw)
		{
			CBaseUserTable table = getLinkedTable() as CBaseUserTable;
			if ((table == null) || !CBaseUserTable.isInRange(a_fRaw, rangeString))
			{
				return -1;
			}
			return table.getRowIndexForValue(id, getValueColumn(), a_fRaw);
		}

		#region conversion
		public override TConvertInResult getProcessedFromRaw(string a_strRawValue)
		{
			double fRaw;
			CBaseUserTable table = getLinkedTable() as CBaseUserTable;
			if ((table == null) || !CMathHelper.tryParseDouble(a_strRawValue, out fRaw))
			{
				return new TConvertInResult(a_strRawValue);
			}
			int nRow = getRowIndex(fRaw);
			if (nRow < 0)
			{
				return new TConvertInResult(a_strRawValue);
			}
			TConvertInResult result = new TConvertInResult(table.getItem(id, getNameColumn(), nRow));
			result.convertedValue = fRaw;
			result.iconIndex = table.getAllIcons(id)[nRow];
			return result;
		}

		public override string getRawFromProcessed(string a_strProcValue)
		{
			CBaseUserTable table = getLinkedTable() as CBaseUserTable;
			if (table != null)
			{
				for (int i = 0; i < table.rowCount; i++)
				{
					double fValue = table.getValueForIndex(id, getValueColumn(), i);
					if ((table.getItem(id, getNameColumn(), i) == a_strProcValue) && CBaseUserTable.isInRange(fValue, rangeString))
					{
						return fValue.ToString("r", NumberFormatInfo.InvariantInfo);
					}
				}
			}
			return a_strProcValue;
		}
		#endregion

		#region value
		/// <summary>
		/// A value that no row of the linked table (within the range) holds is invalid.
		/// </summary>
		public override void checkValid(int a_nChangedArrayIndex)
		{
			bool bInvalid = false;
			for (int i = 0; i < dimension; i++)
			{
				double fValue;
				if (!CMathHelper.tryParseDouble(getRawValue(i), out fValue) || (getRowIndex(fValue) < 0))
				{
					bInvalid = true;
				}
			}
			if (invalidFlag != bInvalid)
			{
				invalidFlag = bInvalid;
			}
		}
		#endregion

		public override IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
		{
			return new CSimpleEditActionResult { editObject = this };
		}

		public override IBaseParameter createArrayLinkParameter(int a_nArrayIndex)
		{
			return new CArrayLinkComboParameter(this, a_nArrayIndex);
		}

		/// <summary>
		/// One array position of a combo parameter.
		/// </summary>
		public class CArrayLinkComboParameter : CArrayLinkBaseParameter, IBaseComboParameter
		{
			private CComboParameter m_comboParameter;

			protected internal CArrayLinkComboParameter(CComboParameter a_originalParameter, int a_nArrayIndex)
				: base(a_originalParameter, a_nArrayIndex)
			{
				m_comboParameter = a_originalParameter;
			}

			public override TParameterDataSource parameterSource
			{
				get { return m_comboParameter.getParameterDataSource(m_nArrayIndex); }
				set { m_comboParameter.setParameterDataSource(value, m_nArrayIndex); }
			}

			public bool isToggle
			{
				get { return m_comboParameter.isToggle; }
			}

			public IBaseUserTable getLinkedTable()
			{
				return m_comboParameter.getLinkedTable();
			}

			public string getValueColumn()
			{
				return m_comboParameter.getValueColumn();
			}

			public string getNameColumn()
			{
				return m_comboParameter.getNameColumn();
			}
		}
	}
}
