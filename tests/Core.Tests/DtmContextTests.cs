using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;

namespace Core.Tests
{
    public class DtmContextTests
    {
        // The GUI gets the context as the answer to "GetContext" and rebuilds it with DeSerialize;
        // the container is a live object and is attached again afterwards.
        [Fact]
        public void ContextTravelsToTheGuiAsXml()
        {
            // Fields, enums and the nested OnlineInfo and DtmVendor are all filled, so the round
            // trip covers each kind.
            DtmContext bo = new DtmContext();
            bo.DeviceTypeId = "170610";
            bo.FunctionNameSpace = "P3";
            bo.DtmPath = @"C:\Dtm";
            bo.DtmSystemTag = "tag1";
            bo.LanguageId = "1031";
            bo.DtmUser = DtmContext.DtmUsers.ServiceAndEngineeringTools;
            bo.ConnectionState = DtmContext.ConnectionStates.Online;
            bo.OnlineInfo.LockState = DtmContext.DeviceLockStates.SILLocked;
            bo.DtmVendor.ShortName = "ZALVAREN";
            bo.FdtContainer = new FakeFrame();

            DtmContext gui = DtmContext.DeSerialize(bo.Serialize());

            Assert.Equal("170610", gui.DeviceTypeId);
            Assert.Equal("P3", gui.FunctionNameSpace);
            Assert.Equal("tag1", gui.DtmSystemTag);
            Assert.Equal("1031", gui.LanguageId);
            Assert.Equal(DtmContext.DtmUsers.ServiceAndEngineeringTools, gui.DtmUser);
            // CommunicationPossible and DeviceUnLocked are never set here; they must come out of
            // the online connection state and the SIL lock state carried in the XML.
            Assert.True(gui.CommunicationPossible);
            Assert.False(gui.DeviceUnLocked);
            Assert.Equal("ZALVAREN", gui.DtmVendor.ShortName);
            // The container does not travel in the XML, so the copy has none until one is
            // attached.
            Assert.Null(gui.SpecificFunctionContext.FdtContainer);
            // Serializing the copy gives the same XML again, so nothing is lost or changed on the
            // way.
            Assert.Equal(bo.Serialize(), gui.Serialize());
        }

        [Fact]
        public void UserLevelOfMenuTreeNodes()
        {
            DtmContext context = new DtmContext();
            // An empty level admits even the default user; an unknown level name admits nobody.
            Assert.True(context.CheckUserLevel(""));
            Assert.False(context.CheckUserLevel("ServiceAndEngineeringTools"));
            Assert.False(context.CheckUserLevel("NoSuchUser"));
            context.DtmUser = DtmContext.DtmUsers.DtmLoginService;
            // A DtmLoginService user passes the ServiceAndEngineeringTools check that the default
            // user failed.
            Assert.True(context.CheckUserLevel("ServiceAndEngineeringTools"));
        }

        // A question goes to the frame's IFdtDialog as FDTUserMessage XML and its answer comes back.
        [Fact]
        public void QuestionIsAskedThroughTheFrameDialog()
        {
            FakeFrame frame = new FakeFrame();
            // The canned dialog answer means the user pressed No.
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonNo\"/></FDT>";
            DtmContext context = new DtmContext();
            context.FdtContainer = frame;
            context.SystemGuiLabel = "Sensor 1";

            // The question XML reaches the frame through UserDialog as its first recorded call; it
            // asks for YesNo as buttonsYesNo and uses SystemGuiLabel as the title.
            Assert.Equal(VvoDialogResult.No, context.VvoFdtQuestionBox("Reset?", VvoMessageBoxButtons.YesNo));
            Assert.Contains("messageButtons=\"buttonsYesNo\"", frame.Calls[0]);
            Assert.Contains("title=\"Sensor 1\"", frame.Calls[0]);
            Assert.Contains("Reset?", frame.Calls[0]);
        }
    }
}
