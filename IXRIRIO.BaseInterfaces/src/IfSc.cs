namespace IXRIRIO.BaseInterfaces
{
	/// <summary>
	/// A byte connection (sc): the transport under a framer, e.g. a TCP socket (CScTCP).
	/// </summary>
	public interface IfSc
	{
		bool isConnected { get; }

		/// <summary>
		/// True for the server side of the connection
		/// </summary>
		bool isServer { get; }

		void close();

		/// <summary>
		/// Reads up to a_nCount bytes within a_nTimeout ms. With a_bMustHaveSize, null unless all came.
		/// </summary>
		byte[] readBytes(int a_nCount, bool a_bMustHaveSize, int a_nTimeout);

		/// <summary>
		/// As readBytes, but the bytes stay in the connection for the next read.
		/// </summary>
		byte[] peekBytes(int a_nCount, bool a_bMustHaveSize, int a_nTimeout, bool a_bThrowExceptions);

		void writeBytes(byte[] a_Buffer);
	}
}
