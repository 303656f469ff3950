/*
 * Binds one stream number to a replaceable IfSbc instance and forwards each typed write, read and
 * stream-control call to it, always passing that stream number. Calls run under a lock on the
 * wrapper. When no instance is set, writes and control calls do nothing, and reads return zero,
 * false, an empty string or an empty array. readBuffer polls for incoming data and throws when
 * none arrives. closeAll closes the instance and detaches it, so every later call takes the
 * default path until sbc is assigned again.
 */
using System;

namespace IXRIRIO.CommunicationTools
{
	public class CSbcWrapper
	{
		//---------------------------------------------------------------------
		private int m_nStream;
		/// <summary>
		/// May be null: it is set through sbc and cleared by closeAll. Each use reads it under
		/// lock(this).
		/// </summary>
		private IXRIRIO.BaseInterfaces.IfSbc m_pIfSbc; 
		
		//---------------------------------------------------------------------
		public CSbcWrapper( int a_nStream)
		:base()
		{
			this.m_nStream = a_nStream;
		}

		//---------------------------------------------------------------------
		public IXRIRIO.BaseInterfaces.IfSbc sbc
		{
			set 
			{
				// Locking the setter means a swap cannot happen between another method's null
				// check and its call, so both use the same instance.
				lock(this) { m_pIfSbc = value; }
			} 
			
			// Read without the lock, so a caller can get an instance that closeAll detaches right
			// afterwards.
			get  
			{ 
				return m_pIfSbc; 
			}
		}
	
