using System;
using System.IO;
using Jigfdt.Fdt100;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;

namespace Core.Tests
{
    public class DtmStartTests
    {
        // Init(progId) gives the install folder (the DTM's data next to its assembly) and the device
        // family from the TypeInfo file that lists the ProgId; Environment refuses a ProgId without one.
        [Fact]
        public void ProgIdGivesInstallFolderAndFamilyUnknownOnesNone()
        {
            VendorSpecifics.Installation installation = new VendorSpecifics.Installation("ZALVAREN.EddDtmSuite.Dtm");

            Assert.True(File.Exists(Path.Combine(installation.InstallPath, "xml", "TypeInfo_PulsG2.xml")));
            Assert.Equal("PulsG2", new VendorSpecifics.ProgId("zalvaren.edddtmsuite.dtm").FamilyName);
            Assert.Equal("", new VendorSpecifics.ProgId("ZALVAREN.Unknown").FamilyName);
        }

        // Every FDT method is gated by the DTM state: Environment only after Init or a load,
        // InitNew only on a new instance with its environment, Config only after InitNew/load.
        [Fact]
        public void MethodsCalledInTheWrongStateAreRefused()
        {
            Assert.True(FdtMethodCallCheck.CheckFdtState((int)eIDtm.Environment, FdtTypes.FdtStates.new_created));
            Assert.False(FdtMethodCallCheck.CheckFdtState((int)eIDtm.Environment, FdtTypes.FdtStates.up));
            Assert.True(FdtMethodCallCheck.CheckFdtState((int)eIDtm.InitNew, FdtTypes.FdtStates.new_enabled));
            Assert.False(FdtMethodCallCheck.CheckFdtState((int)eIDtm.InitNew, FdtTypes.FdtStates.running));
            Assert.False(FdtMethodCallCheck.CheckFdtState((int)eIDtm.Config, FdtTypes.FdtStates.new_enabled));
            Assert.True(FdtMethodCallCheck.CheckFdtState((int)eIDtm.Config, FdtTypes.FdtStates.running));
            Assert.False(FdtMethodCallCheck.CheckFdtState((int)eIDtm.SetCommunication, FdtTypes.FdtStates.running));
        }
    }
}
