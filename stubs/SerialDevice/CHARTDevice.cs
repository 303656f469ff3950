// Stand-in for a HART field device: answers HART master frames from its own command data.
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BasicSerialComm;

namespace SerialDevice
{
	/// <summary>
	/// A HART field device at one polling address and one long address. Command 0 answers its
	/// identity. Its items are reached by commands 128 and 129, whose request data starts with the
	/// item's address (object, index) and its size in bytes: 128 answers that many bytes of the item,
	/// zeros until it is written; 129 stores the bytes that follow and echoes the request. For any
	/// other command, a request with data stores the data under the command number and echoes it; a
	/// request without data answers what is stored. A command with nothing stored answers response
	/// code 64 (not implemented). Frames with a wrong check byte or for another address get no answer.
	/// </summary>
	public class CHARTDevice
	{
		private const byte READ_ITEM = 128;
		private const byte WRITE_ITEM = 129;

		private readonly Dictionary<byte, byte[]> m_commandData = new Dictionary<byte, byte[]>();
		private readonly Dictionary<int, byte[]> m_items = new Dictionary<int, byte[]>();

		public byte pollingAddress { get; set; } = 0;
		public ushort expandedDeviceType { get; set; } = 0x1A2B;
		public int deviceID { get; set; } = 0xC0DE01;
		public byte hartRevision { get; set; } = 7;
		public byte deviceRevision { get; set; } = 2;
		public int frameCount { get; private set; }

		public CHARTDevice()
		{
			// Command 20: the long tag, 32 characters.
			setCommandData(20, System.Text.Encoding.ASCII.GetBytes("STAND-IN DEVICE".PadRight(32)));
		}

		public void setCommandData(byte a_nCommand, byte[] a_data)
		{
			lock (m_commandData)
				m_commandData[a_nCommand] = a_data;
		}

		public byte[] getCommandData(byte a_nCommand)
		{
			lock (m_commandData)
			{
				byte[] data;
				return m_commandData.TryGetValue(a_nCommand, out data) ? data : null;
			}
		}

		private byte[] identity()
		{
			return new byte[] { 254, (byte)(expandedDeviceType >> 8), (byte)expandedDeviceType, 5, hartRevision, deviceRevision, 1, 0, 0,
				(byte)(deviceID >> 16), (byte)(deviceID >> 8), (byte)deviceID };
		}

		public byte[] answer(byte[] a_frame)
		{
			int nStart = 0;
			while (nStart < a_frame.Length && a_frame[nStart] == 0xFF)
				nStart++;
			if (a_frame.Length - nStart < 5)
				return null;
			byte[] frame = a_frame.Skip(nStart).ToArray();
			byte nCheck = 0;
			for (int i = 0; i < frame.Length - 1; i++)
				nCheck ^= frame[i];
			if (nCheck != frame[frame.Length - 1])
				return null;

			bool bLong = (frame[0] & 0x80) == 0x80;
			int nAddressLength = bLong ? 5 : 1;
			byte[] address = frame.Skip(1).Take(nAddressLength).ToArray();
			if (bLong)
			{
				if ((address[0] & 0x3F) != ((expandedDeviceType >> 8) & 0x3F) || address[1] != (byte)expandedDeviceType
					|| ((address[2] << 16) | (address[3] << 8) | address[4]) != deviceID)
					return null;
			}
			else if ((address[0] & 0x3F) != pollingAddress)
				return null;
			frameCount++;

			byte nCommand = frame[1 + nAddressLength];
			int nCount = frame[2 + nAddressLength];
			byte[] data = frame.Skip(3 + nAddressLength).Take(nCount).ToArray();

			byte nResponseCode = 0;
			byte[] reply;
			if (nCommand == 0)
				reply = identity();
			else if (nCommand == READ_ITEM && data.Length == 3)
			{
				reply = new byte[data[2]];
				lock (m_items)
				{
					byte[] value;
					if (m_items.TryGetValue((data[0] << 8) | data[1], out value))
						Array.Copy(value, reply, Math.Min(value.Length, reply.Length));
				}
			}
			else if (nCommand == WRITE_ITEM && data.Length >= 3 && data.Length == 3 + data[2])
			{
				lock (m_items)
					m_items[(data[0] << 8) | data[1]] = data.Skip(3).ToArray();
				reply = data;
			}
			else if (data.Length > 0)
			{
				setCommandData(nCommand, data);
				reply = data;
			}
			else
			{
				reply = getCommandData(nCommand);
				if (reply == null)
				{
					nResponseCode = 64;
					reply = new byte[0];
				}
			}

			List<byte> answer = new List<byte>() { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
			int nFrameStart = answer.Count;
			answer.Add((byte)(frame[0] | 0x04));
			answer.AddRange(address);
			answer.Add(nCommand);
			answer.Add((byte)(reply.Length + 2));
			answer.Add(nResponseCode);
			answer.Add(0);
			answer.AddRange(reply);
			byte nAnswerCheck = 0;
			for (int i = nFrameStart; i < answer.Count; i++)
				nAnswerCheck ^= answer[i];
			answer.Add(nAnswerCheck);
			return answer.ToArray();
		}
	}

	/// <summary>
	/// A line to the HART device of this process, created by a serial comm provider.
	/// </summary>
	public class CHARTDeviceConnection : CDeviceLink
	{
		public static CHARTDevice device { get; set; } = new CHARTDevice();

		public CHARTDeviceConnection(ISerialProtocol a_protocol) : base(a_protocol)
		{
		}

		protected override byte[] answer(byte[] a_frame)
		{
			return device.answer(a_frame);
		}
	}
}
