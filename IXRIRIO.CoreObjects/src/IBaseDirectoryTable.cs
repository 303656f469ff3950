/*
 * Directories looked up by integer key.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IBaseDirectoryTable
	{
		Dictionary<int, IBaseDirectory> directories { get; }
	}
}
