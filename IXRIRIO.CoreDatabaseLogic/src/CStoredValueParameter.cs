namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// The value store the value, string and combo parameters share: one raw string per array
	/// position, unset positions reading as the default until a value is set.
	/// </summary>
	public abstract class CStoredValueParameter : CBaseParameter
	{
		private string[] m_strValues;
		private bool[] m_bInitialized;

		protected CStoredValueParameter(CBaseParameterTable a_parameterTable)
			: base(a_parameterTable)
		{
		}

		private void ensureStore()
		{
			if ((m_strValues == null) || (m_strValues.Length != dimension))
			{
				m_strValues = new string[dimension];
				m_bInitialized = new bool[dimension];
			}
		}

		public override string getRawValue(int a_nArrayIndex)
		{
			ensureStore();
			return m_strValues[a_nArrayIndex] ?? defaultValue;
		}

		public override bool getIsParameterValueInitialized(int a_nArrayIndex)
		{
			ensureStore();
			return m_bInitialized[a_nArrayIndex];
		}

		public override void setRawValue(string a_strRawValue, int a_nArrayIndex)
		{
			ensureStore();
			if (m_bInitialized[a_nArrayIndex] && (m_strValues[a_nArrayIndex] == a_strRawValue))
			{
				onParameterValueNotChanged();
				return;
			}
			if (!onBeforeParameterValueChanged())
			{
				return;
			}
			m_strValues[a_nArrayIndex] = a_strRawValue;
			m_bInitialized[a_nArrayIndex] = true;
			if (!modifiedFlag)
			{
				modifiedFlag = true;
			}
			checkValid(a_nArrayIndex);
			onParameterValueChanged();
		}

		public override bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
		{
			if (!a_bForceDefault && keepUnchangedByLoadingDefaultFlag)
			{
				return false;
			}
			ensureStore();
			bool bChanged = false;
			string strDefault = defaultValue;
			for (int i = 0; i < dimension; i++)
			{
				if (!m_bInitialized[i] || (m_strValues[i] != strDefault))
				{
					setRawValue(strDefault, i);
					bChanged = true;
				}
			}
			if (a_bCheckValid)
			{
				checkValid(-1);
			}
			return bChanged;
		}
	}
}
