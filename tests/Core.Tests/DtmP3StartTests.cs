using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;

namespace Core.Tests
{
    // A P3 device type of the install data (Puls, device number 162 > 150) starts like the P2 ones.
    public class DtmP3StartTests
    {
        [Fact]
        public void P3DeviceTypeStartsAndNamesItselfInItsParameters()
        {
            IDtm dtm = new Frame().StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);

            Assert.Contains("Level sensor 162", ((IDtmParameter)dtm).GetParameters(""));
        }
    }
}
