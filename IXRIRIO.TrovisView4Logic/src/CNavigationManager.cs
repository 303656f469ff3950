/*
 * Keeps a back/forward history of the directory openings and tree-node selections that the
 * application control manager's events report. m_navStack holds the entries and m_nNavPos marks
 * the current one, with -1 meaning empty. Recording a new entry first drops everything after the
 * current position. goBack and goForeward move the position and replay that entry, and
 * m_bInNavChanged keeps the events the replay raises from being recorded. A version change clears
 * the whole history.
 */
using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.TrovisView4Logic
{
    internal class CNavigationManager
    {
        internal bool isGoBackPossible
        {
            get
            {
                return m_nNavPos > 0;
            }
        }

        internal bool isGoForwardPossible
        {
            get
            {
                return m_nNavPos < m_navStack.Count - 1;
            }
        }

        internal CTV4ApplicationControlManager applicationControlManager { get; private set; }
        
        /// <summary>
        /// Set while an entry is replayed, so the directory and selection events it triggers are
        /// not recorded as new navigation.
        /// </summary>
        bool m_bInNavChanged = false;

        private List<CNavigationEntry> m_navStack = new List<CNavigationEntry>();
        private int m_nNavPos = -1;

        public CNavigationManager(CTV4ApplicationControlManager a_ApplicationControlManager)
        {
            applicationControlManager = a_ApplicationControlManager;
            applicationControlManager.currentDirectoryChangedEvent += applicationControlManager_currentDirectoryChangedEvent;
            applicationControlManager.currentSelectedTreeNodesChangedEvent += applicationControlManager_currentSelectedTreeNodesChangedEvent;
            applicationControlManager.versionChangedEvent += applicationControlManager_versionChangedEvent;
            clearNavHistory();
        }

        private void applicationControlManager_versionChangedEvent(object sender, EventArgs e)
        {
            clearNavHistory();
        }

        private void clearNavHistory()
        {
            m_navStack.Clear();
            m_nNavPos = -1;
        }

        private void applicationControlManager_currentSelectedTreeNodesChangedEvent(object sender, EventArgs e)
        {
            if (m_bInNavChanged)
            {
                return;
            }
            if (applicationControlManager.currentSelectedTreeNodes.Count == 0)
            {
                return;
            }
            // Drops forward entries. Afterwards Count equals m_nNavPos + 1, so when the stack is
            // non-empty, m_nNavPos indexes its last entry.
            while (m_navStack.Count>m_nNavPos+1)
            {
                m_navStack.RemoveAt(m_navStack.Count-1);
            }
            
            var newEntry = new CTreeNodesNavigationEntry(this);
            // A selection inside the directory that was just opened replaces that directory entry,
            // so going back skips one step. For example, [D1, D2] becomes [D1, selection in D2],
            // and the position stays at 1.
            if ((m_navStack.Count>0)&&(m_navStack[m_nNavPos] is CDirectoryNavigationEntry)&&(((CDirectoryNavigationEntry)m_navStack[m_nNavPos]).directory==newEntry.containingDirectory))
            {
                m_navStack.RemoveAt(m_nNavPos);
                m_nNavPos--;
            }
            m_navStack.Add(newEntry);
            m_nNavPos++;
        }

        private void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            if (m_bInNavChanged)
            {
                return;
            }

            while (m_navStack.Count>m_nNavPos+1)
            {
                m_navStack.RemoveAt(m_navStack.Count-1);
            }

            // For example, with [D1, D2, S] at position 1 after goBack, opening D3 removes S and
            // yields [D1, D2, D3] at position 2.
            m_navStack.Add(new CDirectoryNavigationEntry(this));
            m_nNavPos++;

        }

        internal void goBack()
        {
            if (!isGoBackPossible)
            {
                return;
            }
            m_bInNavChanged = true;
            // The position moves before goTo, so isGoBackPossible and isGoForwardPossible already
            // reflect the new entry while it is replayed.
            m_nNavPos--;
            m_navStack[m_nNavPos].goTo();
            m_bInNavChanged = false;
        }

        internal void goForeward()
        {
            if (!isGoForwardPossible)
            {
                return;
            }
            m_bInNavChanged = true;
            m_nNavPos++;
            m_navStack[m_nNavPos].goTo();
            m_bInNavChanged = false;
        }

        abstract class CNavigationEntry
        {
            protected CNavigationManager m_navManager;

            internal abstract void goTo();

            internal CNavigationEntry(CNavigationManager a_navManager)
            {
                m_navManager = a_navManager;
            }
        }

        class CDirectoryNavigationEntry : CNavigationEntry
        {
            internal IBaseDirectoryTreeNode directory { get; private set; }

            internal CDirectoryNavigationEntry(CNavigationManager a_navManager) : base(a_navManager)
            {
                this.directory = a_navManager.applicationControlManager.currentDirectory;
            }

            internal override void goTo()
            {
                m_navManager.applicationControlManager.openDirectory(directory);
            }
        }

        class CTreeNodesNavigationEntry : CNavigationEntry
        {
            private IBaseTreeNode[] m_treeNodes;

            internal CTreeNodesNavigationEntry(CNavigationManager a_navManager) : base(a_navManager)
            {
                // The selection is copied to an array. This entry is only built when the selection
                // is non-empty, so m_treeNodes[0] exists.
                m_treeNodes = a_navManager.applicationControlManager.currentSelectedTreeNodes.ToArray();
            }

            internal override void goTo()
            {
                // Opens the containing directory only when it differs from the current one. It
                // then restores the saved selection and scrolls each node into view.
                if (m_navManager.applicationControlManager.currentDirectory != containingDirectory)
                {
                    m_navManager.applicationControlManager.openDirectory(containingDirectory);
                }
                m_navManager.applicationControlManager.currentSelectedTreeNodes.Clear();
                foreach (var node in m_treeNodes)
                {
                    m_navManager.applicationControlManager.currentSelectedTreeNodes.Add(node);
                    m_navManager.applicationControlManager.ensureVisibilityOfTreeNode(node);
                }
            }

            internal IBaseDirectoryTreeNode containingDirectory
            {
                get
                {
                    // The directory of the first saved node stands for the whole selection.
                    return m_treeNodes[0].parentDirectoryTreeNode;
                }
            }
        }
    }
}
