/*
 * Runs the receive loop of a framer connection. It reads frames one by one, reports each frame to
 * the ping thread and passes the frame's acknowledgement counts to the ack manager. It then
 * dispatches on the frame's stream type. Open, OpenAck, Close and CloseAck frames update the
 * framer's per-stream status and callbacks, and Ping is answered with pong. A plain number sends
 * the frame's data into that stream's input buffer, after an optional MD5 check against the
 * stream's shared secret. The loop ends on termination, on a lost connection or when any exception
 * is thrown.
 */
using System;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.CommunicationUtils;
using IXRIRIO.PureBaseTools;

using System.Diagnostics;
using System.Text;

namespace IXRIRIO.allSbcModules{

  /// <summary>
  /// Der Thread, der im Client-Framer immer auf neue Daten wartet
  /// </summary>
  public class CFramerReadThread : CMyBaseWorkerThread {
    private CFramer m_Framer;
    private string m_strConnectionName;
    /// <summary>
    /// One MD5 instance is reused for every data frame of this connection and is reset with
    /// Initialize before each hash.
    /// </summary>
    private System.Security.Cryptography.MD5 m_md5Hash = System.Security.Cryptography.MD5.Create();
        
    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="a_Framer">der zu benutzende Client-Frame</param>
    /// <param name="a_strConnectionName">den Namen der Verbindung, (zur besseren Erkennung des Fehlers beim Programmieren</param>
    internal CFramerReadThread(CFramer a_Framer, string a_strConnectionName) {
      m_strConnectionName = a_strConnectionName;
      m_Framer = a_Framer;
    }


