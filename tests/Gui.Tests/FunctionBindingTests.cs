/*
 * Checks how DtmFunctions picks the control that opens a function, using a Settings.xml written to
 * a temporary DTM folder. Each call to functionsFor rewrites that file and builds a new
 * DtmFunctions for one frame name. The two frames in the test therefore see the same settings and
 * differ only in the frame they announce.
 */
using System.IO;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using static ZALVAREN.EddDtmSuite.Runtime.FdtInterface.DtmFunctions;

namespace Gui.Tests
{
    public class FunctionBindingTests
    {
        /// <summary>
        /// Function 1 names an Assembly and function 19 does not. NetFrame is listed under DotNet
        /// and PracticeFrame under CPP, and these two differences split the expectations below.
        /// </summary>
        const string Settings =
            "<Settings><GuiWrapper default=\"DotNet\">" +
            "<CPP><Frame name=\"PracticeFrame\"/></CPP>" +
            "<DotNet WrapperClassId=\"{W}\" WrapperProgId=\"Dtm.Wrapper\" SmallWrapperClassId=\"{S}\" SmallWrapperProgId=\"Dtm.SmallWrapper\"><Frame name=\"NetFrame\"/></DotNet>" +
            "</GuiWrapper><FunctionIds>" +
            "<FunctionId Id=\"1\" ProgId=\"Dtm.MainView\" ClassId=\"{1}\" Assembly=\"Dtm.Gui\"/>" +
            "<FunctionId Id=\"19\" ProgId=\"Dtm.About\" ClassId=\"{19}\"/>" +
            "</FunctionIds></Settings>";

        static DtmFunctions functionsFor(string frameName)
        {
            string dir = Path.Combine(Path.GetTempPath(), "GuiTestsDtm");
            Directory.CreateDirectory(Path.Combine(dir, "xml"));
            // The file is written on every call, so it is already in place under DtmPath\xml
            // before DtmFunctions is constructed.
            File.WriteAllText(Path.Combine(dir, "xml", "Settings.xml"), Settings);
            return new DtmFunctions(new DtmContext { DtmPath = dir, FrameName = frameName }, null);
        }

        // The frame asks which control opens a function: .NET frames get the wrapper for functions
        // built in an assembly, a frame listed as CPP gets each function's own control; the
        // service login always uses the small wrapper.
        [Fact]
        public void ControlOfAFunctionDependsOnTheFrame()
        {
            DtmFunctions net = functionsFor("NetFrame");
            Assert.Equal("Dtm.Wrapper", net.GetFunctionForId((int)FunctionID.fdtOfflineParameterize).ProgId);
            // Function 19 has no Assembly, so even the .NET frame gets that function's own ProgId
            // rather than the wrapper.
            Assert.Equal("Dtm.About", net.GetFunctionForId((int)FunctionID.zalvarenAbout).ProgId);
            Assert.Equal("Dtm.SmallWrapper", net.GetFunctionForId((int)FunctionID.zalvarenServiceLogin).ProgId);

            DtmFunctions practice = functionsFor("PracticeFrame");
            Assert.Equal("Dtm.MainView", practice.GetFunctionForId((int)FunctionID.fdtOfflineParameterize).ProgId);
            Assert.Equal("{1}", practice.GetFunctionForId((int)FunctionID.fdtOfflineParameterize).ClassId);
        }
    }
}
