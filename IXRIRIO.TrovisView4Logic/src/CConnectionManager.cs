/*
 * Tracks connected GUIDs as a set. disconnect returns true only when the GUID it removes was the
 * last one left.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisView4Logic
{
    class CConnectionManager
    {
        public void connected(Guid a_guid, bool a_bCreated)
        {
            if (a_bCreated)
            {
                // A newly created connection starts afresh, so every GUID recorded earlier is
                // discarded.
                m_guids.Clear();
            }
            if (!m_guids.ContainsKey(a_guid))
            {
                m_guids.Add(a_guid, a_guid);
            }
        }

        public bool disconnect(Guid a_guid)
        {
            if (!m_guids.ContainsKey(a_guid))
            {
                return false;
            }
            m_guids.Remove(a_guid);
            return m_guids.Count == 0;
        }

        private Dictionary<Guid,Guid> m_guids = new Dictionary<Guid, Guid>();
    }
}
