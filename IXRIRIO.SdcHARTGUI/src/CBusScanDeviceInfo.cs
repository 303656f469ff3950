/*
 * Holds one device row of a HART bus scan, which the addressing dialog fills from a scan result or
 * from a saved address and shows in its list; parent links a sub-device to the device it sits
 * behind.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.TurboDataSet;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SdcHARTGUI
{
    public class CBusScanDeviceInfo
    {
        internal int id
        {
            get;
            set;
        }

        public CBusScanDeviceInfo parent
        {
            get;
            set;
        }

        internal string address
        {
            get;
            set;
        }

        public byte hartRev
        {
            get;
            set;
        }

        public string error
        {
            get;
            set;
        }
        /// <summary>
        /// True for any non-empty error text, so a null or empty error counts as no error.
        /// </summary>
        public bool hasError
        {
            get
            {
                return !string.IsNullOrEmpty(error);
            }
        }


        public string expandedDeviceType
        {
            get;
            set;
        }

        public UInt16 expandedDeviceTypeValue
        {
            get;
            set;
        }

        public int deviceID
        {
            get;
            set;
        }

        public string longTag
        {
            get;
            set;
        }

        public byte deviceRev
        {
            get;
            set;
        }

        /// <summary>
        /// The dialog sets this only when the device type equals the type the connection is locked
        /// to.
        /// </summary>
        public bool isSelectable
        {
            get;
            set;
        }
    }

}
