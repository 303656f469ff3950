/*
 * Supplies a WPF Separator as an add-on menu item with fixed placement values: parent
 * "m_ctrlDeviceMenuItem", order 4000, a null nextName and a nextOffset of 0. menuItem hands the
 * host the separator instance itself.
 */
using IXRIRIO.TV4Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    class CSeparatorMenuItem : IAddOnMenuItem
    {
        public string parentMenuItemName
        {
            get
            {
                return "m_ctrlDeviceMenuItem";
            }
        }

        public string nextName
        {
            get
            {
                return null;
            }
        }

        public int nextOffset
        {
            get 
            {
                return 0;
            }
        }

        public int order
        {
            get 
            { 
                return 4000;
            }
        }

        public object menuItem
        {
            get 
            { 
                return m_separator;
            }
        }
    
        /// <summary>
        /// Built once per instance, so every read of menuItem returns this same Separator object.
        /// </summary>
        Separator m_separator = new Separator()
        {
            Name = "m_ctrlFirmwareUpdateSeperatorMenuItem"
        };
    }
}
