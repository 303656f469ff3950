/*
 * Adds to the heap a map from each value to its current index, kept in step by overriding every
 * step that adds, moves or drops an entry. This gives quick contains, getPriority and
 * updatePriority by value. Values must be distinct, since Dictionary.Add throws on a value already
 * queued.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseAlgos
{
  public class CHashedPriorityQueue<TPriority, TValue> : CPriorityQueue<TPriority, TValue>
    where TPriority : IComparable<TPriority>
  {
    public CHashedPriorityQueue() : base()
    {
      m_dict = new Dictionary<TValue, int>();
    }
    public CHashedPriorityQueue(int a_nCapacity) : base(a_nCapacity)
    {
      m_dict = new Dictionary<TValue, int>(a_nCapacity);
    }

    Dictionary<TValue, int> m_dict;
    public override void enqueue(KeyValuePair<TPriority, TValue> a_newEntry)
    {
      // The base appends at index count; later sift swaps pass through exchangeEntries and correct
      // this entry.
      m_dict.Add(a_newEntry.Value, count);
      base.enqueue(a_newEntry);
    }
    public override void clear()
    {
      m_dict.Clear();
      base.clear();
    }
    protected override void removeAt(int a_nIndex)
    {
      KeyValuePair<TPriority, TValue> oldEntry = m_list[a_nIndex];
      m_dict.Remove(oldEntry.Value);
      if (a_nIndex < count - 1)
      {
        // The base fills the hole with the last entry, so that entry's new index is recorded
        // before the move.
        KeyValuePair<TPriority, TValue> moveEntry = m_list[count - 1];
        m_dict[moveEntry.Value] = a_nIndex;
      }
      base.removeAt(a_nIndex);
    }
    protected override void exchangeEntries(int a_nIndex1, int a_nIndex2)
    {
      KeyValuePair<TPriority, TValue> entry1 = m_list[a_nIndex1];
      KeyValuePair<TPriority, TValue> entry2 = m_list[a_nIndex2];
      m_dict[entry1.Value] = a_nIndex2;
      m_dict[entry2.Value] = a_nIndex1;
      base.exchangeEntries(a_nIndex1, a_nIndex2);
    }
    public TPriority getPriority(TValue a_value)
    {
      return m_list[m_dict[a_value]].Key;
    }
    public bool contains(TValue a_value)
    {
      return m_dict.ContainsKey(a_value);
    }
    public void updatePriority(TValue a_value, TPriority a_newPriority)
    {
      int nIndex = m_dict[a_value];
      m_list[nIndex] = new KeyValuePair<TPriority, TValue>(a_newPriority, a_value);
      heapify(nIndex);
    }
  }
}
