using System;

namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Base class for commands that are accessed via a network.
	/// </summary>
	class CTCPCommand
	{
		/// <summary>
		/// TCP connection to read and write data.
		/// </summary>
		protected CTCPConnectionThread m_tcpConnection;


		/// <summary>
		/// Sets the connection to read and write data.
		/// </summary>
		/// <param name="a_TCPConnection">TCP connection to read and write data.</param>
		internal void setTCPConnection(CTCPConnectionThread a_TCPConnection)
		{
			// Must be called before execute, because every command reads and writes through this
			// connection.
			this.m_tcpConnection = a_TCPConnection;
		}


		/// <summary>
		/// Virtual method to execute this command.
		/// </summary>
		virtual internal void execute()
		{
			// Each concrete command overrides this; calling the base version always throws.
			throw new NotImplementedException();
		}
	}
}
