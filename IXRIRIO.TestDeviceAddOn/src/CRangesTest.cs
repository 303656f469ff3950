using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TestDeviceAddOn
{
	/// <summary>
	/// Writes each parameter's minimum and then its maximum, each read back.
	/// </summary>
	public class CRangesTest : CBaseTest
	{
		public CRangesTest(IList<CTreeNodeTestEntry> a_entries, IBaseDatabase a_database)
			: base(a_entries, a_database)
		{
		}

		protected override IEnumerable<CTestStep> createSteps(IList<CTreeNodeTestEntry> a_entries)
		{
			foreach (CTreeNodeTestEntry entry in a_entries)
			{
				yield return new CTestStep(entry, "Minimum", node => applicationRemoteControl.setTreeNodesToMin(new IBaseTreeNode[] { node }));
				yield return new CTestStep(entry, "Maximum", node => applicationRemoteControl.setTreeNodesToMax(new IBaseTreeNode[] { node }));
			}
		}
	}
}
