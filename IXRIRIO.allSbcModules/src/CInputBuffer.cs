using System;
using IXRIRIO.CommunicationUtils;
using IXRIRIO.CommunicationUtils.Exceptions;

using System.Threading;
using System.Collections;

namespace IXRIRIO.allSbcModules{

  /// <summary>
  /// Der input-puffer, über des die Daten an die Mobileanwendung weitergereicht werden, bis diese sie abholt bzw. 
  /// wenn sie sie dur abholen == peek(Node) lesen aber nicht abholt -> drop block ...
  /// </summary>
  public class CInputBuffer : IDisposable {
    private CDataNodeCollection m_currentDataCollection;
    /// <summary>
    /// Index of the next unread node in m_currentDataCollection; equal to Count means that block is
    /// used up.
    /// </summary>
    private int m_nCurrentPos;
    /// <summary>
    /// Holds whole blocks in arrival order; blocks are consumed only through checkNextBlock and
    /// dropCurrentBlock.
    /// </summary>
    private Queue m_Queue = new Queue();
    private AutoResetEvent m_inputEvent = new AutoResetEvent(false);
    private CAckManager m_ackManager;
    private int m_nStream;
    private volatile string m_strSharedSecret;
    private volatile byte[] m_SharedSecretBytes;

        
    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="a_ackManager">der ack-manager, der die aufgelaufenen Pakete zählt, damit es nicht zum bufferoverflow kommt</param>
    /// <param name="a_nStream">den Stream, dem der Buffer gehört (vom Typ int) in .NET zum Tracen nötig</param>
    public CInputBuffer(CAckManager a_ackManager, int a_nStream){
      m_nStream = a_nStream;
      m_ackManager = a_ackManager;
      m_strSharedSecret = "";
    }

    /// <summary>
    /// Das PAsswort, das angegeben werden muss, damit überhaupt irgendeine Antwort gesendet wird
    /// -> Zugangssicherung
    /// </summary>
    public string sharedSecret {
      get {
        return m_strSharedSecret;
      }
      
      set {
        m_strSharedSecret = value;
        // The byte form is refreshed only for a non-empty secret. After setting "",
        // sharedSecretBytes still returns the previous bytes, or null if none was ever set.
        if (m_strSharedSecret != "") {
          m_SharedSecretBytes = System.Text.Encoding.UTF8.GetBytes(m_strSharedSecret);
        }
      }
    }


    /// <summary>
    /// Das passwort, das dem Anwender von aussen zur verfügung gestellt wird.
    /// </summary>
    public byte[] sharedSecretBytes {
      get {
        return m_SharedSecretBytes;
      }
    }
   
    /// <summary>
    /// Fügt einen weiteren Block zum buffer hinzu
    /// </summary>
    /// <param name="a_Collection">der hinzuzufügende block</param>
    public void addCollection(CDataNodeCollection a_Collection){
      lock (this) {
        m_Queue.Enqueue(a_Collection);
        // Signalled after the enqueue, so a woken waiter already finds the block.
        m_inputEvent.Set();
      }
    }

   
    /// <summary>
    /// Liest den aktuellen Node aus
    /// </summary>
    /// <returns> den aktuellen Node des ersten Blockes</returns>
    public CDataNode readNode() {
      lock (this) {
        // Throws CNotEnoughDataException when no unread node exists; the position is then
        // unchanged.
        checkNextBlock();

        CDataNode l_Node = m_currentDataCollection[m_nCurrentPos];
        ++m_nCurrentPos;

        // The ack manager is told once per block, when its last node is read.
        if (m_nCurrentPos == m_currentDataCollection.Count && m_ackManager != null) {
          m_ackManager.readPackage(m_nStream);
        }
        return l_Node;
      }
    }

        
    /// <summary>
    /// Liest den aktuellen Node im Block aus, ohne jedoch den Zeiger weiterzusetzen.
    /// </summary>
    /// <returns>der aktuellen Node</returns>
    public CDataNode peekNode(){
      lock (this) {
        // Does not advance, but may still switch to the next queued block when the current one is
        // used up.
        checkNextBlock();
        return m_currentDataCollection[m_nCurrentPos];
      }
    }


