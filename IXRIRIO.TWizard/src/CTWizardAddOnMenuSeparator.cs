/*
 * Supplies a separator for the device menu that sits just before the wizard's menu entry: its
 * order is twice the manager's order plus 1000, one below the entry's. Its name uses a random
 * GUID, so each instance has a distinct name.
 */
using IXRIRIO.TV4Interfaces;
using System.Windows.Controls;
using System;

namespace IXRIRIO.TWizard
{
    /// <summary/>
    public class CTWizardAddOnMenuSeparator : IAddOnMenuItem
    {
        internal void init(CTWizardManager a_manager)
        {
            order = a_manager.order * 2 + 1000;
        }

        /// <summary/>
        public string parentMenuItemName
        {
            get { return "m_ctrlDeviceMenuItem"; }
        }

        /// <summary/>
        public string nextName
        {
            get { return null; }
        }

        /// <summary/>
        public int nextOffset
        {
            get { return 0; }
        }

        /// <summary/>
        public int order
        {
            get;
            internal set;
        }

        /// <summary/>
        public object menuItem
        {
            get { return m_ctrlSeparator; }
        }

        private Separator m_ctrlSeparator = new Separator() 
        { 
            Name = "m_ctrl" + Guid.NewGuid().ToString("N") 
        };
    }
}
