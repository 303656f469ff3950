// Stand-in for a Renrozo device: answers request telegrams from its own memory of command data.
using System.Collections.Generic;
using System.Linq;

namespace SerialDevice
{
	/// <summary>
	/// A request telegram (start, length twice, start, DA, SA, command id, data, byte sum, stop)
	/// with data stores the data under the command id and is acknowledged with the single byte 0x90;
	/// one without data is answered with a telegram holding the stored data (DA 0x80, SA 0x00).
	/// Telegrams with a wrong frame or sum, or for a command with nothing stored, get no answer.
	/// </summary>
	public class CRenrozoDevice
	{
		private const byte START = 0x68;
		private const byte STOP = 0x16;
		private readonly Dictionary<byte, byte[]> m_commandData = new Dictionary<byte, byte[]>();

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

		public byte[] answer(byte[] a_telegram)
		{
			if (a_telegram.Length < 9 || a_telegram[0] != START || a_telegram[3] != START || a_telegram[1] != a_telegram[2]
				|| a_telegram.Length != a_telegram[1] + 9 || a_telegram[a_telegram.Length - 1] != STOP)
				return null;
			byte nSum = 0;
			for (int i = 4; i < a_telegram.Length - 2; i++)
				nSum += a_telegram[i];
			if (nSum != a_telegram[a_telegram.Length - 2])
				return null;

			byte nCommand = a_telegram[6];
			byte[] data = a_telegram.Skip(7).Take(a_telegram[1]).ToArray();
			if (data.Length > 0)
			{
				setCommandData(nCommand, data);
				return new byte[] { 0x90 };
			}

			byte[] stored = getCommandData(nCommand);
			if (stored == null)
				return null;
			List<byte> reply = new List<byte>() { START, (byte)stored.Length, (byte)stored.Length, START, 0x80, 0x00, nCommand };
			reply.AddRange(stored);
			byte nReplySum = 0;
			for (int i = 4; i < reply.Count; i++)
				nReplySum += reply[i];
			reply.Add(nReplySum);
			reply.Add(STOP);
			return reply.ToArray();
		}
	}
}
