using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using Xunit;

namespace View4.Tests
{
	public class BaseInterfacesAndTypesTests
	{
		[Fact]
		public void errorTextShowsOnlyWhatTheErrorCodeAllows()
		{
			CReadWriteParameter parameter = new CReadWriteParameter { id = "P1" };
			Assert.Equal("", parameter.getErrorText());
			Assert.False(parameter.error.hasError);

			parameter.error = new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = "checksum" };
			Assert.Equal("checksum", parameter.getErrorText());

			parameter.error = new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.TIMEOUT, errorText = "checksum" };
			Assert.Equal("TIMEOUT", parameter.getErrorText());
			Assert.True(parameter.error.hasError);
		}

		[Fact]
		public void obsoleteErrorSettersKeepTheOtherPart()
		{
			CReadWriteParameter parameter = new CReadWriteParameter();
#pragma warning disable 618
			parameter.errorEnum = RWParameterErrorEnum.OTHER_ERROR;
			parameter.errorText = "no answer";
			parameter.errorEnum = RWParameterErrorEnum.BUSY;
			parameter.errorEnum = RWParameterErrorEnum.OTHER_ERROR;
#pragma warning restore 618

			Assert.Equal("no answer", parameter.getErrorText());
		}

		[Fact]
		public void processedEventFiresOnlyOnNewTimeStamp()
		{
			CNotifyReadWriteParameter parameter = new CNotifyReadWriteParameter();
			int nProcessed = 0;
			parameter.parameterProcessedEvent += (s, e) => nProcessed++;

			parameter.timeStamp = 5;
			parameter.timeStamp = 5;
			parameter.timeStamp = 6;

			Assert.Equal(2, nProcessed);
			Assert.Equal(6, parameter.timeStamp);
		}

		[Fact]
		public void connectionsSortByConnectionString()
		{
			List<CConnectionInfo> connections = new List<CConnectionInfo> { new CConnectionInfo("COM3", "A"), new CConnectionInfo("COM1", "Z") };
			connections.Sort();

			Assert.Equal(new[] { "COM1(Z)", "COM3(A)" }, connections.Select(c => c.ToString()));
		}
	}
}
