// Stand-in for the line to a device: a serial connection whose other end is a device object in this process.
using System.Collections.Generic;
using IXRIRIO.BasicSerialComm;

namespace SerialDevice
{
	/// <summary>
	/// Every frame sent is handed to the device at once; its answer waits in the receive queue.
	/// A read of more bytes than are queued fails as a serial timeout would. The protocols time
	/// the frames by the protocol's baud rate, as on a real line.
	/// </summary>
	public abstract class CDeviceLink : CSerialConnection
	{
		private readonly Queue<byte> m_receiveQueue = new Queue<byte>();

		protected CDeviceLink(ISerialProtocol a_protocol) : base(a_protocol, false)
		{
		}

		/// <summary>
		/// The device's answer to one frame, or null when it does not answer.
		/// </summary>
		protected abstract byte[] answer(byte[] a_frame);

		protected override void openConnectionInternal()
		{
		}

		protected override void closeConnectionInternal()
		{
			lock (m_receiveQueue)
				m_receiveQueue.Clear();
		}

		public override void setTimeout(int a_nTimeout)
		{
		}

		public override bool clearCommunication()
		{
			lock (m_receiveQueue)
				m_receiveQueue.Clear();
			return true;
		}

		public override bool sendData(byte[] a_nData)
		{
			byte[] response = answer(a_nData);
			lock (m_receiveQueue)
			{
				if (response != null)
					foreach (byte b in response)
						m_receiveQueue.Enqueue(b);
			}
			return true;
		}

		public override bool receiveData(byte[] a_nArray, uint a_nCount)
		{
			lock (m_receiveQueue)
			{
				if (m_receiveQueue.Count < a_nCount)
				{
					m_receiveQueue.Clear();
					m_SerialProtocol.onMonitorTimeout();
					return false;
				}
				for (int i = 0; i < a_nCount; i++)
					a_nArray[i] = m_receiveQueue.Dequeue();
			}
			return true;
		}
	}
}
