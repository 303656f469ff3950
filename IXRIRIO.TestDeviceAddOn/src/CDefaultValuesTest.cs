using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TestDeviceAddOn
{
	/// <summary>
	/// Writes each parameter's default value and reads it back.
	/// </summary>
	public class CDefaultValuesTest : CBaseTest
	{
		public CDefaultValuesTest(IList<CTreeNodeTestEntry> a_entries, IBaseDatabase a_database)
			: base(a_entries, a_database)
		{
		}

		protected override IEnumerable<CTestStep> createSteps(IList<CTreeNodeTestEntry> a_entries)
		{
			return a_entries.Select(entry => new CTestStep(entry, "Standardwert",
				node => applicationRemoteControl.setTreeNodesToDefault(new IBaseTreeNode[] { node })));
		}
	}
}
