using System.Linq;

namespace IXRIRIO.BasicSerialComm
{
	/// <summary>
	/// Base for serial links: open and close are guarded by isOpen under a lock, and a baud change
	/// may reopen the link.
	/// </summary>
	public abstract class CSerialConnection
	{
		protected ISerialProtocol m_SerialProtocol;
		private bool m_bBaudChangedRequiresReopen;

		/// <summary>
		///   This method will open the desired Serial connection.
		///   Its implementation is specific for each platform.
		/// </summary>
		protected abstract void openConnectionInternal();

		/// <summary>
		///   This method will close the desired serial connection.
		///   Its implementation is specific for each platform.
		/// </summary>
		protected abstract void closeConnectionInternal();

		/// <summary>
		///   This method defines the timeout (in miliseconds) for reading data from a serial port.
		/// </summary>
		/// <param name = "a_nTimeout">The timeout value for the next read.</param>
		public abstract void setTimeout(int a_nTimeout);

		/// <summary>
		///   This method clears the receive and send buffers of the connection.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the clearing of buffers is successful - irrespective of if they were actually filled or empty.
		///   <c>false</c> if the operation fails.
		/// </returns>
		public abstract bool clearCommunication();


		/// <summary>
		///   This method sends data at a specified baud rate with specified parameters.
		///   It is assumed the serial connection is already opened. Otherwise the operation will fail.
		/// </summary>
		/// <param name = "a_nData">The byte array containing data to be sent.</param>
		/// <returns>
		///   <c>true</c> if the operation is successful.
		///   <c>false</c> if the operation fails.
		/// </returns>
		public abstract bool sendData(byte[] a_nData);

		/// <summary>
		///   This method receives data at a specified baud rate with specified parameters.
		///   It is assumed the serial connection is already opened. Otherwise the operation will fail.
		/// </summary>
		/// <param name = "a_nArray">The byte array containing the received data.</param>
		/// <param name = "a_nCount">The number of bytes that must be received.</param>
		/// <returns>
		///   <c>true</c> if the operation is successful.
		///   <c>false</c> if the operation fails.
		/// </returns>		
		public abstract bool receiveData(byte[] a_nArray, uint a_nCount);

		protected CSerialConnection(ISerialProtocol a_SerialProtocol, bool a_bBaudChangedRequiresReopen = true)
		{
			m_SerialProtocol = a_SerialProtocol;
			if (m_SerialProtocol != null)
			{
				m_SerialProtocol.baudChanged += (s, e) =>
				{
					// The reopen does not take the lock used by openConnection and
					// closeConnection.
					if (m_bBaudChangedRequiresReopen && isOpen)
					{
						// isOpen is false while reopening; if opening throws it stays false.
						isOpen = false;
						closeConnectionInternal();
						openConnectionInternal();
						isOpen = true;
					}

					// Called on every baud change, whether or not a reopen happened.
					onBaudChanged();
				};
			}

			m_bBaudChangedRequiresReopen = a_bBaudChangedRequiresReopen;
		}

		protected virtual void onBaudChanged()
		{
		}

		public void openConnection()
		{
			lock (this)
			{
				// Opening an open link does nothing.
				if (isOpen)
					return;

				openConnectionInternal();
				isOpen = true;
			}
		}

		public void closeConnection()
		{
			lock (this)
			{
				// Closing a closed link does nothing.
				if (!isOpen)
					return;

				closeConnectionInternal();
				isOpen = false;
			}
		}

		public bool isOpen { get; private set; }
		public virtual int timeoutDelay { get { return 0; } }
		public virtual double getEffectiveBaud() { return m_SerialProtocol.baud; }
		public virtual bool isReopenRequired { get { return true; } }
	}
}
