/*
 * A list that also maps each item to its index, so Contains, IndexOf and Remove use dictionary
 * lookups instead of scans. Add appends and records the new index directly. Every change that can
 * shift positions rebuilds the whole map in one pass over the list. Items must be distinct and
 * usable as dictionary keys, since each one is added to the dictionary as a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
  public class CListDict<T> : IRemoveSetList<T>
  {
    private List<T> m_list = new List<T>();
    private Dictionary<T, int> m_dict = new Dictionary<T, int>();

    public CListDict()
    {
      this.m_list = new List<T>();
      this.m_dict = new Dictionary<T, int>();
    }

    public CListDict(int a_nCapacity)
    {
      this.m_list = new List<T>(a_nCapacity);
      this.m_dict = new Dictionary<T, int>(a_nCapacity);
    }

    /// <summary>
    /// Keeps the remaining items in their order and rebuilds the map once for the whole set. The
    /// capacity estimate is clamped at zero when the set is larger than the list.
    /// </summary>
    public void removeSet(ICollection<T> a_set)
    {
      List<T> newList = new List<T>(Math.Max(0, this.m_list.Count - a_set.Count));
      foreach (T value in this.m_list)
      {
        if (!a_set.Contains(value))
          newList.Add(value);
      }
      this.m_list = newList;
      this.rebuildDict();
    }

    public int IndexOf(T item)
    {
      if (this.m_dict.ContainsKey(item))
        return this.m_dict[item];
      else
        return -1;
    }

    public void Insert(int index, T item)
    {
      // Appending at the end shifts no index, so it skips the rebuild.
      if (index == this.m_list.Count)
      {
        this.Add(item);
        return;
      }
      this.m_list.Insert(index, item);
      this.rebuildDict();
    }

    public void RemoveAt(int index)
    {
      this.m_list.RemoveAt(index);
      this.rebuildDict();
    }

    public T this[int index]
    {
      get
      {
        return this.m_list[index];
      }
      set
      {
        // Replacing an item with one already present elsewhere makes rebuildDict throw on the
        // duplicate key.
        this.m_list[index] = value;
        this.rebuildDict();
      }
    }

    public void Add(T item)
    {
      // The dictionary is filled first, so a duplicate throws before the list is touched.
      this.m_dict.Add(item, this.m_list.Count);
      this.m_list.Add(item);
    }

    public void Clear()
    {
      this.m_list.Clear();
      this.m_dict.Clear();
    }

    public bool Contains(T item)
    {
      return this.m_dict.ContainsKey(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      this.m_list.CopyTo(array, arrayIndex);
    }

    public int Count
    {
      get { return this.m_list.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public bool Remove(T item)
    {
      if (!this.m_dict.ContainsKey(item))
        return false;
      // Looks up the index, then RemoveAt rebuilds the map for the shifted items.
      this.RemoveAt(this.m_dict[item]);
      return true;
    }

    public IEnumerator<T> GetEnumerator()
    {
      return this.m_list.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.m_list.GetEnumerator();
    }

    public int Capacity
    {
      get
      {
        return this.m_list.Capacity;
      }
      set
      {
        this.m_list.Capacity = value;
        // The map is only recreated with the new capacity while it is empty, so no entries are
        // lost.
        if (this.m_list.Count == 0)
          this.m_dict = new Dictionary<T, int>(value);
      }
    }

    private void rebuildDict()
    {
      this.m_dict.Clear();
      for (int i = 0; i < this.m_list.Count; i++)
        this.m_dict.Add(this.m_list[i], i);
    }
  }
}
