/*
 * Lets one stream send at a time and decides which one. A sender calls sendData, which queues the
 * stream as waiting, wakes the manage thread and blocks until that thread grants it. After
 * transmitting, the sender must call dataSended so the next grant can happen. When nothing is
 * sending, the manage thread grants the waiting open stream with the lowest recent load, which is
 * bytes sent in the last five seconds divided by priority. Streams waiting over two seconds are
 * favoured. startQoSThread must be called once, and openStream must come before sendData for a
 * stream.
 */
using System;
using System.Threading;
using System.Collections;
using IXRIRIO.CommunicationUtils;
using IXRIRIO.CommunicationUtils.Exceptions;


namespace IXRIRIO.allSbcModules
{
  public class CQoSManager
  {
    /// <summary>
    /// True from the moment sendData takes a grant until dataSended is called. While it is true the
    /// manage thread grants nothing.
    /// </summary>
    private volatile bool m_bSending = false;


    private volatile bool m_bTerminate;


    private Thread m_ManageThread;

    

    private volatile bool[] m_bCanSend = new bool[CFramer.MAX_STREAMS];
    private volatile bool[] m_bOpend = new bool[CFramer.MAX_STREAMS];

    private AutoResetEvent[] m_CanSendEvent = new AutoResetEvent[CFramer.MAX_STREAMS];
    private AutoResetEvent m_SendingEvent = new AutoResetEvent(false);

    private ArrayList m_waitingStreams = new ArrayList();

    /// <summary>
    /// Der jeweilige Prioritäts- und Zeitwert des Streams
    /// </summary>
    private Hashtable m_StreamDesc = new Hashtable();

    private struct TWaitingStream{
        public int nStream;
        public DateTime waitBegin;
    }


    private struct TStreamDesc {
        public int nPriority;
        public ArrayList times;
        /// <summary>
        /// times and sizes are parallel lists: entry i holds the moment and byte count of one
        /// granted send.
        /// </summary>
        public ArrayList sizes;
    }

    public CQoSManager(){
      for (int i = 0; i < CFramer.MAX_STREAMS; i++){
        m_CanSendEvent[i] = new AutoResetEvent(false);

        m_bCanSend[i] = false;
        m_bOpend[i] = false;
      }
      m_ManageThread = new Thread(new ThreadStart(manageThread));
    }

    public void startQoSThread(){
      m_bTerminate = false;
      m_ManageThread.Start();
    }

    public void stopQoSThread(){
      m_bTerminate = true;
    }

    public void openStream(int a_nStream, int a_nPriority){
      try {
        // Priority must be positive because makeStatistic divides by it.
        if (a_nPriority <= 0) {
          throw new ArgumentOutOfRangeException("a_nPriority", a_nPriority, "Es sind nur Werte >0 erlaubt.");
        }
        TStreamDesc streamDesc = new TStreamDesc();
        streamDesc.nPriority = a_nPriority;
        streamDesc.times = new ArrayList();
        streamDesc.sizes = new ArrayList();
        lock (m_StreamDesc) {
          m_StreamDesc.Add(a_nStream, streamDesc);
        }
        m_bOpend[a_nStream] = true;
      }
      catch {
        // Every exception in the try, including a duplicate key from Hashtable.Add, reaches the
        // caller as CStreamAlreadyOpenException.
        throw new CStreamAlreadyOpenException(this); 
      }
    }

    public void closeStream(int a_nStream){
      lock (m_StreamDesc) {
        // Clearing the open flag first makes a sender blocked in sendData for this stream throw
        // CStreamNotOpenException on its next 100 ms poll.
        m_bOpend[a_nStream] = false;

        removeFromWaitingStreams(a_nStream);

        if (!m_StreamDesc.ContainsKey(a_nStream)) {
          throw new CStreamNotOpenException(this);
        }
        m_StreamDesc.Remove(a_nStream);
      }
    }

