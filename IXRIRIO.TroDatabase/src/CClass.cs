using System;
using System.Text.RegularExpressions;

namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// The class column of a parameter: its kind, and for texts the length in bytes, for arrays
	/// the dimension and the ID step between the elements. Written "STRING(16)" or "VALUE[4,16]".
	/// </summary>
	public class CClass : CTroDBObject
	{
		public enum CLASSES
		{
			VALUE,
			COMBO,
			TOGGLE,
			STRING,
			PASSWORD,
			ACTION,
		}

		private static readonly Regex CLASS_PATTERN = new Regex(@"^\s*([A-Za-z]+)\s*(?:\(\s*(\d+)\s*\))?\s*(?:\[\s*(\d+)\s*(?:,\s*(\d+)\s*)?\])?\s*$");

		public CClass(IParameter a_parent)
		{
			parent = a_parent;
			classtype = CLASSES.VALUE;
			dimension = 1;
		}

		public CClass(IParameter a_parent, CClass a_ClassToCopy)
		{
			parent = a_parent;
			classtype = a_ClassToCopy.classtype;
			stringLength = a_ClassToCopy.stringLength;
			dimension = a_ClassToCopy.dimension;
			dimensionIDInc = a_ClassToCopy.dimensionIDInc;
		}

		public IParameter parent { get; private set; }

		public override CTroDatabase database
		{
			get { return parent.parent.parent.parent; }
		}

		public CLASSES classtype { get; set; }

		/// <summary>
		/// Length in bytes of a STRING or PASSWORD.
		/// </summary>
		public int stringLength { get; set; }

		/// <summary>
		/// Number of array elements; 1 for a plain parameter.
		/// </summary>
		public int dimension { get; set; }

		/// <summary>
		/// ID distance of two neighbouring array elements.
		/// </summary>
		public int dimensionIDInc { get; set; }

		/// <summary>
		/// Reads "KIND", "KIND(length)" and "KIND[dimension,increment]"; an unknown kind throws.
		/// </summary>
		public void parse(string a_strToken)
		{
			Match match = CLASS_PATTERN.Match(a_strToken ?? "");
			CLASSES classType;
			if (!match.Success || !Enum.TryParse(match.Groups[1].Value.ToUpperInvariant(), out classType))
			{
				throw new Exception("Unbekannte Klasse: " + a_strToken);
			}
			classtype = classType;
			stringLength = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;
			dimension = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 1;
			dimensionIDInc = match.Groups[4].Success ? int.Parse(match.Groups[4].Value) : (dimension > 1 ? 1 : 0);
		}

		public override string ToString()
		{
			string strClass = classtype.ToString();
			if ((classtype == CLASSES.STRING) || (classtype == CLASSES.PASSWORD))
			{
				strClass += "(" + stringLength + ")";
			}
			if (dimension > 1)
			{
				strClass += "[" + dimension + "," + dimensionIDInc + "]";
			}
			return strClass;
		}
	}
}
