using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TestDeviceAddOn
{
	/// <summary>
	/// Writes a random value within each parameter's range; the same seed gives the same values.
	/// As a persistence test, all values are written first and read back after the defaults are
	/// loaded.
	/// </summary>
	public class CRandomWriteTest : CBaseTest
	{
		private Random m_random;
		private bool m_bPersistent;

		public CRandomWriteTest(int a_nSeed, IList<CTreeNodeTestEntry> a_entries, IBaseDatabase a_database, bool a_bPersistent)
			: base(a_entries, a_database)
		{
			m_random = new Random(a_nSeed);
			m_bPersistent = a_bPersistent;
		}

		protected override bool readAfterAllWritten { get { return m_bPersistent; } }

		protected override IEnumerable<CTestStep> createSteps(IList<CTreeNodeTestEntry> a_entries)
		{
			// The values are drawn here, in list order, so they depend on the seed alone.
			return a_entries.Select(entry =>
			{
				IBaseParameter parameter = entry.treeNode.treeItemParameter;
				double fValue = parameter.minValue + m_random.NextDouble() * (parameter.maxValue - parameter.minValue);
				return new CTestStep(entry, "Zufallswert " + fValue.ToString(CultureInfo.InvariantCulture), node => node.treeItemParameter.doubleValue = fValue);
			}).ToList();
		}
	}
}
