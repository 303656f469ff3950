using System;

using System.Threading;
using IXRIRIO.CommunicationUtils.Exceptions;

using IXRIRIO.allSbcModules;
using IXRIRIO.SbcSELF;
using IXRIRIO.BaseInterfaces;

namespace IXRIRIO.CommunicationTools
{
    public class CBinaryFramer : CFramer
    {
        public CBinaryFramer(CFormatter a_Formatter, IfSc a_IfSc, string a_strConnectionName)
            : base(a_Formatter, a_IfSc, a_strConnectionName)
        { }

        public override void sendFrame()
        {
            byte[] a_formattedData = writeFormatter.write();
            byte[] a_sendData = new byte[a_formattedData.Length + 4];
            Array.Copy(a_formattedData, 0, a_sendData, 4, a_formattedData.Length);

            // the first 4 bytes are the length in little endian form:
            int nSize = a_formattedData.Length;
            a_sendData[0] = (byte)((nSize) & 0xFF);
            a_sendData[1] = (byte)((nSize >> 8) & 0xFF);
            a_sendData[2] = (byte)((nSize >> 16) & 0xFF);
            a_sendData[3] = (byte)((nSize >> 24) & 0xFF);

			// thread sync
			m_ixririoConnectionSync.AcquireReaderLock(Timeout.Infinite);
			try
			{
				// send now
				m_ixririoConnection.writeBytes(a_sendData);
			}
			finally
			{
				// thread sync
				m_ixririoConnectionSync.ReleaseReaderLock();
			}
        }

        public override bool readNextFrame()
        {
            // thread sync
            m_ixririoConnectionSync.AcquireReaderLock(Timeout.Infinite);
            try
            {
                byte[] a_header = m_ixririoConnection.readBytes(4, true, 100);
                if (a_header == null)
                    return false;

                // the length is built up in an integer, byte by byte
                int nPackageLength = (int)a_header[3];
                nPackageLength = (nPackageLength << 8) + a_header[2];
                nPackageLength = (nPackageLength << 8) + a_header[1];
                nPackageLength = (nPackageLength << 8) + a_header[0];

                // a frame never announces a negative length
                if (nPackageLength < 0)
                    throw new CConnectionLostException(this);

                byte[] combinedBuffer = m_ixririoConnection.readBytes(nPackageLength, true, timeout);
                if (combinedBuffer == null)
                    throw new CConnectionLostException(this);

                // parse frame
                readFormatter.read(combinedBuffer);
                return true;
            }
            finally
            {
                // thread sync
                m_ixririoConnectionSync.ReleaseReaderLock();
            }
        }

        // local overwritten methods
        public override int getProtocolNumber()
        {
            return 0;
        }
    }
}
