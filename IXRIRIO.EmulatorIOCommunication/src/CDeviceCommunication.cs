/*
 * Client side of a UDP exchange with an emulator server: each sendReceive call sends input values,
 * then reads back the server title, the descriptions of all inputs and outputs, and the current
 * output values. In asynchronous mode a CDeviceCommunicationThread calls sendReceive on its own
 * schedule once init and start have run; in sync mode the caller must call sendReceive itself.
 * Received descriptions are compared with the held IOs list. A changed layout replaces the list
 * and raises deviceIOsChangedEvent; otherwise only output values are copied into the existing
 * objects. All events are raised on whichever thread runs sendReceive.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.EmulatorIOCommunication
{
	public class CDeviceCommunication : IDisposable
	{
		/// <summary>
		/// In sync mode no worker thread is created, so m_deviceCommunicationThread stays null and
		/// init and start do nothing.
		/// </summary>
		public CDeviceCommunication(IPEndPoint a_deviceAddress, IInvokeObject a_invokeObject, int a_nCommCycleTime, bool a_bSyncMode)
		{
			m_deviceAddress = a_deviceAddress;
			if (!a_bSyncMode)
				m_deviceCommunicationThread = new CDeviceCommunicationThread(this, a_invokeObject);
			cycleTime = a_nCommCycleTime;
			m_bSyncMode = a_bSyncMode;
		}

		/// <summary>
		/// Target period in milliseconds; the worker thread reads it on every cycle, so a change
		/// takes effect at the next sleep.
		/// </summary>
		public int cycleTime { get; set; }

		/// <summary>
		/// Starts the worker thread, which idles until start sets it working.
		/// </summary>
		public void init()
		{
			if (!m_bSyncMode)
				m_deviceCommunicationThread.startThread();
		}

		private IPEndPoint m_deviceAddress;
		private CDeviceCommunicationThread m_deviceCommunicationThread;
		private List<IIOInfo> m_IOs = new List<IIOInfo>();

		public event EventHandler deviceIOsChangedEvent;
		public event EventHandler<CTimeEventArgs> deviceIOsValuesChangedEvent;
		public event EventHandler updateDeviceIOValuesEvent;
		public event EventHandler updateServerTitleEvent;

		private bool m_bConnected;
		public bool isConnected { get { return m_bConnected; } }

		/// <summary>
		/// The setter raises deviceIOsChangedEvent on every assignment; sendReceive assigns only
		/// when the layout differs.
		/// </summary>
		public List<IIOInfo> IOs
		{
			get { return m_IOs; }
			internal set
			{
				m_IOs = value;
				onDeviceIOsChanged();
			}
		}

		protected virtual void onDeviceIOsChanged()
		{
			if (deviceIOsChangedEvent != null)
				deviceIOsChangedEvent(this, EventArgs.Empty);
		}

		protected virtual void onDeviceIOsValuesChanged(int a_nTime)
		{
			if (deviceIOsValuesChangedEvent != null)
				deviceIOsValuesChangedEvent(this, new CTimeEventArgs() { time = a_nTime });
		}

		protected virtual void onUpdateDeviceIOValues()
		{
			if (updateDeviceIOValuesEvent != null)
				updateDeviceIOValuesEvent(this, EventArgs.Empty);
		}

		protected virtual void onUpdateServerTitle()
		{
			if (updateServerTitleEvent != null)
				updateServerTitleEvent(this, EventArgs.Empty);
		}

		internal IPEndPoint deviceAddress { get { return m_deviceAddress; } }

		/// <summary>
		/// Sets m_bTerminate first so that receive and readByte, which poll it, stop waiting before
		/// the thread is joined.
		/// </summary>
		public void Dispose()
		{
			m_bTerminate = true;

			if (!m_bSyncMode)
			{
				if (m_deviceCommunicationThread != null)
				{
					m_deviceCommunicationThread.stopThread();
					m_deviceCommunicationThread.waitForTerminate(true);
					m_deviceCommunicationThread = null;
				}

				if (m_udp != null)
				{
					m_udp.Close();
					m_udp = null;
				}
			}
		}

		internal void updateInputVariables()
		{
			onUpdateDeviceIOValues();
		}

		/// <summary>
		/// a_nTime is the timestamp given to sendReceive, forwarded to listeners in CTimeEventArgs.
		/// </summary>
		internal void updateOutputVariables(int a_nTime)
		{
			onDeviceIOsValuesChanged(a_nTime);
		}

		public void start()
		{
			if (!m_bSyncMode)
				m_deviceCommunicationThread.start();
		}

		/// <summary>
		/// Stopping also clears IOs and the title, raising change events if a connection existed.
		/// </summary>
		public void stop()
		{
			if (!m_bSyncMode)
				m_deviceCommunicationThread.stop();
			clearDeviceInfo();
		}

		/// <summary>
		/// Treats two NaNs as equal, because == alone returns false for NaN; this lets unset min or
		/// max values, NaN in CIOInfo, compare as unchanged.
		/// </summary>
		public static bool compareDoubles(double a_Value1, double a_Value2)
		{
			if (double.IsNaN(a_Value1) && double.IsNaN(a_Value2))
				return true;
			return a_Value1 == a_Value2;
		}

		/// <summary>
		/// Returns 0.0 in sync mode, where no thread measures cycles.
		/// </summary>
		public double calculateAverageCycleTime()
		{
			if (m_deviceCommunicationThread == null)
				return 0.0;
			return m_deviceCommunicationThread.calculateAverageCycleTime();
		}

		public double calculateStandardDeviation()
		{
			if (m_deviceCommunicationThread == null)
				return 0.0;
			return m_deviceCommunicationThread.calculateStandardDeviation();
		}

		private string m_strServerTitle = "";
		public string serverTitle
		{
			get { return m_strServerTitle; }
			// Raises updateServerTitleEvent only on an actual change, so the per-cycle assignment
			// in sendReceive stays silent while the title is the same.
			private set
			{
				if (value != m_strServerTitle)
				{
					m_strServerTitle = value;
					onUpdateServerTitle();
				}
			}
		}

		/// <summary>
		/// With a_bSend false only the zero count byte is sent, which asks for data without new
		/// values; a null a_inputsToSend sends every input. Each listed input must be one of the
		/// inputs in IOs, or ArgumentException is thrown, because its position among the inputs is
		/// the index the server uses.
		/// </summary>
		public void sendReceive(int a_nTime, bool a_bSend = true, IEnumerable<IIOInfo> a_inputsToSend = null)
		{
			bool bIOsChanged = false;
			if (!m_bConnected)
			{
				// close old instance if multiple executions occur
				if (m_udp != null)
					m_udp.Dispose();

				m_udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
				m_udp.Connect(deviceAddress);
				// On Windows, turns off reporting of ICMP port-unreachable as a receive error, so a missing
				// server shows up as a timeout instead of an exception.
				const int SIO_UDP_CONNRESET = -1744830452;
				if (CPlatformDetection.IsWindows)
					m_udp.Client.IOControl(SIO_UDP_CONNRESET, new byte[1], new byte[1]);
				// The first datagram is a single zero byte, which the server reads as a count of
				// zero values (0 * 9 + 1 = 1 byte) and answers with the full description.
				m_udp.Send(new byte[1], 1);
				// Forces the received layout to replace IOs after a reconnect.
				bIOsChanged = true;
			}
			else
			{
				updateInputVariables();
				m_sendBuffer.Clear();
				// Layout: a count byte, then an index byte and an 8-byte double per input; two
				// inputs make 1 + 2 * 9 = 19 bytes.
				m_sendBuffer.Add(0); // number of variables
				if (a_bSend)
				{
					List<IIOInfo> inputs = (from io in m_IOs where (io.isInput) select io).ToList();

					if (a_inputsToSend == null)
						a_inputsToSend = inputs;
					foreach (CIOInfo input in a_inputsToSend)
					{
						// The index is the input's position among inputs only, in IOs order, and
						// it is sent as a byte.
						int nIndex = inputs.IndexOf(input);
						if (nIndex < 0)
						{
							throw new ArgumentException();
						}

						m_sendBuffer[0]++;
						sendByte((byte)nIndex);
						sendDouble(input.Value);
					}
				}
				m_udp.Send(m_sendBuffer.ToArray(), m_sendBuffer.Count);
			}


			// If no datagram arrives in time, the socket is closed and m_bConnected cleared, so
			// the next call reconnects from scratch.
			if (!receive())
			{
				closeUDP();
				return;
			}
			try
			{
				// Reply layout: title string, input count byte with each input's description, then
				// output count byte with each output's description followed by its value.
				serverTitle = readString();

				m_bConnected = true;
				List<IIOInfo> devIOs = new List<IIOInfo>(32);
				int inputCount, outputCount;
				{
					inputCount = readByte();
					for (int i = 0; i < inputCount; i++)
					{
						devIOs.Add(readIOInfo());
						devIOs[devIOs.Count - 1].isInput = true;
					}
				}
				{
					outputCount = readByte();
					for (int i = 0; i < outputCount; i++)
					{
						devIOs.Add(readIOInfo());
						devIOs[devIOs.Count - 1].isInput = false;
						devIOs[devIOs.Count - 1].Value = readDouble();
					}
				}

				// The layout counts as changed when the count differs or when any unit, name, min,
				// max or direction differs at the same position.
				if (devIOs.Count != IOs.Count)
					bIOsChanged = true;
				if (!bIOsChanged)
				{
					for (int i = 0; i < devIOs.Count; i++)
					{
						bIOsChanged |= devIOs[i].unit != IOs[i].unit;
						bIOsChanged |= devIOs[i].name != IOs[i].name;
						bIOsChanged |= !compareDoubles(devIOs[i].min, IOs[i].min);
						bIOsChanged |= !compareDoubles(devIOs[i].max, IOs[i].max);
						bIOsChanged |= devIOs[i].isInput != IOs[i].isInput;
						if (bIOsChanged)
							break;
					}
				}

				if (bIOsChanged)
				{
					IOs = devIOs;
				}
				else
				{
					// With an unchanged layout, only output values are copied into the existing
					// objects, so references held by listeners see the new values.
					for (int i = 0; i < devIOs.Count; i++)
					{
						if (!devIOs[i].isInput)
							IOs[i].Value = devIOs[i].Value;
					}
				}
				updateOutputVariables(a_nTime);
			}
			catch (Exception)
			{
				closeUDP();
			}
		}

		private void closeUDP()
		{
			try
			{
				if (m_udp != null)
				{
					m_bConnected = false;
					m_udp.Close();
				}
			}
			catch { /*just for safety*/}
		}

		private CIOInfo readIOInfo()
		{
			return new CIOInfo()
			{
				name = readString(),
				unit = readString(),
				min = readDouble(),
				max = readDouble(),
				decimalPlaces = readByte()
			};
		}

		private void sendDouble(double a_fValue)
		{
			m_sendBuffer.AddRange(BitConverter.GetBytes(a_fValue));
		}

		private void sendByte(byte a_nValue)
		{
			m_sendBuffer.Add(a_nValue);
		}

		/// <summary>
		/// Acts only while connected, so repeated calls raise the events once.
		/// </summary>
		public void clearDeviceInfo()
		{
			if (m_bConnected)
			{
				IOs = new List<IIOInfo>();
				m_bConnected = false;
				serverTitle = "";
			}
		}

		/// <summary>
		/// Takes one byte from the front of m_receiveBuffer and receives more datagrams while it is
		/// empty, so a reply split over several datagrams is read across them.
		/// </summary>
		private byte readByte()
		{
			while (m_receiveBuffer.Count == 0)
			{
				if (m_bTerminate)
					break;

				if (!receive())
				{
					throw new Exception("Receive failed!");
				}
			}

			byte value = m_receiveBuffer[0];
			m_receiveBuffer.RemoveAt(0);
			return value;
		}

		private ushort readInt16()
		{
			// Little-endian, low byte first, matching the server's sendInt16.
			return (ushort)(readByte() + (readByte() << 8));
		}

		private string readString()
		{
			// Length-prefixed UTF-8: an unsigned 16-bit byte count, then that many bytes.
			ushort len = readInt16();
			byte[] chars = new byte[len];
			for (int i = 0; i < len; i++)
			{
				chars[i] = readByte();
			}
			return Encoding.UTF8.GetString(chars);
		}

		private double readDouble()
		{
			byte[] bytes = new byte[8];
			for (int j = 0; j < 8; j++)
			{
				bytes[j] = readByte();
			}
			// Uses the machine's byte order through BitConverter, as the server does when it
			// writes.
			return BitConverter.ToDouble(bytes, 0);
		}

		private UdpClient m_udp;

		private List<byte> m_receiveBuffer = new List<byte>();
		private List<byte> m_sendBuffer = new List<byte>(128);

		private bool m_bSyncMode;
		private bool m_bTerminate;

		/// <summary>
		/// Waits in 100 ms steps and gives up once the counter passes 10, which takes 12 failed
		/// waits, about 1.2 s. On termination it returns true without data, so callers stop
		/// waiting.
		/// </summary>
		private bool receive()
		{
			IPEndPoint other = new IPEndPoint(IPAddress.Any, 0);
			IAsyncResult asyncResult = m_udp.BeginReceive(null, null);
			int nRetryCounter = 0;
			while (!asyncResult.AsyncWaitHandle.WaitOne(100))
			{
				if (m_bTerminate)
					return true;
				if (nRetryCounter > 10)
					return false;
				nRetryCounter++;
			}
			byte[] receiveBytes = m_udp.EndReceive(asyncResult, ref other);
			if (receiveBytes != null && receiveBytes.Length > 0)
				m_receiveBuffer.AddRange(receiveBytes);
			return true;
		}
	}
}
