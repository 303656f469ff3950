using System.Collections;

namespace IXRIRIO.Common.Collections
{
	public static class CCollection
	{
		/// <summary>
		/// True for null and for a collection without items.
		/// </summary>
		public static bool isNullOrEmpty(ICollection a_collection)
		{
			return a_collection == null || a_collection.Count == 0;
		}
	}
}
