using System;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Names the source code revision an assembly was built from; CErrorReportHelper reports it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
	public class SourceCodeRevisionAttribute : Attribute
	{
		public SourceCodeRevisionAttribute(string a_strSourceCodeRevInfo)
		{
			sourceCodeRevInfo = a_strSourceCodeRevInfo;
		}

		public string sourceCodeRevInfo { get; private set; }
	}
}
