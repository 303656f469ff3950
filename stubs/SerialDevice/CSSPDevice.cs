// Stand-in for an SSP device: answers SSP frames from its own memory of values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.CommunicationDatabase.SSP;

namespace SerialDevice
{
	/// <summary>
	/// An SSP device. Its values are kept under the command bytes that address them. A read (command
	/// type 1) answers the value; a write (2) or write with execute (3) stores the data that follows
	/// the longest known address. Frames with a wrong length or CRC, or for another device, get no
	/// answer; an unknown address gets an error answer (command byte 0, status "unknown command").
	/// It holds the items that the SSP device files shipped beside it (*_SSP.xml in its folder and
	/// below) name, zero until written.
	/// </summary>
	public class CSSPDevice
	{
		private readonly Dictionary<string, byte[]> m_values = new Dictionary<string, byte[]>();

		public ushort deviceType { get; set; } = 0x1234;
		public int serialNumber { get; set; } = 4711;
		public int frameCount { get; private set; }

		public CSSPDevice()
		{
			// The communication settings SSP 5 reads after connecting: timeout, busy retries,
			// command distance, max. baud, busy wait, version.
			setInt32(new byte[] { 215, 0 }, 1500);
			setInt32(new byte[] { 215, 1 }, 3);
			setInt32(new byte[] { 215, 2 }, 0);
			setInt32(new byte[] { 215, 3 }, 9600);
			setInt32(new byte[] { 215, 4 }, 100);
			setInt32(new byte[] { 215, 5 }, 5);
			setInt32(new byte[] { 212 }, serialNumber);
			setInt32(new byte[] { 210 }, 9600);

			foreach (string strFile in Directory.GetFiles(Path.GetDirectoryName(typeof(CSSPDevice).Assembly.Location), "*_SSP.xml", SearchOption.AllDirectories))
			{
				CCELSSPCommunicationDatabaseManager database = new CCELSSPCommunicationDatabaseManager();
				database.loadXML(strFile);
				foreach (var command in database.commandsDict.Values.Where(c => c.isReadable))
					setValue(command.readCommand.command, new byte[command.Struct.size.totalBytes]);
			}
		}

		public void setValue(byte[] a_address, byte[] a_value)
		{
			lock (m_values)
				m_values[key(a_address)] = a_value;
		}

		public byte[] getValue(byte[] a_address)
		{
			lock (m_values)
			{
				byte[] value;
				return m_values.TryGetValue(key(a_address), out value) ? value : null;
			}
		}

		private void setInt32(byte[] a_address, int a_nValue)
		{
			setValue(a_address, new byte[] { (byte)(a_nValue >> 24), (byte)(a_nValue >> 16), (byte)(a_nValue >> 8), (byte)a_nValue });
		}

		private static string key(IEnumerable<byte> a_address)
		{
			return BitConverter.ToString(a_address.ToArray());
		}

		public byte[] answer(byte[] a_frame)
		{
			if (a_frame.Length < 10 || a_frame[6] != a_frame.Length - 7 || crc(a_frame, a_frame.Length - 2) != (a_frame[a_frame.Length - 2] | (a_frame[a_frame.Length - 1] << 8)))
				return null;
			ushort nType = (ushort)((a_frame[0] << 8) | a_frame[1]);
			int nSerial = (a_frame[2] << 24) | (a_frame[3] << 16) | (a_frame[4] << 8) | a_frame[5];
			if (nType != 0 && nType != 0xFFFF && nType != deviceType)
				return null;
			if (nSerial != -1 && nSerial != serialNumber)
				return null;
			frameCount++;

			byte nCommand = a_frame[7];
			byte[] body = a_frame.Skip(8).Take(a_frame.Length - 10).ToArray();
			byte[] data = null;
			lock (m_values)
			{
				if (nCommand == 1)
				{
					byte[] value;
					if (m_values.TryGetValue(key(body), out value))
						data = new byte[] { 1, body[0] }.Concat(value).ToArray();
				}
				else if (nCommand == 2 || nCommand == 3)
				{
					for (int nLength = body.Length; nLength > 0 && data == null; nLength--)
					{
						string strKey = key(body.Take(nLength));
						if (m_values.ContainsKey(strKey))
						{
							m_values[strKey] = body.Skip(nLength).ToArray();
							data = new byte[] { nCommand, body[0] };
						}
					}
				}
			}
			if (data == null)
				data = new byte[] { 0, 1 };

			// The answer carries the device type asked for (any type for a broadcast) and its own
			// serial number.
			byte[] answer = new byte[7 + data.Length + 2];
			ushort nAnswerType = (nType == 0xFFFF) ? deviceType : nType;
			answer[0] = (byte)(nAnswerType >> 8);
			answer[1] = (byte)nAnswerType;
			answer[2] = (byte)(serialNumber >> 24);
			answer[3] = (byte)(serialNumber >> 16);
			answer[4] = (byte)(serialNumber >> 8);
			answer[5] = (byte)serialNumber;
			answer[6] = (byte)(answer.Length - 7);
			data.CopyTo(answer, 7);
			ushort nCrc = crc(answer, answer.Length - 2);
			answer[answer.Length - 2] = (byte)nCrc;
			answer[answer.Length - 1] = (byte)(nCrc >> 8);
			return answer;
		}

		/// <summary>
		/// CRC-16 with polynomial 0xA001 (reflected), starting at 0xFFFF.
		/// </summary>
		private static ushort crc(byte[] a_bytes, int a_nLength)
		{
			ushort nCrc = 0xFFFF;
			for (int i = 0; i < a_nLength; i++)
			{
				nCrc ^= a_bytes[i];
				for (int nBit = 0; nBit < 8; nBit++)
					nCrc = (ushort)(((nCrc & 1) != 0) ? ((nCrc >> 1) ^ 0xA001) : (nCrc >> 1));
			}
			return nCrc;
		}
	}

	/// <summary>
	/// A line to the SSP device of this process, created by a serial comm provider.
	/// </summary>
	public class CSSPDeviceConnection : CDeviceLink
	{
		public static CSSPDevice device { get; set; } = new CSSPDevice();

		public CSSPDeviceConnection(ISerialProtocol a_protocol) : base(a_protocol)
		{
		}

		protected override byte[] answer(byte[] a_frame)
		{
			return device.answer(a_frame);
		}
	}
}
