/*
 * A min-priority queue kept as a binary heap in a list, with the smallest key at index 0. Every
 * change to the list is followed by heapify at the touched index, which moves that entry up or
 * down until heap order holds again. Swaps and removals are virtual so a subclass can follow each
 * entry's position.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseAlgos
{
  public class CPriorityQueue<TPriority, TValue> where TPriority : IComparable<TPriority>
  {
    public CPriorityQueue()
    {
      m_list = new List<KeyValuePair<TPriority, TValue>>();
    }
    public CPriorityQueue(int a_nCapacity)
    {
      m_list = new List<KeyValuePair<TPriority, TValue>>(a_nCapacity);
    }

    public void enqueue(TPriority a_priority, TValue a_value)
    {
      enqueue(new KeyValuePair<TPriority, TValue>(a_priority, a_value));
    }
    public virtual void enqueue(KeyValuePair<TPriority, TValue> a_newEntry)
    {
      m_list.Add(a_newEntry);

      heapify(m_list.Count - 1);
    }
    public virtual void clear()
    {
      m_list.Clear();
    }
    public int capacity
    {
      get { return m_list.Capacity; }
      set { m_list.Capacity = value; }
    }
    public int count
    {
      get
      {
        return m_list.Count;
      }
    }
    public KeyValuePair<TPriority, TValue> dequeue()
    {
      // On an empty queue the list indexer throws ArgumentOutOfRangeException, here and in peek.
      KeyValuePair<TPriority, TValue> result = m_list[0];
      removeAt(0);
      return result;
    }
    public KeyValuePair<TPriority, TValue> peek()
    {
      return m_list[0];
    }

    protected List<KeyValuePair<TPriority, TValue>> m_list;
    protected virtual void removeAt(int a_nIndex)
    {
      m_list[a_nIndex] = m_list[count - 1];
      m_list.RemoveAt(count - 1);
      heapify(a_nIndex);
    }
    private int getParentIndex(int a_nIndex)
    {
      return (a_nIndex - 1) / 2;
    }
    private int getFirstChildIndex(int a_nIndex)
    {
      return a_nIndex * 2 + 1;
    }
    /// <summary>
    /// Sifts up first, then down, so it serves both a new entry at the end and a key changed in
    /// either direction.
    /// </summary>
    protected void heapify(int a_nIndexOfNewEntry)
    {
      while (a_nIndexOfNewEntry > 0 && m_list[getParentIndex(a_nIndexOfNewEntry)].Key.CompareTo(m_list[a_nIndexOfNewEntry].Key) > 0)
      {
        exchangeEntries(a_nIndexOfNewEntry, getParentIndex(a_nIndexOfNewEntry));
        a_nIndexOfNewEntry = getParentIndex(a_nIndexOfNewEntry);
      }

      while (!isLeafIndex(a_nIndexOfNewEntry))
      {
        int nIndexFirstChild = getFirstChildIndex(a_nIndexOfNewEntry);

        // The second child exists only when the first is not the last index; the smaller one is
        // taken. With count 4, node 1 has only child 3.
        if (nIndexFirstChild < count - 1 && m_list[nIndexFirstChild].Key.CompareTo(m_list[nIndexFirstChild + 1].Key) > 0)
        {
          nIndexFirstChild++;
        }

        if (m_list[a_nIndexOfNewEntry].Key.CompareTo(m_list[nIndexFirstChild].Key) <= 0)
        {
          break;
        }
        else
        {
          exchangeEntries(a_nIndexOfNewEntry, nIndexFirstChild);
          a_nIndexOfNewEntry = nIndexFirstChild;
        }
      }
    }
    protected virtual void exchangeEntries(int a_nIndex1, int a_nIndex2)
    {
      KeyValuePair<TPriority, TValue> entry = m_list[a_nIndex1];
      m_list[a_nIndex1] = m_list[a_nIndex2];
      m_list[a_nIndex2] = entry;
    }
    private bool isLeafIndex(int a_nIndex)
    {
      // Nodes from count/2 on have no children: with count 5, nodes 2, 3 and 4 are leaves.
      return a_nIndex >= count / 2;
    }
  }
}
