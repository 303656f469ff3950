/*
 * Abstract base for a menu table whose items are addressed by index into parallel flag arrays that
 * subclasses fill; names come from the subclass, and doMenuAction runs an item's action with a
 * list for delayed operations.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    public abstract class CBaseMenuTable : CFunctionEnabled
    {
        protected bool[] m_bSeparator;

        public abstract string[] names { get; }

        protected bool[] m_bButton;
        protected bool[] m_bDeviceCommunication;
        protected bool[][] m_bVisible;

        public CBaseMenuTable(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        #region Get*-методы
        public bool isSeparator(int a_nIndex)
        {
            return m_bSeparator[a_nIndex];
        }

        public bool isButton(int a_nIndex)
        {
            return m_bButton[a_nIndex];
        }

        public bool deviceCommunication(int a_nIndex)
        {
            return m_bDeviceCommunication[a_nIndex];
        }

        public virtual bool isVisible(int a_nIndex)
        {
            // Visibility is per item and per user level: for item 3 with the database's userLevel
            // 1 the flag read is m_bVisible[3][1].
            return m_bVisible[a_nIndex][m_database.userLevel];
        }
        #endregion
        
        public abstract IActionResult doMenuAction(int a_nIndex, IList<IDelayedOperation> a_delayedOperations);
    }
}
