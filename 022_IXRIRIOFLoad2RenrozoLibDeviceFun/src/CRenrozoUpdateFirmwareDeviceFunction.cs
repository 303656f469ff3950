namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    using FLoad2BaseLib;
    using FLoad2BaseLib.DeviceFunctionsImplementation;
    using FLoad2BaseLib.HexDataComponents;
    using System;

    /// <summary>
    /// Updates firmware and provides its checksum and version
    /// </summary>
    public class CRenrozoUpdateFirmwareDeviceFunction : CBaseResultDeviceFunction<CRenrozoUpdateFirmwareResult>
    {
        /// <summary>
        /// The child function now running. The isCancelled setter passes cancellation on to it.
        /// </summary>
        private CBaseDeviceFunction m_currentDeviceFunction;
        private CBaseHexFile m_firmwareFile;
        private uint m_nDeviceEndAddress;
        private uint m_nDeviceStartAddress;
        private CRenrozoClearFirmwareAreaDeviceFunction m_clearFirmwareAreaDeviceFunction;
        private CRenrozoWriteFirmwareDataDeviceFunction m_writeFirmwareDataDeviceFunction;
        private CRenrozoCalculateChecksumDeviceFunction m_calculateChecksumDeviceFunction;        
        private CRenrozoValidateFirmwareDeviceFunction m_validateFirmwareDeviceFunction;
        /// <summary>
        /// May be null. The progress handler then counts it as zero steps.
        /// </summary>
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
        /// Sums the finished steps of the child functions and scales them by
        /// totalProgressStepsCount, which must be above zero. The first four children must be set.
        /// 37 of 120 steps gives 30 (30.8 truncated by the byte cast).
        /// </summary>
        private void deviceFunction_finishedProgressStepsCountChanged(object sender, EventArgs e)
        {
            int nFinishedSteps = m_clearFirmwareAreaDeviceFunction.finishedProgressStepsCount;
            nFinishedSteps += m_writeFirmwareDataDeviceFunction.finishedProgressStepsCount;
            nFinishedSteps += m_calculateChecksumDeviceFunction.finishedProgressStepsCount;            
            nFinishedSteps += m_validateFirmwareDeviceFunction.finishedProgressStepsCount;
            
            nFinishedSteps += m_writeFirmwareVersionDeviceFunction == null ? 0 : m_writeFirmwareVersionDeviceFunction.finishedProgressStepsCount;

            byte byProgress = (byte)((double)(100 * nFinishedSteps) / (double)totalProgressStepsCount);

            // Progress is held within 1..99 while children report.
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
        
        /// <summary>
        /// Setting the flag also sets it on m_currentDeviceFunction, if there is one, so the
        /// running child sees the cancellation too.
        /// </summary>
        public override bool isCancelled
        {
            get
            {
                return base.isCancelled;
            }

            set
            {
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
    }
}
