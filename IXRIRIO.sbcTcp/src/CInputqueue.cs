using IXRIRIO.BaseInterfaces;
using IXRIRIO.CommunicationUtils.Exceptions;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommunicationUtils;
using System;
using System.Net.Sockets;
using Microsoft.Win32;


namespace IXRIRIO.sbcTcp
{
  // Queue-Klasse, die alles effizient als Array organisiert
  // Sehr wichtig für hohe Performance
  public class CInputQueue
  {
    // Hier wird die Anzahl der Ellemente gespeichert
    private int m_nSize;
    // hier steht der Offset im Buffer
    private int m_nOffset;
    // Hier ist das eigentliche Array
    private byte[] m_buffer = new byte[64];

    // Konstruktor
    public CInputQueue()
    {
      // The first 16 slots stay free so enqueueAtExit can put bytes back in front without shifting
      // on every call.
      m_nSize = 0;
      m_nOffset = 16;
    }

    // Eigenschaft: Anzahl der Elemente in der Queue
    public int count
    {
      get { return m_nSize; }
    }

    // Element an das Ende der Queue setzen
    public void enqueue(byte a_Value)
    {
      // The buffer always has at least 16 free slots at the end, so this write never overflows;
      // doubleCapacity restores that margin afterwards.
      m_buffer[m_nOffset + m_nSize] = a_Value;
      m_nSize++;
      doubleCapacity();
    }

    // Element an den Ausgang der Queue setzen
    public void enqueueAtExit(byte a_Value)
    {
      // incOffset makes room when fewer than 16 slots are free in front, so the decrement below
      // never goes negative.
      incOffset();
      m_nOffset--;
      m_nSize++;
      m_buffer[m_nOffset] = a_Value;
      doubleCapacity();
    }

    // Element aus der Queue holen
    public byte dequeue()
    {
      // No empty check: calling this on an empty queue returns a stale byte and makes the count
      // negative.
      byte result = m_buffer[m_nOffset];
      m_nOffset++;
      m_nSize--;
      reduceOffset();
      return result;
    }

    // Private Methoden


    // der begrenzte Puffer muss verdoppelt werden
    private void doubleCapacity()
    {
      // This grows once the free space at the end drops below 16, e.g. offset 16 plus size 33 in a
      // 64-byte buffer triggers a 128-byte buffer.
      if (m_nOffset + m_nSize > m_buffer.Length - 16)
      {
        byte[] newBuffer = new byte[m_buffer.Length * 2];
        m_buffer.CopyTo(newBuffer, 0);
        m_buffer = newBuffer;
      }
    }

    // Offset Beim empfangen erniedrigen, sodass er am Anfang im Buffer wandert
    private void reduceOffset()
    {
      // Moving the data back by 4096 only once the offset reaches 5000 keeps the shift rare, and
      // the new offset stays at least 904.
      if (m_nOffset >= 5000)
      {
        int nOffset = m_nOffset - 4096;
        for (int i = 0; i < m_nSize; i++)
          m_buffer[nOffset + i] = m_buffer[m_nOffset + i];
        m_nOffset = nOffset;
      }
    }

    // Offset Beim senden erhöhen, sodass er am Ende im Puffer wandert
    private void incOffset()
    {
      if (m_nOffset < 16)
      {
        int nOffset = m_nOffset + 16;
        // The copy runs backwards because the target range lies above the source range and may
        // overlap it.
        for (int i = m_nSize - 1; i >= 0; i--)
          m_buffer[nOffset + i] = m_buffer[m_nOffset + i];
        m_nOffset = nOffset;
      }
    }
  }
}
