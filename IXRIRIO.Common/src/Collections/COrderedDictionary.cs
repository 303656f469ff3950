using System.Collections.Generic;

namespace IXRIRIO.Common.Collections
{
	/// <summary>
	/// A dictionary that keeps its keys in the order in which they were added.
	/// </summary>
	public class COrderedDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> m_values = new Dictionary<TKey, TValue>();
		private readonly List<TKey> m_keys = new List<TKey>();

		public int Count
		{
			get { return m_keys.Count; }
		}

		/// <summary>
		/// The keys in the order of adding.
		/// </summary>
		public IList<TKey> Keys
		{
			get { return m_keys.AsReadOnly(); }
		}

		/// <summary>
		/// Setting a new key adds it at the end; setting an existing key keeps its place.
		/// </summary>
		public TValue this[TKey a_key]
		{
			get { return m_values[a_key]; }
			set
			{
				if (!m_values.ContainsKey(a_key))
				{
					m_keys.Add(a_key);
				}
				m_values[a_key] = value;
			}
		}

		public void Add(TKey a_key, TValue a_value)
		{
			m_values.Add(a_key, a_value);
			m_keys.Add(a_key);
		}

		public bool ContainsKey(TKey a_key)
		{
			return m_values.ContainsKey(a_key);
		}

		public void Clear()
		{
			m_values.Clear();
			m_keys.Clear();
		}
	}
}
