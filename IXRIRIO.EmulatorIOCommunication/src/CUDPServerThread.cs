/*
 * Server side of the emulator UDP exchange: it binds a socket on port, waits for datagrams, and
 * applies the input values they carry to the device's inputs. It answers each datagram with the
 * device title, the input and output descriptions, and the output values. IDevice supplies the
 * data, and its io list and config-change flag are read under a lock on the device object. Set
 * port and emulator before startThread, which creates the socket. An exception in any cycle is
 * dropped, and the loop waits for the next datagram.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.EmulatorIOCommunication
{
	public interface IDevice
	{
		bool isDeviceRunning { get; }

		string title { get; }

		IList<IIOInfo> io { get; }

		bool isConfigChanged { get; }

		void resetChanged();
	}

	public class CUDPServerThread : CMyWorkerThread
	{
		public CUDPServerThread(IInvokeObject a_invokeObject) : base(a_invokeObject)
		{ }

		public IDevice emulator
		{
			get { return m_device; }
			set { m_device = value; }
		}

		public int port
		{
			get { return m_nPort; }
			set { m_nPort = value; }
		}

		public override void startThread()
		{
			// Binds to m_nPort on all interfaces before the worker starts, so a later port change
			// has no effect until the next start.
			m_udp = new UdpClient(m_nPort);
			base.startThread();
		}

		public override void waitForTerminate(bool a_bDoEvents)
		{
			base.waitForTerminate(a_bDoEvents);
			m_udp.Close();
		}

		public override void waitForTerminate()
		{
			base.waitForTerminate();
			m_udp.Close();
		}

		private UdpClient m_udp;
		private IDevice m_device;

		private int m_nPort = 20000;

		private List<byte> m_receiveBuffer = new List<byte>();

		protected override int workerMain()
		{
			while (!m_bTerminate)
			{
				try
				{
					if (m_bTerminate)
						break;

					IPEndPoint other = new IPEndPoint(IPAddress.Any, 0);
					IAsyncResult asyncResult = m_udp.BeginReceive(null, null);
					// Polls every 100 ms so termination is noticed while no datagram arrives.
					while (!asyncResult.AsyncWaitHandle.WaitOne(100))
					{
						if (m_bTerminate)
							break;
					}
					if (m_bTerminate)
						break;

					byte[] receiveBytes = m_udp.EndReceive(asyncResult, ref other);

					if (receiveBytes != null && receiveBytes.Length > 0)
						m_receiveBuffer.AddRange(receiveBytes);

					// Bytes collect across datagrams until a whole request is present.
					if (!checkReceivedData())
						continue;
					processReceivedInputs();

					// Replies to the sender's address, so each client gets its own answer.
					sendInfo(other);
				}
				catch (Exception)
				{
				}
			}
			return 0;
		}

		public override void stopThread()
		{
			base.stopThread();
			if (m_udp != null)
				m_udp.Close();
		}

		private bool checkReceivedData()
		{
			if (m_receiveBuffer.Count == 0)
				return false;
			// A request is one count byte plus 9 bytes per value, an index byte and a double; a
			// count of 3 needs 28 bytes.
			int nExpectedPackage = m_receiveBuffer[0] * 9 + 1;
			if (m_receiveBuffer.Count < nExpectedPackage)
				return false;
			return true;
		}

		private void processReceivedInputs()
		{
			bool configChanged = false;
			IList<IIOInfo> ios;
			lock (m_device)
			{
				ios = m_device.io;
				configChanged = m_device.isConfigChanged;
			}
			// When the device config has changed, the indexes may refer to the layout last sent,
			// so the values are discarded; the bytes are still consumed below.
			if (!configChanged)
			{
				int offset = 1;
				IIOInfo[] inputs = (from io in ios where (io.isInput) select io).ToArray();
				for (int i = 0; i < m_receiveBuffer[0]; ++i)
				{
					byte index = m_receiveBuffer[offset];
					offset++;
					// An index past the current inputs stops the rest of the request from being
					// applied.
					if (index >= inputs.Length)
					{
						break;
					}
					IIOInfo io = inputs[index];
					double value = readDouble(ref offset);
					io.Value = value;
				}
			}

			// Removes exactly one request and leaves any following bytes for the next cycle.
			int nBytesRead = m_receiveBuffer[0] * 9 + 1;
			m_receiveBuffer.RemoveRange(0, nBytesRead);
		}

		private byte getInputCount(IList<IIOInfo> a_IOs)
		{
			return (byte)(from io in a_IOs where (io.isInput) select io).Count();
		}

		private double readDouble(ref int a_nOffset)
		{
			byte[] bytes = new byte[8];
			m_receiveBuffer.CopyTo(a_nOffset, bytes, 0, 8);
			a_nOffset += 8;
			return BitConverter.ToDouble(bytes, 0);
		}

		private ushort readInt16(ref int a_nOffset)
		{
			byte byte1 = m_receiveBuffer[a_nOffset];
			a_nOffset++;
			ushort value = (ushort)(byte1 + (m_receiveBuffer[a_nOffset] << 8));
			a_nOffset++;
			return value;
		}

		private void sendInfo(IPEndPoint a_other)
		{
			List<byte> buffer = new List<byte>();

			sendString(m_device.title, buffer);

			// A stopped device reports zero inputs and zero outputs after its title.
			if (m_device.isDeviceRunning)
			{
				IList<IIOInfo> ios;
				lock (m_device)
				{
					// Clears the change flag under the same lock as the io read, so the layout
					// sent is the one later requests are checked against.
					m_device.resetChanged();
					ios = m_device.io;
				}

				sendByte(getInputCount(ios), buffer);
				foreach (IIOInfo io in ios)
				{
					if (io.isInput)
					{
						sendIOInformation(io, buffer);
					}
				}

				// Outputs are counted as all IOs minus the inputs, and each is followed by its
				// current value.
				sendByte((byte)(ios.Count - getInputCount(ios)), buffer);
				foreach (IIOInfo io in ios)
				{
					if (!io.isInput)
					{
						sendIOInformation(io, buffer);
						sendDouble(io.Value, buffer);
					}
				}
			}
			else
			{
				sendByte(0, buffer); //nIOCount = 0
				sendByte(0, buffer); //nIOCount = 0
			}
			m_udp.Send(buffer.ToArray(), buffer.Count, a_other);
		}

		private void sendIOInformation(IIOInfo a_io, List<byte> a_buffer)
		{
			sendString(a_io.name, a_buffer);
			sendString(a_io.unit, a_buffer);
			sendDouble(a_io.min, a_buffer);
			sendDouble(a_io.max, a_buffer);
			sendByte(a_io.decimalPlaces, a_buffer);
		}

		/// <summary>
		/// Null is sent as an empty string; the length prefix is the UTF-8 byte count, not the
		/// character count.
		/// </summary>
		private void sendString(string a_strText, List<byte> a_buffer)
		{
			if (a_strText == null)
				a_strText = "";
			byte[] name_buff = Encoding.UTF8.GetBytes(a_strText);
			sendInt16((ushort)name_buff.Length, a_buffer);
			foreach (byte value in name_buff)
			{
				a_buffer.Add(value);
			}
		}

		private void sendByte(byte a_nByte, List<byte> a_buffer)
		{
			a_buffer.Add(a_nByte);
		}

		/// <summary>
		/// Low byte first, matching the client's readInt16.
		/// </summary>
		private void sendInt16(ushort a_nInt, List<byte> a_buffer)
		{
			a_buffer.Add((byte)(a_nInt & 0xff));
			a_buffer.Add((byte)((a_nInt >> 8) & 0xFF));
		}

		private void sendDouble(double a_fDouble, List<byte> a_buffer)
		{
			byte[] double_buff = BitConverter.GetBytes(a_fDouble);
			for (int i = 0; i < double_buff.Length; i++)
			{
				a_buffer.Add(double_buff[i]);
			}
		}
	}
}
