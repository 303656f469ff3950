using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CommunicationUtilities;

namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// The event log as read from the device: a ring of parameterCount slots with a value per field
    /// (fields with the same start read ID share their values).
    /// </summary>
    public class CEventLoggingData
    {
        public enum ByteOrder { Intel, Motorola }

        private readonly int m_nParameterCount;
        private readonly int[] m_startReadIDs;
        private readonly Dictionary<int, int?[]> m_values = new Dictionary<int, int?[]>();

        public event EventHandler dataChangedEvent;

        public CEventLoggingData(int a_nParameterCount, int[] a_startReadIDs)
        {
            m_nParameterCount = a_nParameterCount;
            m_startReadIDs = a_startReadIDs;
            foreach (int nID in a_startReadIDs.Distinct())
                m_values.Add(nID, new int?[a_nParameterCount]);
        }

        public ByteOrder byteOrder { get; set; }

        public bool isEventLoggingDataEmpty
        {
            get { return m_values.Values.All(slots => slots.All(v => !v.HasValue)); }
        }

        public void onDataChanged()
        {
            dataChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void clearEventLoggingData()
        {
            foreach (int?[] slots in m_values.Values)
                Array.Clear(slots, 0, slots.Length);
            onDataChanged();
        }

        /// <summary>Forgets the slots a_nFirst to a_nLast, going round the end of the ring when a_nFirst is behind a_nLast.</summary>
        public void deleteEventLoggingData(int a_nFirst, int a_nLast)
        {
            if (a_nFirst < 0 || a_nLast < 0)
                return;
            int nSlot = a_nFirst % m_nParameterCount;
            for (int i = 0; i < m_nParameterCount; i++)
            {
                foreach (int?[] slots in m_values.Values)
                    slots[nSlot] = null;
                if (nSlot == a_nLast % m_nParameterCount)
                    break;
                nSlot = (nSlot + 1) % m_nParameterCount;
            }
        }

        /// <summary>
        /// Stores the answer to a read request: one value of the field's size per slot, from
        /// firstIndex up to lastIndex.
        /// </summary>
        public void processAndSetData(TEventLoggingCommunicationItem a_item, string a_strData, bool a_bNotify)
        {
            int[] values = CEventLoggingDataExtractor.extract(a_strData, a_item.field.type, byteOrder == ByteOrder.Motorola);
            int nCount = a_item.lastIndex - a_item.firstIndex + 1;
            if (values.Length != nCount)
                throw new FormatException("Expected " + nCount + " values but got " + values.Length + ".");
            int?[] slots = m_values[a_item.id];
            for (int i = 0; i < nCount; i++)
                slots[a_item.firstIndex + i] = values[i];
            if (a_bNotify)
                onDataChanged();
        }

        /// <summary>Sets the values of every field of one slot.</summary>
        public void addLogEntry(int a_nSlot, int[] a_values)
        {
            for (int j = 0; j < m_startReadIDs.Length; j++)
                m_values[m_startReadIDs[j]][a_nSlot] = a_values[j];
            onDataChanged();
        }

        /// <summary>
        /// The complete entries, newest first: from slot a_nTotalIndex backwards round the ring, at
        /// most a_nCount, up to the first slot that misses a value.
        /// </summary>
        public IList<int[]> createCompleteEventLoggingItemsList(int a_nTotalIndex, int a_nCount)
        {
            List<int[]> rows = new List<int[]>();
            if (a_nTotalIndex < 0)
                return rows;
            for (int i = 0; i < Math.Min(a_nCount, m_nParameterCount); i++)
            {
                int nSlot = ((a_nTotalIndex - i) % m_nParameterCount + m_nParameterCount) % m_nParameterCount;
                int?[] row = m_startReadIDs.Select(id => m_values[id][nSlot]).ToArray();
                if (row.Any(v => !v.HasValue))
                    break;
                rows.Add(row.Select(v => v.Value).ToArray());
            }
            return rows;
        }
    }
}
