/*
 * Separators looked up by integer key.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IBaseSeparatorTable
	{
		Dictionary<int, IBaseSeparator> separators { get; }
	}
}
