/*
 * Runs a firmware update as a chain of child device functions. The chain clears the firmware area,
 * writes the file's data, lets the device compute a checksum, validates, and, when the file's
 * metadata holds a version, writes that version. The children are built anew on each run, and
 * their progress events feed one combined percentage. Cancellation set on this function is passed
 * on to whichever child is running. On success the result carries the device's checksum and the
 * version text.
 */
namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    using FLoad2BaseLib;
    using FLoad2BaseLib.DeviceFunctionsImplementation;
    using FLoad2BaseLib.HexDataComponents;
    using FLoad2BaseLib.HexDataComponents.MetaData;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Updates firmware and provides its checksum and version
    /// </summary>
    public class CRenrozoUpdateFirmwareDeviceFunction : CBaseResultDeviceFunction<CRenrozoUpdateFirmwareResult>
    {
        /// <summary>
        /// The child currently running, kept so a cancel request can reach it; null outside the
        /// child loop.
        /// </summary>
        private CBaseDeviceFunction m_currentDeviceFunction;
        private CBaseHexFile m_firmwareFile;
        private uint m_nDeviceEndAddress;
        private uint m_nDeviceStartAddress;
        private CRenrozoClearFirmwareAreaDeviceFunction m_clearFirmwareAreaDeviceFunction;
        private CRenrozoWriteFirmwareDataDeviceFunction m_writeFirmwareDataDeviceFunction;
        private CRenrozoCalculateChecksumDeviceFunction m_calculateChecksumDeviceFunction;        
        private CRenrozoValidateFirmwareDeviceFunction m_validateFirmwareDeviceFunction;
        private CRenrozoWriteFirmwareVersionDeviceFunction m_writeFirmwareVersionDeviceFunction;
        private string m_strDeviceTag = string.Empty;

        internal override string executingActionDescription { get; } = string.Empty;

        public CRenrozoUpdateFirmwareDeviceFunction(CBaseHexFile a_firmwareFile, string a_strDeviceTag,
            uint a_nDeviceStartAddress, uint a_nDeviceEndAddress)
        {
            m_firmwareFile = a_firmwareFile;
            m_strDeviceTag = a_strDeviceTag;
            m_nDeviceStartAddress = a_nDeviceStartAddress;
            m_nDeviceEndAddress = a_nDeviceEndAddress;
        }

        /// <summary>
        /// Sums the finished steps of every child and scales them against the combined total: with
        /// 200 steps in total and 50 finished, progress is 25. The value is kept within 1 to 99, so
        /// this handler never reports 0 or 100.
        /// </summary>
        private void deviceFunction_finishedProgressStepsCountChanged(object sender, EventArgs e)
        {
            int nFinishedSteps = m_clearFirmwareAreaDeviceFunction.finishedProgressStepsCount;
            nFinishedSteps += m_writeFirmwareDataDeviceFunction.finishedProgressStepsCount;
            nFinishedSteps += m_calculateChecksumDeviceFunction.finishedProgressStepsCount;            
            nFinishedSteps += m_validateFirmwareDeviceFunction.finishedProgressStepsCount;
            
            // The version child exists only when the file carries a version.
            nFinishedSteps += m_writeFirmwareVersionDeviceFunction == null ? 0 : m_writeFirmwareVersionDeviceFunction.finishedProgressStepsCount;

            byte byProgress = (byte)((double)(100 * nFinishedSteps) / (double)totalProgressStepsCount);

            if (byProgress < 1)
            {
                byProgress = 1;
            }
            else if (byProgress > 99)
            {
                byProgress = 99;
            }

            statusInfo.progress = byProgress;
        }

        internal override string currentActionDescription { get; set; }

        internal override string executedActionDescription
        {
            get
            {
                return CRenrozoLibLanguageManager.getString("CRenrozoUpdateFirmwareDeviceFunctionSuccessText");
            }
        }
        
        public override bool isCancelled
        {
            get
            {
                return base.isCancelled;
            }

            set
            {
                // Forwarding the flag lets a cancel stop the running child mid-step, not only
                // between children.
                base.isCancelled = value;

                if (m_currentDeviceFunction != null)
                {
                    m_currentDeviceFunction.isCancelled = value;
                }
            }
        }

        public override string name
        {
            get
            {
                return "CRenrozoUpdateFirmwareDeviceFunction";
            }
        }
    

        /// <summary>
        /// Clears the firmware area, writes the file, lets the device calculate the checksum,
        /// validates the firmware and, when the file names a version, writes it; stops at the first
        /// child that fails, whose error stays in the status.
        /// </summary>
        protected override void runInternal()
        {
            result = null;
            m_clearFirmwareAreaDeviceFunction = new CRenrozoClearFirmwareAreaDeviceFunction();
            m_writeFirmwareDataDeviceFunction = new CRenrozoWriteFirmwareDataDeviceFunction(m_firmwareFile, m_nDeviceStartAddress, m_nDeviceEndAddress);
            m_calculateChecksumDeviceFunction = new CRenrozoCalculateChecksumDeviceFunction(m_nDeviceStartAddress, m_nDeviceEndAddress);
            m_validateFirmwareDeviceFunction = new CRenrozoValidateFirmwareDeviceFunction();
            m_writeFirmwareVersionDeviceFunction = null;

            string strFirmwareVersion = null;
            var metaData = m_firmwareFile.metaDataDic;
            if (metaData != null && metaData.ContainsKey(CVersionMetaDataItem.ITEM_KEY))
            {
                // A missing sub version defaults to 0, so a version of 3 alone is written as 3 and
                // 0.
                ushort nVersion = ((CVersionMetaDataItem)metaData[CVersionMetaDataItem.ITEM_KEY]).value;
                ushort nSubVersion = metaData.ContainsKey(CSubVersionMetaDataItem.ITEM_KEY) ? ((CSubVersionMetaDataItem)metaData[CSubVersionMetaDataItem.ITEM_KEY]).value : (ushort)0;
                m_writeFirmwareVersionDeviceFunction = new CRenrozoWriteFirmwareVersionDeviceFunction(nVersion, nSubVersion);
                strFirmwareVersion = CVersionFormatter.getVersionText(nVersion, nSubVersion);
            }

            // The order matters: checksum and validation run after the data is written, and the
            // version is written last.
            var deviceFunctions = new List<CBaseDeviceFunction> { m_clearFirmwareAreaDeviceFunction, m_writeFirmwareDataDeviceFunction,
                m_calculateChecksumDeviceFunction, m_validateFirmwareDeviceFunction };
            if (m_writeFirmwareVersionDeviceFunction != null)
            {
                deviceFunctions.Add(m_writeFirmwareVersionDeviceFunction);
            }

            int nTotalSteps = 0;
            foreach (CBaseDeviceFunction deviceFunction in deviceFunctions)
            {
                nTotalSteps += deviceFunction.totalProgressStepsCount;
                // The handler is subscribed before any child runs, so it can read every child's
                // counts.
                deviceFunction.finishedProgressStepsCountChanged += deviceFunction_finishedProgressStepsCountChanged;
            }
            // At least 1, so the progress handler never divides by zero.
            totalProgressStepsCount = Math.Max(1, nTotalSteps);

            try
            {
                foreach (CBaseDeviceFunction deviceFunction in deviceFunctions)
                {
                    // Checked between children; a child that is already running sees the cancel
                    // through the isCancelled setter.
                    if (isCancelled)
                    {
                        statusInfo.errorEnum = EDeviceFunctionErrorEnum.CanceledByUser;
                        return;
                    }

                    m_currentDeviceFunction = deviceFunction;
                    if (!runFunctionAndWait(deviceFunction))
                    {
                        return;
                    }
                }
            }
            finally
            {
                // Cleared on every exit, including a failed child, so a later cancel does not
                // reach a finished child.
                m_currentDeviceFunction = null;
            }

            // The checksum is the value the device computed, not one derived from the file here.
            result = new CRenrozoUpdateFirmwareResult
            {
                checksum = m_calculateChecksumDeviceFunction.result,
                firmwareversion = strFirmwareVersion
            };
            currentActionDescription = executedActionDescription;
        }
    }
}
