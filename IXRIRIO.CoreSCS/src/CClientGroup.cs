using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// Contains all information about parameter groups.
    /// </summary>
    internal class CClientGroup
    {
        #region Member

        /// <summary>
        /// Holds the parameter of the group
        /// </summary>
        private readonly List<CReadWriteParameter> m_parameters;
        /// <summary>
        /// Holds a spoecial parameter that allows to access the parameters by name more comfortable.
        /// </summary>
        private readonly Dictionary<string, CReadWriteParameter> m_parametersDict;
        /// <summary>
        /// Holds the group name.
        /// </summary>
        private readonly string m_strGroupName;
        /// <summary>
        /// Holds a GUID for this group.
        /// </summary>
        private readonly string m_strGUID;
        /// <summary>
        /// Holds whether this group is a cyclic group.
        /// </summary>
        private readonly bool m_bCyclicGroup;
       
        #endregion

        /// <summary>
        /// Initializes the CClientGroup.
        /// </summary>
        /// <param name="a_strGroupName">The name for the group.</param>
        /// <param name="a_parameters">The parameter of the group.</param>
        public CClientGroup(string a_strGroupName, IList<CReadWriteParameter> a_parameters, bool a_bCylicGroup)
        {
            // Holds a snapshot of the caller's parameter list; the list can no longer change, but
            // the parameter objects inside it are shared with the caller.
            m_strGroupName = a_strGroupName;
            // Putting the group name in front of a new GUID keeps the key unique even when
            // different clients use the same group name.
            m_strGUID = m_strGroupName + ":" + Guid.NewGuid().ToString("D");
            m_parameters = new List<CReadWriteParameter>(a_parameters.Count);
            m_parameters.AddRange(a_parameters);
            m_parametersDict = new Dictionary<string, CReadWriteParameter>(a_parameters.Count);
            foreach (CReadWriteParameter rwp in a_parameters)
            {
                // Every timestamp is reset to 0, which marks each parameter as not yet completed
                // for progress tracking.
                rwp.timeStamp = 0;
                if (!m_parametersDict.ContainsKey(rwp.id))
                {
                    m_parametersDict.Add(rwp.id, rwp);
                }
                else
                {
                    // A duplicate id throws part way through, after the earlier parameters have
                    // already had their timestamps reset.
                    throw new InvalidOperationException("The parameter with the ID:" + rwp.id + " was at least twice in the group: " + m_strGroupName);
                }
            }
            m_bCyclicGroup = a_bCylicGroup;
        }


        /// <summary>
        /// Gets the group name
        /// </summary>
        public string groupName
        {
            get { return m_strGroupName; }
        }


        /// <summary>
        /// Gets a unique guid for this group.
        /// </summary>
        public string guid
        {
            get { return m_strGUID; }
        }


        /// <summary>
        /// Gets the parameters.
        /// </summary>
        public IList<CReadWriteParameter> parameters
        {
            // Returns a read-only wrapper, so callers cannot add or remove members, although the
            // members themselves stay changeable.
            get { return m_parameters.AsReadOnly(); }
        }


        /// <summary>
        /// Gets the parameter with the specified id.
        /// </summary>
        /// <param name="a_strID">The id of the parameter.</param>
        /// <returns>The requested parameter</returns>
        public CReadWriteParameter getParameterByID(string a_strID)
        {
            // Throws KeyNotFoundException for an unknown id.
            return m_parametersDict[a_strID];
        }

        /// <summary>
        /// Returns true if this group is tagged as a cyclic group.
        /// </summary>
        public bool isCyclicGroup
        { 
            get{return m_bCyclicGroup;}
        }


        /// <summary>
        /// Returns true if each parameter of the group is completed.
        /// </summary>
        /// <returns>true if all parameters are read or written, else false.</returns>
        public bool isGroupCompleted()
        {
            // An empty group counts as completed.
            foreach (CReadWriteParameter rwp in m_parameters)
            {
                if (rwp.timeStamp == 0)
                {
                    return false;
                }
            }
            return true;
        }



    }
}
