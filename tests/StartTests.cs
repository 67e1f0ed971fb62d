using Xunit;

namespace CADdyAddIn.Tests
{
    public class StartTests
    {
        [Fact]
        public void HostStartsAddInRunsCommandAndStopsIt()
        {
            using (TestHost host = new TestHost())
            {
                Assert.NotNull(CADdy.FrameManager);
                string output = host.Run("Event2D.CheckAreaAll", "Event2D.Unknown");
                Assert.Contains("warning: Bitte definieren Sie zuerst", output);
                Assert.Contains("unknown command: Event2D.ExcludeArea", output);
                Assert.Contains("unknown command: Event2D.Unknown", output);
            }
            Assert.Null(CADdy.FrameManager);
        }
    }
}
