using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// A text parameter with a byte length limit; for ASCII texts the range string lists the
	/// allowed characters, with "x..y" for a run of characters.
	/// </summary>
	public class CStringParameter : CStoredValueParameter, IBaseStringParameter
	{

		[EditorBrowsable(EditorBrowsableState.Never)]
		public CStringParameter(CBaseParameterTable a_parameterTable)
			: base(a_parameterTable)
		{
		}

		public virtual int maxStringByteLength
		{
			get { return int.MaxValue; }
		}

		public virtual StringType stringType
		{
			get { return StringType.ASCII; }
		}

		/// <summary>
		/// An empty range allows every character.
		/// </summary>
		public bool isCharInRange(char a_Char)
		{
			string strRange = rangeString;
			if (string.IsNullOrEmpty(strRange) || (stringType != StringType.ASCII))
			{
				return true;
			}
			int i = 0;
			while (i < strRange.Length)
			{
				if ((i > 0) && (i < strRange.Length - 2) && (strRange.Substring(i, 2) == ".."))
				{
					if ((a_Char >= strRange[i - 1]) && (a_Char <= strRange[i + 2]))
					{
						return true;
					}
					i += 3;
				}
				else
				{
					if (strRange[i] == a_Char)
					{
						return true;
					}
					i++;
				}
			}
			return false;
		}

		private int getByteLength(string a_strValue)
		{
			return (stringType == StringType.ASCII) ? Encoding.ASCII.GetByteCount(a_strValue) : Encoding.UTF8.GetByteCount(a_strValue);
		}

		#region value
		/// <summary>
		/// A text that is too long or holds a character outside the range is invalid.
		/// </summary>
		public override void checkValid(int a_nChangedArrayIndex)
		{
			bool bInvalid = false;
			for (int i = 0; i < dimension; i++)
			{
				string strValue = getRawValue(i) ?? "";
				if (getByteLength(strValue) > maxStringByteLength)
				{
					bInvalid = true;
				}
				foreach (char c in strValue)
				{
					if (!isCharInRange(c))
					{
						bInvalid = true;
					}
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
			return new CArrayLinkStringParameter(this, a_nArrayIndex);
		}

		/// <summary>
		/// One array position of a text parameter.
		/// </summary>
		public class CArrayLinkStringParameter : CArrayLinkBaseParameter, IBaseStringParameter
		{
			private CStringParameter m_stringParameter;

			protected internal CArrayLinkStringParameter(CStringParameter a_originalParameter, int a_nArrayIndex)
				: base(a_originalParameter, a_nArrayIndex)
			{
				m_stringParameter = a_originalParameter;
			}

			public override TParameterDataSource parameterSource
			{
				get { return m_stringParameter.getParameterDataSource(m_nArrayIndex); }
				set { m_stringParameter.setParameterDataSource(value, m_nArrayIndex); }
			}

			public StringType stringType
			{
				get { return m_stringParameter.stringType; }
			}

			public int maxStringByteLength
			{
				get { return m_stringParameter.maxStringByteLength; }
			}

			public bool isCharInRange(char a_Char)
			{
				return m_stringParameter.isCharInRange(a_Char);
			}
		}
	}
}
