// Stand-in for the device emulator program that the EMULATOR serial connections talk to over 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SerialDevice
{
	/// <summary>
	/// Serves one device on 127.0.0.1, port 54330 plus the emulator number: every frame received
	/// (a 4-byte length in BitConverter order, then the bytes) is handed to the device, and its
	/// answer, if any, goes back in the same framing.
	/// </summary>
	public class CDeviceEmulator : IDisposable
	{
		private readonly TcpListener m_listener;
		private readonly Func<byte[], byte[]> m_device;
		private readonly Thread m_thread;
		private volatile bool m_bStop;

		public CDeviceEmulator(int a_nEmulatorNumber, Func<byte[], byte[]> a_device)
		{
			m_device = a_device;
			m_listener = new TcpListener(IPAddress.Loopback, 54330 + a_nEmulatorNumber);
			m_listener.Start();
			m_thread = new Thread(serve) { IsBackground = true, Name = "CDeviceEmulator" };
			m_thread.Start();
		}

		private void serve()
		{
			while (!m_bStop)
			{
				try
				{
					using (TcpClient client = m_listener.AcceptTcpClient())
					using (NetworkStream stream = client.GetStream())
					{
						BinaryReader reader = new BinaryReader(stream);
						while (!m_bStop)
						{
							byte[] frame = reader.ReadBytes(reader.ReadInt32());
							byte[] answer = m_device(frame);
							if (answer != null)
							{
								stream.Write(BitConverter.GetBytes(answer.Length), 0, 4);
								stream.Write(answer, 0, answer.Length);
							}
						}
					}
				}
				catch (Exception)
				{
					// The client went away or the listener was stopped; wait for the next client.
				}
			}
		}

		public void Dispose()
		{
			m_bStop = true;
			m_listener.Stop();
			m_thread.Join(2000);
		}
	}
}
