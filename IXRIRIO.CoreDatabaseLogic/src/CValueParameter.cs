using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// A numeric parameter: the raw value is the number the device holds, the processed value is
	/// the raw value times the conversion factor, written with the printf format of the database.
	/// </summary>
	public class CValueParameter : CStoredValueParameter, IBaseValueParameter
	{

		[EditorBrowsable(EditorBrowsableState.Never)]
		public CValueParameter(CBaseParameterTable a_parameterTable)
			: base(a_parameterTable)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double defaultConstMinValue { private get; set; } = double.MinValue;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double defaultConstMaxValue { private get; set; } = double.MaxValue;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string defaultConstFormatEditValue { private get; set; } = "";

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double defaultConstConversionFactor { private get; set; } = 1.0;

		public override double minValue
		{
			get { return defaultConstMinValue; }
		}

		public override double maxValue
		{
			get { return defaultConstMaxValue; }
		}

		public virtual double stepWidth
		{
			get { return 1; }
		}

		/// <summary>
		/// printf format of the processed value; empty writes the number as it is.
		/// </summary>
		protected virtual string formatEditValue
		{
			get { return defaultConstFormatEditValue; }
		}

		protected virtual double conversionFactor
		{
			get { return defaultConstConversionFactor; }
		}

		public string formatConversion
		{
			get { return formatEditValue; }
		}

		#region value
		/// <summary>
		/// A value outside minValue..maxValue is invalid; a_nChangedArrayIndex -1 checks all
		/// positions.
		/// </summary>
		public override void checkValid(int a_nChangedArrayIndex)
		{
			bool bInvalid = false;
			for (int i = 0; i < dimension; i++)
			{
				double fValue;
				if (!CMathHelper.tryParseDouble(getRawValue(i), out fValue) || (fValue < minValue) || (fValue > maxValue))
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

		#region conversion
		public override TConvertInResult getProcessedFromRaw(string a_strRawValue)
		{
			double fRaw;
			if (!CMathHelper.tryParseDouble(a_strRawValue, out fRaw))
			{
				return new TConvertInResult(a_strRawValue);
			}
			double fProcessed = fRaw * conversionFactor;
			if (string.IsNullOrEmpty(formatEditValue))
			{
				return new TConvertInResult(fProcessed.ToString("r", NumberFormatInfo.InvariantInfo));
			}
			return new TConvertInResult(fProcessed, formatEditValue);
		}

		public override string getRawFromProcessed(string a_strProcValue)
		{
			double fProcessed;
			if (!CMathHelper.tryParseDouble(a_strProcValue, out fProcessed))
			{
				return a_strProcValue;
			}
			return (fProcessed / conversionFactor).ToString("r", NumberFormatInfo.InvariantInfo);
		}

		public int getDecimalPlaces()
		{
			return new TConvertInResult(0.0, string.IsNullOrEmpty(formatEditValue) ? "%.0f" : formatEditValue).decimalPlaces;
		}

		public string getProcessedRangeString()
		{
			return getProcessedRangeString(false);
		}

		/// <summary>
		/// The range as "min..max" in processed values, the unit after it on request.
		/// </summary>
		public string getProcessedRangeString(bool a_bIncludeUnit)
		{
			string strRange = getProcessedFromRaw(minValue.ToString("r", NumberFormatInfo.InvariantInfo)).Value + ".." + getProcessedFromRaw(maxValue.ToString("r", NumberFormatInfo.InvariantInfo)).Value;
			if (a_bIncludeUnit && !string.IsNullOrEmpty(unit))
			{
				strRange += " " + unit;
			}
			return strRange;
		}
		#endregion

		/// <summary>
		/// Without an edit function the value is edited in place: the edit object is the parameter.
		/// </summary>
		public override IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
		{
			return new CSimpleEditActionResult { editObject = this };
		}

		public override IBaseParameter createArrayLinkParameter(int a_nArrayIndex)
		{
			return new CArrayLinkValueParameter(this, a_nArrayIndex);
		}

		/// <summary>
		/// One array position of a value parameter.
		/// </summary>
		public class CArrayLinkValueParameter : CArrayLinkBaseParameter, IBaseValueParameter
		{
			private CValueParameter m_valueParameter;

			protected internal CArrayLinkValueParameter(CValueParameter a_originalParameter, int a_nArrayIndex)
				: base(a_originalParameter, a_nArrayIndex)
			{
				m_valueParameter = a_originalParameter;
			}

			public override TParameterDataSource parameterSource
			{
				get { return m_valueParameter.getParameterDataSource(m_nArrayIndex); }
				set { m_valueParameter.setParameterDataSource(value, m_nArrayIndex); }
			}

			public string formatConversion
			{
				get { return m_valueParameter.formatConversion; }
			}

			public double stepWidth
			{
				get { return m_valueParameter.stepWidth; }
			}

			public string getProcessedRangeString()
			{
				return m_valueParameter.getProcessedRangeString();
			}

			public string getProcessedRangeString(bool a_bIncludeUnit)
			{
				return m_valueParameter.getProcessedRangeString(a_bIncludeUnit);
			}

			public int getDecimalPlaces()
			{
				return m_valueParameter.getDecimalPlaces();
			}
		}
	}
}
