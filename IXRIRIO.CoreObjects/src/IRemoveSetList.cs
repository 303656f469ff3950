/*
 * Extends IList with removeSet, which takes a whole collection of elements at once.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IRemoveSetList<T> : IList<T>
	{
		void removeSet(ICollection<T> a_set);
	}
}
