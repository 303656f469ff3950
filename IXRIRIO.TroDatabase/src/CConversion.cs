namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// The conversion column of a parameter. A combo or toggle names its user table, and the value
	/// and name columns where they differ from "Value" and "Name": "Table;ValueColumn;NameColumn".
	/// Other classes hold a conversion function, or a factor and a printf format: "0.1;%.1f".
	/// </summary>
	public class CConversion : CTroDBObject
	{
		public CConversion(IParameter a_parent)
		{
			parent = a_parent;
			CTroDatabase db = a_parent.parent.parent.parent;
			conversion = new CFunctionLinkedString(db, lstring.Source.ParameterConversion);
			conversionFactor = new CFunctionLinkedString(db, lstring.Source.ParameterConversion);
			valueFormat = new CLinkedString(db, lstring.Source.ParameterConversionValueFormat);
			valueColumnName = "Value";
			nameColumnName = "Name";
		}

		public CConversion(IParameter a_parent, CConversion a_ConversionToCopy)
		{
			parent = a_parent;
			conversion = new CFunctionLinkedString(a_ConversionToCopy.conversion);
			conversionFactor = new CFunctionLinkedString(a_ConversionToCopy.conversionFactor);
			valueFormat = new CLinkedString(a_ConversionToCopy.valueFormat);
			valueColumnName = a_ConversionToCopy.valueColumnName;
			nameColumnName = a_ConversionToCopy.nameColumnName;
			tableLink = a_ConversionToCopy.tableLink;
		}

		public CConversion(IParameter a_parent, CClass a_class, string a_strToken, CLanguageTable a_LanguageTable)
			: this(a_parent)
		{
			parse(a_class, a_strToken, a_LanguageTable);
		}

		public IParameter parent { get; private set; }

		public override CTroDatabase database
		{
			get { return parent.parent.parent.parent; }
		}

		/// <summary>
		/// The user table of a combo, or the conversion function of other classes.
		/// </summary>
		public CFunctionLinkedString conversion { get; set; }

		public CFunctionLinkedString conversionFactor { get; set; }

		public CLinkedString valueFormat { get; set; }

		public string valueColumnName { get; set; }

		public string nameColumnName { get; set; }

		/// <summary>
		/// True when conversion names a user table.
		/// </summary>
		public bool tableLink { get; set; }

		public void parse(CClass a_class, string a_strToken, CLanguageTable a_LanguageTable)
		{
			string[] parts = (a_strToken ?? "").Split(';');
			if ((a_class.classtype == CClass.CLASSES.COMBO) || (a_class.classtype == CClass.CLASSES.TOGGLE))
			{
				tableLink = true;
				conversion = new CFunctionLinkedString(parts[0], a_LanguageTable, lstring.Source.ParameterConversion);
				if (parts.Length > 1)
				{
					valueColumnName = parts[1];
				}
				if (parts.Length > 2)
				{
					nameColumnName = parts[2];
				}
				return;
			}
			tableLink = false;
			if (parts.Length == 1)
			{
				CFunctionLinkedString conversionFunction = new CFunctionLinkedString(parts[0], a_LanguageTable, lstring.Source.ParameterConversion);
				if (conversionFunction.isFunction)
				{
					conversion = conversionFunction;
					return;
				}
			}
			conversionFactor = new CFunctionLinkedString(parts[0], a_LanguageTable, lstring.Source.ParameterConversion);
			if (parts.Length > 1)
			{
				valueFormat = new CLinkedString(parts[1], a_LanguageTable, lstring.Source.ParameterConversionValueFormat);
			}
		}

		public string saveTolken(CLanguageTable a_LanguageTable)
		{
			if (tableLink)
			{
				string strToken = conversion.saveTolken(a_LanguageTable);
				if ((valueColumnName != "Value") || (nameColumnName != "Name"))
				{
					strToken += ";" + valueColumnName + ";" + nameColumnName;
				}
				return strToken;
			}
			if (conversion.isFunction)
			{
				return conversion.saveTolken(a_LanguageTable);
			}
			string strFormat = valueFormat.saveTolken(a_LanguageTable);
			string strFactor = conversionFactor.saveTolken(a_LanguageTable);
			return (strFormat == "") ? strFactor : strFactor + ";" + strFormat;
		}

		public override string ToString()
		{
			if (tableLink)
			{
				return conversion.ToString();
			}
			if (conversion.isFunction)
			{
				return conversion.ToString();
			}
			string strFormat = valueFormat.ToString();
			return (strFormat == "") ? conversionFactor.ToString() : conversionFactor + ";" + strFormat;
		}
	}
}
