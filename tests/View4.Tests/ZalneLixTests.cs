using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.ZalneLix;
using Xunit;

namespace View4.Tests
{
    public class ZalneLixTests
    {
        [Fact]
        public void readWhileLinkClosed_marksEachParameterWithErrorAndTimeStamp()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CZalneLix zalneLix = new CZalneLix();
            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>
            {
                new CReadWriteParameter() { id = "XCONFIG|1" },
                new CReadWriteParameter() { id = "XCONFIG|2" }
            };

            zalneLix.readParametersFromDevice(parameters, false, null);

            Assert.All(parameters, p => Assert.Equal(RWParameterErrorEnum.OTHER_ERROR, p.error.errorEnum));
            Assert.All(parameters, p => Assert.NotEqual(0, p.timeStamp));
        }
    }
}