		virtual public void writeBYTEToSendBuffer(byte a_nByte, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.writeBYTEToOutputBuffer(m_nStream, a_nByte, a_strDes);
				}
			}
		}

		/// <summary>
		/// A bool goes out as byte 1 or 0. readBOOLFromInputBuffer treats any nonzero byte as true,
		/// so an incoming 2 reads as true.
		/// </summary>
		virtual public void writeBOOLToSendBuffer(bool a_bBool, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					if (a_bBool)
						m_pIfSbc.writeBYTEToOutputBuffer(m_nStream, 1, a_strDes);
					else
						m_pIfSbc.writeBYTEToOutputBuffer(m_nStream, 0, a_strDes);
				}
			}
		}

		virtual public void writeInt16ToSendBuffer(System.Int16 a_nInt16, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.writeInt16ToOutputBuffer(m_nStream, a_nInt16, a_strDes);
				}
			}
		}

		virtual public void writeInt32ToSendBuffer(System.Int32 a_nInt32, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.writeInt32ToOutputBuffer(m_nStream, a_nInt32, a_strDes);
				}
			}
		}

		virtual public void writeStringToSendBuffer(string a_str, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null) 
				{
					m_pIfSbc.writeStringToOutputBuffer(m_nStream, a_str, a_strDes);
				}
			}
		}

		virtual public void writeBYTEArrayToSendBuffer(byte[] a_pArray, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.writeBYTEArrayToOutputBuffer(m_nStream, a_pArray, a_strDes);
				}
			}
		}

		virtual public void writeInt16ArrayToSendBuffer(System.Int16[] a_pArray, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.writeInt16ArrayToOutputBuffer(m_nStream, a_pArray, a_strDes);
				}
			}
		}

		virtual public void writeInt32ArrayToSendBuffer(System.Int32[] a_pArray, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.writeInt32ArrayToOutputBuffer(m_nStream, a_pArray, a_strDes);
				}
			}
		}

		virtual public void writeStringArrayToSendBuffer(string[] a_pArray, string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.writeStringArrayToOutputBuffer(m_nStream, a_pArray, a_strDes);
				}
			}
		}

		virtual public void writeBuffer()
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.writeBuffer(m_nStream);
				}
			}
		}

		/// <summary>
		/// With no instance set, this returns false at once instead of waiting a_nWaitTime.
		/// </summary>
		virtual public bool isDataAvailable(int a_nWaitTime)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return m_pIfSbc.isDataAvailable(m_nStream, a_nWaitTime);
				}
				return false;
			}
		}

		virtual public byte readBYTEFromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return m_pIfSbc.readBYTEFromInputBuffer(m_nStream, a_strDes);
				}
				return 0;
			}
		}

		virtual public bool readBOOLFromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return (m_pIfSbc.readBYTEFromInputBuffer(m_nStream, a_strDes) != 0);
				}
				return false;
			}
		}

		virtual public System.Int16 readInt16FromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return m_pIfSbc.readInt16FromInputBuffer(m_nStream, a_strDes);
				}
				return 0;
			}
		}

		virtual public System.Int32 readInt32FromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return m_pIfSbc.readInt32FromInputBuffer(m_nStream, a_strDes);
				}
				return 0;
			}
		}

		virtual public string readStringFromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null) 
				{
					return m_pIfSbc.readStringFromInputBuffer(m_nStream, a_strDes);
				}
				return "";
			}
		}

		virtual public byte[] readBYTEArrayFromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return m_pIfSbc.readBYTEArrayFromInputBuffer(m_nStream, a_strDes);
				}
				// Returns an empty array rather than null, so callers can iterate the result
				// without a null check.
				return new byte[0];
			}
		}

		virtual public System.Int16[] readInt16ArrayFromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return m_pIfSbc.readInt16ArrayFromInputBuffer(m_nStream, a_strDes);
				}
				return new System.Int16[0];
			}
		}

		virtual public int[] readInt32ArrayFromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return m_pIfSbc.readInt32ArrayFromInputBuffer(m_nStream, a_strDes);
				}
				return new int[0];
			}
		}

		virtual public string[] readStringArrayFromInputBuffer(string a_strDes)
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					return m_pIfSbc.readStringArrayFromInputBuffer(m_nStream, a_strDes);
				}
				return new string[0];
			}
		}

		virtual public void openStream(bool a_bSendAck, int a_nAckBufferSize, int a_nPriority)
		{
			lock(this)
			{
				if (m_pIfSbc != null) 
				{
					m_pIfSbc.openStream(m_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);
				}
			}
		}

		virtual public void closeStream()
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.closeStream(m_nStream);
				}
			}
		}

		virtual public void clearWriteBuffer() 
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.clearWriteBuffer(m_nStream);
				}
			}
		}

		/// <summary>
		/// Waits until data is available, the timeout elapses, or the instance reports itself
		/// disconnected. A timeout of zero or less skips the loop and goes straight to the failure
		/// handling.
		/// </summary>
		virtual public void readBuffer(int a_nTimeout)
		{
			DateTime time = DateTime.Now;
			bool bDataAvailable = false;

			// Elapsed time is measured from the start, so each pass costs up to the 250 passed to
			// isDataAvailable. The last pass can therefore end past the timeout.
			while (bDataAvailable==false && (a_nTimeout > (DateTime.Now - time).TotalMilliseconds) )
			{
				bDataAvailable = isDataAvailable(250);
				if (bDataAvailable==false)
				{
					lock(this)
					{
						// Breaks early on a reported disconnection instead of polling out the full
						// timeout. With no instance set, no break happens, and the loop repeats
						// until the timeout passes.
						if (m_pIfSbc != null && m_pIfSbc.isConnected == false) 
						{
							break;
						}
					}
				}
			}

			// When the instance is still connected, the instance is closed and CTimeoutException
			// is thrown. A disconnected or missing instance gives CConnectionLostException
			// instead.
			if (bDataAvailable == false)
			{
				lock(this)
				{
					if (m_pIfSbc != null && m_pIfSbc.isConnected) 
					{
						// This closes the instance but leaves m_pIfSbc assigned, unlike the
						// wrapper's closeAll.
						m_pIfSbc.closeAll();
						throw new IXRIRIO.CommunicationUtils.Exceptions.CTimeoutException(this);
					}
				}
				throw new IXRIRIO.CommunicationUtils.Exceptions.CConnectionLostException(this);
			}			
		}

		virtual public void dropCurrentBlock() 
		{
			lock(this)
			{
				if (m_pIfSbc != null)
				{
					m_pIfSbc.dropCurrentBlockInInputBuffer(m_nStream);
				}
			}
		}

		/// <summary>
		/// The first check skips the lock when nothing is set. The check is repeated inside the
		/// lock because closeAll may null the field in between.
		/// </summary>
		virtual public bool stillConnected()
		{
			if (m_pIfSbc == null) 
			{
				return false;
			}
			lock(this)
			{
				if (m_pIfSbc == null) 
				{
					return false;
				}
				return m_pIfSbc.isConnected;
			}
		}

		/// <summary>
		/// Uses the same double check as stillConnected. After the field is nulled, reads return
		/// defaults and writes are dropped.
		/// </summary>
		virtual public void closeAll()
		{
			if (m_pIfSbc != null)
			{
				lock(this)
				{
					if (m_pIfSbc != null)
					{
						m_pIfSbc.closeAll();
						m_pIfSbc = null;
					}
				}
			}
		}
	}
}
