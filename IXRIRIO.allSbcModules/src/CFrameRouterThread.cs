/*
 * Copies every frame that arrives on one stream of a source framer into the same stream of a
 * destination framer, so that two connections are bridged stream by stream. Each value is peeked
 * for its type and name, read from the source input buffer and written under the same name into
 * the destination output buffer. writeBuffer then sends the whole copied frame at once. When the
 * source loses its connection or sending fails, the destination framer is closed on another thread
 * and the loop ends. CFramer.startRouting creates one such thread per stream.
 */
using System;
using System.Diagnostics;

namespace IXRIRIO.allSbcModules {
    using PureBaseTools;

    public class CFrameRouterThread : CMyBaseWorkerThread {
        /// <summary>
        /// Source of the frames; only its input buffer for m_nStream is read.
        /// </summary>
        private CFramer m_FramerOther;
        /// <summary>
        /// Destination of the frames; its output buffer for m_nStream is filled and flushed.
        /// </summary>
        private CFramer m_FramerThis;
        /// <summary>
        /// Stream index, used unchanged on both framers.
        /// </summary>
        private int m_nStream;

        public CFrameRouterThread(CFramer a_FramerOther, CFramer a_FramerThis, int a_nStream) {
            m_nStream = a_nStream;
            m_FramerOther = a_FramerOther;
            m_FramerThis = a_FramerThis;
        }

        protected override int workerMain() {
            while (!m_bTerminate) {
                // closeAllAsync is used instead of closeAll because closeAll stops and joins every
                // router thread of m_FramerThis, including this one, and would wait on itself.
                if (!m_FramerOther.isConnected) {
                    m_FramerThis.closeAllAsync();
                    break;
                }

                // The 20 ms wait keeps the loop responsive, so m_bTerminate is checked again at
                // least every few tens of milliseconds.
                if (m_FramerOther.isDataAvailable(m_nStream, 20)) {
                    // The count is fixed before copying, so exactly the values of the current
                    // frame are moved and the output frame matches the input frame one to one.
                    int nNumDataItemsInFrame = m_FramerOther.getObjectCountInFrame(m_nStream);
                    for (int i = 0; i < nNumDataItemsInFrame; i++) {
                        // Type and name are only peeked here; the read call in the switch consumes
                        // the node.
                        Type type = m_FramerOther.getNextType(m_nStream);
                        string strDesc = m_FramerOther.getNextName(m_nStream);
                        // Type.Name gives the short CLR name, for example "Int32[]" for an int
                        // array, which selects the matching read/write pair.
                        switch (type.Name) {
                            case "Byte": {
                                    m_FramerThis.writeBYTEToOutputBuffer(m_nStream, m_FramerOther.readBYTEFromInputBuffer(m_nStream, strDesc),
                                        strDesc);
                                    break;
                                }
                            case "Int16": {
                                    m_FramerThis.writeInt16ToOutputBuffer(m_nStream, m_FramerOther.readInt16FromInputBuffer(m_nStream, strDesc),
                                        strDesc);
                                    break;
                                }
                            case "Int32": {
                                    m_FramerThis.writeInt32ToOutputBuffer(m_nStream, m_FramerOther.readInt32FromInputBuffer(m_nStream, strDesc),
                                        strDesc);
                                    break;
                                }
                            case "String": {
                                    m_FramerThis.writeStringToOutputBuffer(m_nStream, m_FramerOther.readStringFromInputBuffer(m_nStream, strDesc),
                                        strDesc);
                                    break;
                                }
                            case "Byte[]": {
                                    m_FramerThis.writeBYTEArrayToOutputBuffer(m_nStream, m_FramerOther.readBYTEArrayFromInputBuffer(m_nStream, strDesc),
                                        strDesc);
                                    break;
                                }
                            case "Int16[]": {
                                    m_FramerThis.writeInt16ArrayToOutputBuffer(m_nStream, m_FramerOther.readInt16ArrayFromInputBuffer(m_nStream, strDesc),
                                        strDesc);
                                    break;
                                }
                            case "Int32[]": {
                                    m_FramerThis.writeInt32ArrayToOutputBuffer(m_nStream, m_FramerOther.readInt32ArrayFromInputBuffer(m_nStream, strDesc),
                                        strDesc);
                                    break;
                                }
                            case "String[]": {
                                    m_FramerThis.writeStringArrayToOutputBuffer(m_nStream, m_FramerOther.readStringArrayFromInputBuffer(m_nStream, strDesc),
                                        strDesc);
                                    break;
                                }
                            default:
                                // Any other node type leaves workerMain with an exception instead
                                // of being forwarded.
                                throw new Exception("Unbekannter Datentyp empfangen:" + type.Name);
                        }
                    }
                    try {
                        // Sends the copied values as one frame; the one-argument overload adds the
                        // check value if m_FramerThis has a shared secret for the stream.
                        m_FramerThis.writeBuffer(m_nStream);
                    } catch (Exception e) {
                        // A send failure ends routing for this stream, closes the destination
                        // framer in the background and stops the thread.
                        Trace.WriteLine(e.ToString());
                        m_FramerThis.closeAllAsync();
                        return 0;
                    }
                }
            }
            return 0;
        }
    }
}
