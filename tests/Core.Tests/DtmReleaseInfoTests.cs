using System.Linq;
using System.Xml.Linq;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;

namespace Core.Tests
{
    // DTM information, the user-dependent function menu and release, driven by the frame stand-in.
    public class DtmReleaseInfoTests
    {
        private const string ProgId = "ZALVAREN.EddDtmSuite.Dtm";
        private readonly Frame frame = new Frame();

        private IDtm Start(string userLevel = "planningEngineer")
        {
            return frame.StartNew(ProgId, "dtm1", "98", "10061", "10061", userLevel, 1033);
        }

        private static string Enabled(IDtm dtm, int functionId)
        {
            // Looks for the function id anywhere in the engineering function list and returns the
            // enabled attribute of its Status child; Single fails the test unless exactly one
            // match exists.
            XElement function = XDocument.Parse(dtm.GetFunctions(Frame.OperationPhaseXml("engineering"))).Descendants()
                .Single(e => (string)e.Attribute("functionId") == functionId.ToString());
            return (string)function.Elements().Single(e => e.Name.LocalName == "Status").Attribute("enabled");
        }

        [Fact]
        public void InformationNamesTheDeviceTypeFromTypeInfo()
        {
            string info = ((IDtmInformation)Start()).GetInformation();

            Assert.Contains("<fdt:VersionInformation name=\"Level sensor 61\" vendor=\"ZALVAREN\"", info);
            Assert.Contains("deviceTypeId=\"10061\"", info);
        }

        // In synchronized mode (dtm.ini's default) offline parameterisation is offered only while no device is connected.
        [Fact]
        public void OfflineParameterisationIsOfferedOnlyWhileNoDeviceIsConnected()
        {
            IDtm dtm = Start();
            Assert.Equal("1", Enabled(dtm, 1));
            // Connecting to the bus alone, without any upload, turns function 1 off.
            Assert.True(frame.Connect(dtm, DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine("TestData", "plics10061.xml"))));
            Assert.Equal("0", Enabled(dtm, 1));
        }

        [Fact]
        public void ConfigurationIsEnabledForTheObserverButNotForThePlanningEngineer()
        {
            // Two separate instances, one per user level: function 5 is enabled for the observer
            // but not for the planning engineer.
            Assert.Equal("1", Enabled(Start("observer"), 5));
            Assert.Equal("0", Enabled(Start("planningEngineer"), 5));
        }

        [Fact]
        public void PrepareToReleaseTellsTheFrame()
        {
            Assert.True(Start().PrepareToRelease());
            // PrepareToRelease answers true and also tells the frame through an
            // OnPreparedToRelease event.
            Assert.Contains("OnPreparedToRelease dtm1", frame.Events);
        }
    }
}
