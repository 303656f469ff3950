/*
 * A collection of tree nodes that keeps insertion or sort order in a list and lookup by id in a
 * dictionary. Add, RemoveAt, Remove and Clear update both structures so they keep the same nodes;
 * node ids must be unique, because Dictionary.Add throws on a duplicate key. sort rebuilds only
 * the list order, either by following nextID links from node 0 or by oldSortID. Enumeration,
 * indexing and CopyTo all follow the list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.TroDatabase
{
    public class CTreeNodeCollection : ICollection<CTreeNode>
    {
        #region Attributes

        private List<CTreeNode> m_list = new List<CTreeNode>();
        private Dictionary<int, CTreeNode> m_dict = new Dictionary<int, CTreeNode>();
        #endregion

        #region ICollection<CTreeNode> Members

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public CTreeNode getByID(int a_nID)
        {
            if (m_dict.ContainsKey(a_nID))
            {
                return m_dict[a_nID];
            }
            return null;
        }

        /// <summary>
        /// Sortiert die CTreeNodes entweder anhand Ihrer NextID (LinkedList Sortieung) oder nach ihrer alten Sortnummer (oldSortID).
        /// Bei der Sortierung über die NextID ist der TreeNode mit der ID 0 der Ausgangsknoten.
        /// </summary>
        /// <param name="a_bThrowsExceptions">Wirft bei ungültigen Verweisen eine Exception, statt die Sortierung abzubrechen.</param>
        /// <param name="a_bUseOldSortID">Sortiert nach der alten Sortnummer statt über die NextID.</param>
        public void sort(bool a_bThrowsExceptions, bool a_bUseOldSortID)
        {
            if (m_list.Count < 2)
            {
                return; //Sortierung nicht nötig!
            }
            // The old-sort path ignores a_bThrowsExceptions and never throws for broken links.
            if (a_bUseOldSortID)
            {
                sortOnOldSortID();
            }
            else
            {
                //Sortierlauf mit LinkedList.
                LinkedList<CTreeNode> oList = new LinkedList<CTreeNode>();
                // Maps the ids already placed to their list entries. It is used to detect a nextID
                // that points back into the chain.
                Dictionary<int, LinkedListNode<CTreeNode>> oNodeDictionary = new Dictionary<int, LinkedListNode<CTreeNode>>();
                //From Node holen
                CTreeNode oTreeNode = this.getByID(0);
                // Walks the chain from node 0 until nextID is -1, a loop back to a placed node, or
                // a missing target. In non-throwing mode the last two simply stop the walk.
                while (true)
                {
                    LinkedListNode<CTreeNode> oNode = oList.AddLast(oTreeNode);
                    oNodeDictionary.Add(oTreeNode.id, oNode);
                    if (oTreeNode.nextID == -1)
                    {
                        break; //Ein Pointer - das Ende der Welt!
                    }
                    else
                    {
                        if (m_dict.ContainsKey(oTreeNode.nextID))
                        {
                            if (oNodeDictionary.ContainsKey(oTreeNode.nextID))
                            {
                                if (a_bThrowsExceptions)
                                {
                                    throw new Exception("Mit den TreeNode ID:" + oTreeNode.id.ToString() + " beginnt eine Schleife zu :" + oTreeNode.nextID.ToString());
                                }
                                else
                                {
                                    break;
                                }
                            }
                            oTreeNode = m_dict[oTreeNode.nextID];
                        }
                        else
                        {
                            if (a_bThrowsExceptions)
                            {
                                throw new Exception("Der TreeNode ID:" + oTreeNode.id.ToString() + " zeigt auf den nicht existierenden TreeNode :" + oTreeNode.nextID.ToString());
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                // Nodes the chain never reached are appended in their previous list order.
                // Example: ids 0, 1, 2, 3 with 0→2, 2→-1 and 1→3 sort to 0, 2, 1, 3.
                foreach (CTreeNode tN in m_list)
                {
                    if (!oNodeDictionary.ContainsKey(tN.id))
                    {
                        //TreeNode wird nicht berücksichtigt!
                        if (a_bThrowsExceptions)
                        {
                            // Walks backwards through nodes whose nextID points at the current id,
                            // so the message names the start of the detached chain. Only the first
                            // predecessor found is followed, and visitedIDs stops the walk on a
                            // cycle.
                            int nCurrentID = tN.id;
                            HashSet<int> visitedIDs = new HashSet<int> { nCurrentID };
                            bool searching = true;
                            while (searching)
                            {
                                searching = false;
                                foreach (CTreeNode nodeWithNextCurrent in from tn in m_list
                                                                          where tn.nextID == nCurrentID
                                                                          select tn)
                                {
                                    if (visitedIDs.Add(nodeWithNextCurrent.id))
                                    {
                                        nCurrentID = nodeWithNextCurrent.id;
                                        searching = true;
                                    }
                                    break;
                                }
                            }
                            throw new Exception("Der TreeNode ID:" + tN.id.ToString() + " wird über die Next ID niemals erreicht. Ausgehend von ID:" + nCurrentID.ToString());
                        }
                        oNodeDictionary.Add(tN.id, oList.AddLast(tN));
                    }
                }
                // The dictionary is untouched because sorting changes only the order, not which
                // ids are present.
                m_list.Clear();
                m_list.AddRange(oList);
            }
        }

        /// <summary>
        /// List.Sort is not stable, so nodes with equal oldSortID, such as the default -1, may come
        /// out in any relative order.
        /// </summary>
        private void sortOnOldSortID()
        {
            m_list.Sort(oldSortIDComparison);
        }
        private int oldSortIDComparison(CTreeNode a_node1, CTreeNode a_node2)
        {
            return a_node1.oldSortID.CompareTo(a_node2.oldSortID);
        }

        public int IndexOf(CTreeNode item)
        {
            return m_list.IndexOf(item);
        }

        public CTreeNode this[int index]
        {
            get
            {
                return m_list[index];
            }
        }

        /// <summary>
        /// The id is read from the list entry before it is removed, so the dictionary entry is
        /// dropped first.
        /// </summary>
        public void RemoveAt(int index)
        {
            m_dict.Remove(m_list[index].id);
            m_list.RemoveAt(index);
        }

        public void Add(CTreeNode item)
        {
            m_list.Add(item);
            m_dict.Add(item.id, item);
        }

        public void Clear()
        {
            m_dict.Clear();
            m_list.Clear();
        }

        /// <summary>
        /// Matches by id only, so a different node object with the same id counts as contained.
        /// </summary>
        public bool Contains(CTreeNode item)
        {
            return m_dict.ContainsKey(item.id);
        }

        public void CopyTo(CTreeNode[] array, int arrayIndex)
        {
            m_list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Presence is decided by id. The list entry is then removed by the item itself.
        /// </summary>
        public bool Remove(CTreeNode item)
        {
            if (!m_dict.ContainsKey(item.id))
            {
                return false;
            }
            else
            {
                m_dict.Remove(item.id);
                m_list.Remove(item);
                return true;
            }
        }

        #endregion

        #region IEnumerable<CTreeNode> Members

        public IEnumerator<CTreeNode> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        #endregion
    }


}
