namespace IXRIRIO.BaseInterfaces
{
	/// <summary>
	/// A stream based connection (sbc): named values are written into the output buffer of a
	/// stream, sent as one frame by writeBuffer and read back in the same order on the other side.
	/// </summary>
	public interface IfSbc
	{
		bool isConnected { get; }

		bool isServer { get; }

		/// <summary>
		/// Sends a ping frame; false if nothing could be sent
		/// </summary>
		bool ping();

		/// <summary>
		/// Answers a ping; false if nothing could be sent
		/// </summary>
		bool pong();

		void openStream(int a_nStream, bool a_bSendAck, int a_nAckBufferSize, int a_nPriority);

		void closeStream(int a_nStream);

		void closeAll();

		/// <summary>
		/// Signs every frame of the stream with this secret; frames without a matching signature are dropped.
		/// </summary>
		void setSharedSecrect(int a_nStream, string a_strSharedSecret);

		void writeBYTEToOutputBuffer(int a_nStream, byte a_nByte, string a_strDesc);

		void writeInt16ToOutputBuffer(int a_nStream, short a_nInt16, string a_strDesc);

		void writeInt32ToOutputBuffer(int a_nStream, int a_nInt32, string a_strDesc);

		void writeStringToOutputBuffer(int a_nStream, string a_strString, string a_strDesc);

		void writeBYTEArrayToOutputBuffer(int a_nStream, byte[] a_nBytes, string a_strDesc);

		void writeInt16ArrayToOutputBuffer(int a_nStream, short[] a_nInt16s, string a_strDesc);

		void writeInt32ArrayToOutputBuffer(int a_nStream, int[] a_nInt32s, string a_strDesc);

		void writeStringArrayToOutputBuffer(int a_nStream, string[] a_strStrings, string a_strDesc);

		void clearWriteBuffer(int a_nStream);

		void writeBuffer(int a_nStream);

		bool isDataAvailable(int a_nStream, int a_nTimeout);

		byte readBYTEFromInputBuffer(int a_nStream, string a_strDesc);

		short readInt16FromInputBuffer(int a_nStream, string a_strDesc);

		int readInt32FromInputBuffer(int a_nStream, string a_strDesc);

		string readStringFromInputBuffer(int a_nStream, string a_strDesc);

		byte[] readBYTEArrayFromInputBuffer(int a_nStream, string a_strDesc);

		short[] readInt16ArrayFromInputBuffer(int a_nStream, string a_strDesc);

		int[] readInt32ArrayFromInputBuffer(int a_nStream, string a_strDesc);

		string[] readStringArrayFromInputBuffer(int a_nStream, string a_strDesc);

		void dropCurrentBlockInInputBuffer(int a_nStream);
	}
}