    /// <summary>
    /// Returns 0 on every exit path. A false readNextFrame while still connected just loops again.
    /// </summary>
    protected override int workerMain(){
      try {
        while (!m_bTerminate) {

          //warten, bis im Empfange Daten sind
          if (m_Framer.readNextFrame()) {
            // Any received frame, of whatever type, counts as traffic and resets the ping thread's
            // idle timer, so a Pong needs no handling of its own.
            m_Framer.pingThread.communicationNow();

            //nachschauen wo data steht und ob sie überhaupt gültig sind:
            CFormatter l_Formatter = m_Framer.readFormatter;

            // die versandten Daten aus dem Ablageplatz ('unsendet') löschen
            CAck[] acks = l_Formatter.ack;
            // Acks are processed before the frame type is checked, so frames later dropped by the
            // MD5 check still release their acknowledged data.
            for (int i = 0; i < acks.Length; i++) {
              CAck l_ack = acks[i];
              m_Framer.ackManager.ackRecv(l_ack.stream, l_ack.unsendCount);
            }

            //den Stream peinlichst genau beobachten!
            if (!l_Formatter.streamType.StartsWith("Open")) {
              if (l_Formatter.streamType.StartsWith("Close")) {

                // CloseAck must be tested inside the Close branch because every CloseAck type also
                // starts with Close. Substring(8) skips the eight characters of CloseAck, so
                // CloseAck3 gives stream 3.
                if (l_Formatter.streamType.StartsWith("CloseAck")) {
                  int l_nStream = Int32.Parse(l_Formatter.streamType.Substring(8));
                  m_Framer.closeAckReceived(l_nStream);
                  lock (m_Framer.stati) {
                    // Assigning closed replaces all status bits, unlike the open paths, which OR
                    // in the ack flag.
                    m_Framer.stati[l_nStream] = CFramer.TStatus.closed;
                  }
                }
                else {
                  // Substring(5) skips Close, so Close3 gives stream 3.
                  int l_nStream = Int32.Parse(l_Formatter.streamType.Substring(5));
                  m_Framer.closeReceived(l_nStream);
                  lock (m_Framer.stati) {
                    m_Framer.stati[l_nStream] = CFramer.TStatus.closed;
                  }
                }
              }
              else {
                if (l_Formatter.streamType.StartsWith("Ping")) {
                  m_Framer.pong();
                }
                else if (l_Formatter.streamType.StartsWith("Pong")) {

                }
                else {
                  //hier wird ein Block freigeschaltet
                  int l_nStream = Int32.Parse(l_Formatter.streamType);

                  // besonderte Sicherheitsfeatures? (shared secret)
                  string l_strSharedSecret = m_Framer.getSharedSecrect(l_nStream);
                  CDataNodeCollection l_DataCollection = l_Formatter.data;
                  // The last node is the candidate MD5 node that follows the payload nodes.
                  CDataNode l_node = l_DataCollection[l_DataCollection.Count - 1];

                  // Dann müssen alle gesendeten Blöcke verschickt werden und es muss
                  // den darf keinen Block ohne gültigen md5Hash geben
                  if (l_strSharedSecret != "") {
                    // With a secret set, a frame without a trailing MD5 node is dropped, and
                    // continue goes straight back to reading the next frame.
                    if (l_node.name != "MD5") {
                      continue;
                    }

                    // The MD5 node is removed before hashing, because the hash covers the bytes of
                    // the remaining nodes followed by the UTF-8 bytes of the secret.
                    l_DataCollection.RemoveAt(l_DataCollection.Count - 1);
                    CByteArray l_DataCollectionByteArray = l_DataCollection.getByteArray();
                    l_DataCollectionByteArray.add(Encoding.UTF8.GetBytes(l_strSharedSecret));
                    m_md5Hash.Initialize();
                    byte[] l_nHash = m_md5Hash.ComputeHash(l_DataCollectionByteArray.getData());
                    byte[] l_nMD5 = (byte[])l_node.objectByteArray;

                    // A length mismatch rejects the frame before the byte-by-byte loop, which
                    // indexes both arrays with the same counter.
                    if (l_nHash.Length != l_nMD5.Length) {
                      continue;
                    }

                    bool l_bHashOK = true; ;
                    for (int i = 0; i < l_nHash.Length; i++) {
                      if (l_nHash[i] != l_nMD5[i]) {
                        l_bHashOK = false;
                      }

                    }
                    // A single differing byte drops the whole frame.
                    if (!l_bHashOK) {
                      Trace.WriteLine("Hashwerte simmten nicht!");
                      continue;
                    }
                  }
                  else {
                    // Without a secret, a frame that carries an MD5 node is dropped rather than
                    // delivered.
                    if (l_node.name == "MD5") {
                      Trace.WriteLine("Es wurde ein Paket mit Hashwert empfangen!");
                      continue;
                    }
                  }

                  // Data for a stream already marked closed is discarded instead of queued.
                  if (m_Framer.stati[l_nStream] != CFramer.TStatus.closed) { //wird überhaupt noch gewünscht oder ist es veraltet
                    m_Framer.inputBuffer[l_nStream].addCollection(l_Formatter.data);
                  }
                }
              }
            }
            else {
              // OpenAck is tested first because it also starts with Open. Substring(7) skips the
              // seven characters of OpenAck.
              if (l_Formatter.streamType.StartsWith("OpenAck")) {
                int l_nStream = Int32.Parse(l_Formatter.streamType.Substring(7));
                m_Framer.inputBuffer[l_nStream].clear();
                m_Framer.openAckReceived(l_nStream);
                lock (m_Framer.stati) {
                  m_Framer.stati[l_nStream] |= CFramer.TStatus.ack;
                }

              }
              else {
                // "Open;" + a_nInStream +";"+ a_bAck +";"+ a_nSecurityLevel+";"+a_nPriority 
                string[] strArray = l_Formatter.streamType.Split(';');

                // The fields after Open are stream, ack flag, security level and priority, so
                // Open;2;True;0;1 opens stream 2 with ack true, level 0 and priority 1. A missing
                // field or a bad value throws and ends the loop through the catch.
                int l_nStream = Int32.Parse(strArray[1]);
                bool l_bAck = Boolean.Parse(strArray[2]);
                int l_nSecurityLevel = Int32.Parse(strArray[3]);
                int l_nPriority = Int32.Parse(strArray[4]);

                // The buffer is emptied before openReceived so nothing queued under an earlier use
                // of this stream number is read.
                m_Framer.inputBuffer[l_nStream].clear();
                m_Framer.openReceived(l_nStream, l_bAck, l_nSecurityLevel, l_nPriority);
                lock (m_Framer.stati) {
                  m_Framer.stati[l_nStream] |= CFramer.TStatus.ack;
                }
              }
            }
          }
          else if (!m_Framer.isConnected) {
            // A failed read on a dropped connection closes all streams and stops this thread.
            m_Framer.closeAllAsync();
            return 0;
          }
        }
      }
      catch (Exception e) {
        Trace.WriteLine("CFramerReadThread:" + e.ToString() + " verlassen.");
      }
      return 0;
    }
  }
}
