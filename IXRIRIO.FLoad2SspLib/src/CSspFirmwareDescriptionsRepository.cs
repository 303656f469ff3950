/*
 * Holds firmware descriptions in insertion order. They can be read by index, enumerated or looked
 * up by start address.
 */
using System.Collections;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2SspLib
{
    public sealed class CSspFirmwareDescriptionsRepository : IEnumerable<CSspFirmwareDescription>, IEnumerable
    {
        private List<CSspFirmwareDescription> m_firmwareDescriptions;

        public int count
        {
            get
            {
                return m_firmwareDescriptions.Count;
            }
        }

        /// <summary>
        /// Starts true and changes only through this setter.
        /// </summary>
        public bool isValid { get; set; }

        /// <summary>
        /// The default capacity is 5. It only presizes the list and does not limit how many
        /// descriptions can be added.
        /// </summary>
        public CSspFirmwareDescriptionsRepository()
            : this(5)
        {
        }

        public CSspFirmwareDescriptionsRepository(int a_nCapacity)
        {
            m_firmwareDescriptions = new List<CSspFirmwareDescription>(a_nCapacity);
            isValid = true;
        }

        public CSspFirmwareDescription this[int a_nIndex]
        {
            get
            {
                return m_firmwareDescriptions[a_nIndex];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_firmwareDescriptions.GetEnumerator();
        }

        public IEnumerator<CSspFirmwareDescription> GetEnumerator()
        {
            return m_firmwareDescriptions.GetEnumerator();
        }

        public void add(CSspFirmwareDescription a_firmwareDescription)
        {
            m_firmwareDescriptions.Add(a_firmwareDescription);
        }

        /// <summary>
        /// A linear search that returns the first match in insertion order, since add accepts
        /// duplicate addresses. When nothing matches, it returns a new Empty description instead of
        /// null, so callers check isEmpty.
        /// </summary>
        public CSspFirmwareDescription findByStartAddress(uint a_nStartAddress)
        {
            foreach (CSspFirmwareDescription m_firmwareDescription in m_firmwareDescriptions)
            {
                if (m_firmwareDescription.startAddress == a_nStartAddress)
                {
                    return m_firmwareDescription;
                }
            }
            return CSspFirmwareDescription.Empty;
        }
    }
}