    /// <summary>
    /// Hangelt sich auf den nächsten Block, wenn der aktuelle geleerte ist
    /// </summary>
    private void checkNextBlock(){
      if (m_currentDataCollection != null && m_currentDataCollection.Count > m_nCurrentPos) {
        return;
      }
      if (m_Queue.Count == 0) {
        throw new CNotEnoughDataException(this);
      }
      // The used-up block is discarded here, without another ack; its ack was sent when its last
      // node was read.
      m_currentDataCollection = (CDataNodeCollection)m_Queue.Dequeue();
      m_nCurrentPos = 0;
    }

    /// <summary>
    /// den aktuellen Block verwerfen und einen bestätigung über das verwerfen an die Sicherungseinrichtung
    /// beim andere Kommunikationspartner senden
    /// </summary>
    public void dropCurrentBlock(){
      lock (this) {
        // Nothing held at all counts as a read error.
        if (m_currentDataCollection == null && m_Queue.Count == 0) {
          throw new CNotEnoughDataException(this);
        }
        // The current block is fully read and nothing is queued. It was already acknowledged by
        // readNode, so there is nothing to drop.
        if (m_currentDataCollection != null && m_currentDataCollection.Count == m_nCurrentPos && m_Queue.Count == 0) {
          return;
        }
        // If the current block is used up, the drop applies to the next queued block instead.
        if (m_currentDataCollection == null || m_currentDataCollection.Count == m_nCurrentPos) {
          m_currentDataCollection = (CDataNodeCollection)m_Queue.Dequeue();
          m_nCurrentPos = 0;
        }

        if (m_currentDataCollection != null && m_ackManager != null) {
          // A dropped block counts as read for the ack manager, however many of its nodes were
          // read.
          m_ackManager.readPackage(m_nStream);
        }
        m_currentDataCollection = null;
        m_nCurrentPos = 0;
        // The following block becomes current at position 0.
        if (m_Queue.Count > 0) {
          m_currentDataCollection = (CDataNodeCollection)m_Queue.Dequeue();
        }
      }
    }


    /// <summary>
    /// Ob in diesem Moment noch daten im Buffer vorhanden sind.
    /// </summary>
    /// <returns>wenn daten da sind true, wenn keine daten da sind false</returns>
    private bool isDataAvailable(){
      lock (this) {
        // && binds before ||: unread nodes in the current block, or any queued block.
        if (m_currentDataCollection != null && m_nCurrentPos < m_currentDataCollection.Count || m_Queue.Count > 0) {
          return true;
        }
        return false;
      }
    }

    
    /// <summary>
    /// Prüft, ob während eines Zeitabschnitts Daten im Buffer erwartet werden können. 
    /// </summary>
    /// <param name="a_nTimeout">Der Zeitabschnitt in Millisekunden, innerhalb den Daten erwartet werden.</param>
    /// <returns>
    /// TRUE, wenn innerhalb des Zeitabschnitts Daten im Buffer vorhanden sind.
    /// FALSE, wenn innerhalb des angegebenen Zeitabschnitts keine Daten empfangen werden konnten.
    /// </returns>
    public bool isDataAvailable(int a_nTimeout){
      if (isDataAvailable()) {
        return true;
      }
      // A timeout of zero or less means a single check without waiting.
      if (a_nTimeout > 0) {
        DateTime l_begin = DateTime.Now;
        // 1 ms is 10,000 ticks, e.g. 1500 ms gives 15,000,000 ticks. The long literal keeps the
        // product from overflowing int.
        TimeSpan l_timeout = new TimeSpan(a_nTimeout * 10000L);
        while (DateTime.Now - l_begin < l_timeout) {
          // Waits at most 500 ms per round, so the total wait can exceed the timeout by up to
          // about that much.
          m_inputEvent.WaitOne(500, false);

          if (isDataAvailable()) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Leert den buffer vollständig aus
    /// </summary>
    public void clear(){
      // The ack manager is not told about the discarded blocks.
      lock (this) {
        m_nCurrentPos = 0;
        m_currentDataCollection = null;
        m_Queue.Clear();
      }
    }


    /// <summary>
    /// Gibt die Anzahl der Objekte im aktuellen Block zurück.
    /// </summary>
    /// <returns>Die Anzahl der Objekte im aktuellen Block.</returns>
    public int getObjectCountInFrame(){
      checkNextBlock();
      // Counts all nodes of the current block, including those already read.
      return m_currentDataCollection.Count;
    }

    /// <summary>
    /// Gibt die Resourcen des AutoResetEvent frei, um Leaks zu verhindern.
    /// </summary>
    public void Dispose() {
      m_inputEvent.Close();
    }
  }
}
