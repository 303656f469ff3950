/*
 * Answers a client request for the latest update of a named group by reading the group name from
 * the input buffer and asking the connection's matching group for its update data. The result goes
 * to the send buffer. Error enums are narrowed to bytes and 64-bit time stamps are split into low
 * and high 32-bit arrays before sending.
 */
namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System;

	using IXRIRIO.BaseInterfacesAndTypes;


	/// <summary>
	/// Command to read the update of parameters in a group and send it to the client.
	/// </summary>
	class CGetGroupUpdateCommand : CTCPCommand
	{
		/// <summary>
		/// Read the update of the group and return it to the client.
		/// </summary>
		override internal void execute()
		{
			// read group
			string groupName = this.m_tcpConnection.sbc.readStringFromInputBuffer("groupName");
			this.m_tcpConnection.addLogLine("CGetGroupUpdateCommand groupName=" + groupName);


			// These stay null when the group name is not in the connection's dictionary, and the
			// reply is still written.
			string[] parameterIDs = null;
			string[] data = null;
			RWParameterErrorEnum[] errors = null;
			string[] errorTexts = null;
			Int64[] timeStamps = null;

			if (this.m_tcpConnection.groupsDict.ContainsKey(groupName))
			{
				this.m_tcpConnection.groupsDict[groupName].getUpdateGroupData(out parameterIDs, out data, out errors, out errorTexts, out timeStamps);
			}


			Byte[] errorbytes = null;
			if (errors != null)
			{
				// Each error enum value is cast to one byte for the wire.
				errorbytes = new Byte[errors.Length];
				for (int i = 0; i < errorbytes.Length; i++)
				{
					errorbytes[i] = (Byte)errors[i];
				}
			}


			Int32[] timeStampsLow = null;
			Int32[] timeStampsHigh = null;
			if (timeStamps != null)
			{
				timeStampsLow = new Int32[timeStamps.Length];
				timeStampsHigh = new Int32[timeStamps.Length];
				for (int i = 0; i < timeStamps.Length; i++)
				{
					// Takes the lower 32 bits, for example 0x0000000100000002 gives 2.
					timeStampsLow[i] = (Int32)(timeStamps[i] & 0xffffffff);
					// Takes the upper 32 bits, so the same example gives 1.
					timeStampsHigh[i] = (Int32)(timeStamps[i] >> 32);
				}
			}




            this.m_tcpConnection.addLogLine("CGetGroupUpdateCommand dataSend=" + (data != null).ToString(), 1);
            // Tells the reader whether the data array is present, since it is only written when
            // non-null.
            this.m_tcpConnection.sbc.writeBOOLToSendBuffer(data != null, "dataSend");
            this.m_tcpConnection.addLogLine("parameterIDs", parameterIDs);


            this.m_tcpConnection.sbc.writeStringArrayToSendBuffer(parameterIDs, "parameterIDs");
			if (data != null)
			{
				this.m_tcpConnection.addLogLine("data", data);
				this.m_tcpConnection.sbc.writeStringArrayToSendBuffer(data, "data");
			}
			// The error, error text and time stamp arrays are written whether or not data was
			// sent.
			this.m_tcpConnection.sbc.writeBYTEArrayToSendBuffer(errorbytes, "errorEnum");
			this.m_tcpConnection.addLogLineErrorArray("errorEnum", errorbytes);
			this.m_tcpConnection.sbc.writeStringArrayToSendBuffer(errorTexts, "errorText");
			this.m_tcpConnection.addLogLineStringArray("errorText", errorTexts);
			this.m_tcpConnection.addLogLineTimeStampArray("timeStamp", timeStampsLow, timeStampsHigh);
			this.m_tcpConnection.sbc.writeInt32ArrayToSendBuffer(timeStampsLow, "timeStampLow");
			this.m_tcpConnection.sbc.writeInt32ArrayToSendBuffer(timeStampsHigh, "timeStampHigh");



			this.m_tcpConnection.addLogLine("CGetGroupUpdateCommand end.");
		}
	}
}