    public void sendData(int a_nStream, int a_nSize){
      
      lock (m_waitingStreams) {
        TWaitingStream waitingStream;
        waitingStream.nStream = a_nStream;
        waitingStream.waitBegin = DateTime.Now;
        m_waitingStreams.Add(waitingStream);
      }

      m_SendingEvent.Set();

      // Polls every 100 ms, so a stream closed in the meantime is noticed even without a grant
      // signal.
      while (!m_bCanSend[a_nStream]){
        m_CanSendEvent[a_nStream].WaitOne(100, false);
        if(!m_bOpend[a_nStream]){
          throw new CStreamNotOpenException(this);
        }
      }
      
      // Consuming the grant flag lets each grant admit one sendData call. m_bSending then holds
      // off further grants until dataSended.
      m_bCanSend[a_nStream] = false;
      m_bSending = true;

      lock (m_StreamDesc) {
        if (m_StreamDesc.ContainsKey(a_nStream)) {
          // TStreamDesc is a struct, but its lists are references shared with the stored entry, so
          // adding to them updates the Hashtable's value.
          TStreamDesc streamDesc = (TStreamDesc)m_StreamDesc[a_nStream];
          streamDesc.times.Add(DateTime.Now);
          streamDesc.sizes.Add(a_nSize);
        }
      }
    }

    public void dataSended(int a_nStream){
      m_bSending = false;
      m_SendingEvent.Set();
    }

    private void removeFromWaitingStreams(int a_nStream){
      lock (m_waitingStreams) {
        for (int i = 0; i < m_waitingStreams.Count; i++){
          if (((TWaitingStream)m_waitingStreams[i]).nStream == a_nStream) {
            m_waitingStreams.RemoveAt(i);
            return;
          }
        }
      }
    }

    

    private int[] makeStatistic(){
      
      int[] l_ret = new int[CFramer.MAX_STREAMS];
      for (int i = 0; i < l_ret.Length; i++){
        l_ret[i] = 0;
      }

      lock (m_StreamDesc) {
      foreach (DictionaryEntry desc in m_StreamDesc){
        TStreamDesc streamDesc = (TStreamDesc)desc.Value;
        int nStream = (int)desc.Key;

        l_ret[nStream] = 0;

        // Samples 5 seconds old or older are removed from the front, since samples are appended in
        // time order.
        while (streamDesc.times.Count > 0 && (DateTime.Now - (DateTime)streamDesc.times[0]).TotalSeconds >= 5) {
          streamDesc.times.RemoveAt(0);
          streamDesc.sizes.RemoveAt(0);
        }

        for (int i = 0; i < streamDesc.times.Count; i++) {
          l_ret[nStream] += (int)streamDesc.sizes[i];
        }

        // Uses integer division by priority. For example, 3000 bytes at priority 2 scores 1500 and
        // 1000 bytes at priority 1 scores 1000, so the second stream is chosen first.
        l_ret[nStream] = l_ret[nStream] / streamDesc.nPriority;

      }
      }
      return l_ret;
    }


    private void manageThread(){
      while (!m_bTerminate) {
        // Wakes on a new waiting sender or a finished send, or at the latest after 100 ms to
        // recheck termination and waiting times.
        m_SendingEvent.WaitOne(100, false);

        if (!m_bSending) {
          lock (m_waitingStreams) {
            if (m_waitingStreams.Count == 0) {
              continue;
            }
          }

          //Stream-Statistik machen
          int[] statistics = makeStatistic();

          int nMinOutput = -1;
          // Starting at Int32.MaxValue lets the first open waiting stream become the candidate.
          // The strict comparison keeps the lower stream index when scores are equal.
          int nValue = Int32.MaxValue;
          for (int i = 0; i < statistics.Length; i++) {
            if (m_bOpend[i]) {
              bool bIntoWaitingStreams = false;
              lock (m_waitingStreams) {
                foreach (TWaitingStream waitingStream in m_waitingStreams) {
                  if (waitingStream.nStream == i) {
                    bIntoWaitingStreams = true;
                    // A stream whose entry has waited over 2000 ms becomes the candidate at its
                    // turn even if its score is higher than the best so far. A later stream
                    // scoring below nValue can still replace it.
                    if ((DateTime.Now - waitingStream.waitBegin).TotalMilliseconds > 2000) {
                      nMinOutput = i;
                      break;
                    }
                  }
                }
              }
              if (bIntoWaitingStreams && nValue > statistics[i]) {
                nValue = statistics[i];
                nMinOutput = i;
              }
            }
          }

          //Ausgabe starten
          if (nMinOutput >= 0) {
            // Only the first waiting entry of the chosen stream is removed before its sender is
            // woken.
            removeFromWaitingStreams(nMinOutput);
            m_bCanSend[nMinOutput] = true;
            m_CanSendEvent[nMinOutput].Set();
          }
        }
      }
    }    
  }
}
