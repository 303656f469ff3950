namespace IXRIRIO.CommunicationUtils.Exceptions
{
	public class CAlreadyInUseException : CGetLastErrorException
	{
		public CAlreadyInUseException(object a_source)
			: base(a_source, "The connection is already in use.")
		{
		}
	}

	public class CConnectionLostException : CGetLastErrorException
	{
		public CConnectionLostException(object a_source)
			: base(a_source, "The connection was lost.")
		{
		}
	}

	public class CIllegalPortException : CGetLastErrorException
	{
		public CIllegalPortException(object a_source)
			: base(a_source, "The port is not valid.")
		{
		}
	}

	public class CNoAnswerException : CGetLastErrorException
	{
		public CNoAnswerException(object a_source)
			: base(a_source, "The other side does not answer.")
		{
		}
	}

	public class CNotConnectedException : CGetLastErrorException
	{
		public CNotConnectedException(object a_source)
			: base(a_source, "There is no connection.")
		{
		}
	}

	public class CNotEnoughDataException : CGetLastErrorException
	{
		public CNotEnoughDataException(object a_source)
			: base(a_source, "Not enough data was received.")
		{
		}
	}

	public class CStreamAlreadyOpenException : CGetLastErrorException
	{
		public CStreamAlreadyOpenException(object a_source)
			: base(a_source, "The stream is already open.")
		{
		}
	}

	public class CStreamNotOpenException : CGetLastErrorException
	{
		public CStreamNotOpenException(object a_source)
			: base(a_source, "The stream is not open.")
		{
		}
	}

	public class CTimeoutException : CGetLastErrorException
	{
		public CTimeoutException(object a_source)
			: base(a_source, "No answer within the timeout.")
		{
		}
	}
}
