using IXRIRIO.View4.TrendViewerAddOn;
using Xunit;

namespace View4.Tests
{
    public class TrendViewerAddOnTests
    {
        [Fact]
        public void loggingData_recordsEachSampledValue_andAnErrorAsGap()
        {
            CLoggingDataCore data = new CLoggingDataCore();
            CTestTreeItem parameter = new CTestTreeItem();
            int nUpdates = 0;
            data.dataUpdatedEvent += (sender, e) => nUpdates++;

            parameter.doubleValue = 12.5;
            data.addSample(0.0, parameter);
            parameter.errorMessage = "timeout";
            data.addSample(1.0, parameter);
            parameter.errorMessage = null;
            parameter.doubleValue = 13.0;
            data.addSample(2.5, parameter);

            Assert.Equal(3, data.graphPoints.Count);
            Assert.Equal(new[] { 0.0, 1.0, 2.5 }, new[] { data.graphPoints[0].x, data.graphPoints[1].x, data.graphPoints[2].x });
            Assert.Equal(12.5, data.graphPoints[0].y);
            Assert.False(data.graphPoints[1].isVisible);
            Assert.Equal(13.0, data.graphPoints[2].y);
            Assert.True(data.graphPoints[2].isVisible);
            Assert.Equal(3, nUpdates);
        }

        [Fact]
        public void loggingData_withOptimization_keepsOnlyTheEndsOfAConstantStretch()
        {
            CLoggingDataCore data = new CLoggingDataCore { isOptimizationEnabled = true };
            CTestTreeItem parameter = new CTestTreeItem { doubleValue = 5 };
            for (int i = 0; i < 4; i++)
            {
                data.addSample(i, parameter);
            }
            parameter.doubleValue = 6;
            data.addSample(4, parameter);

            Assert.Equal(new[] { 0.0, 3.0, 4.0 }, new[] { data.graphPoints[0].x, data.graphPoints[1].x, data.graphPoints[2].x });
            Assert.Equal(3, data.graphPoints.Count);
            Assert.Equal(6.0, data.graphPoints[2].y);
        }
    }
}
