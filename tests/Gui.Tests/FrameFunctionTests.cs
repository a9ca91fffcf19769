using System;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using static Gui.Tests.Views;

namespace Gui.Tests
{
    // The user interfaces of the DTM opened the way the frame opens them: GetActiveXProgId/Guid
    // (xml\Settings.xml through DtmFunctions), the wrapper control, Init handed on to the control.
    public class FrameFunctionTests : IDisposable
    {
        private readonly Frame frame = new Frame();

        // ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
        public void Dispose()
        {
            foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
        }

        private Control open(int functionId)
        {
            // The user confirms every message of the DTM.
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
            IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10061", "10061", "planningEngineer", 1033);
            GenericControl wrapper = (GenericControl)UserInterfaceHost.Open(dtm, functionId, frame.NewInvokeId());
            return wrapper.InnerControl;
        }

        private static Form show(Control control)
        {
            Form form = UserInterfaceHost.Window(control.Parent, "test");
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Theory]
        [InlineData(18, "VvoPassword")]
        [InlineData(19, "About")]
        [InlineData(20, "ServiceLogin")]
        [InlineData(21, "FdtControlChangeDtmAddress")]
        [InlineData(22, "FdtControlChangeSlaveAddress")]
        [InlineData(24, "FdtControlCommTest")]
        [InlineData(28, "FdtControlChangeDeviceAddress")]
        public void FunctionOpensItsControl(int functionId, string control)
        {
            Assert.Equal("ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls." + control, open(functionId).GetType().FullName);
        }

        // A licence key whose checksum does not fit is refused with a message; no licence is stored.
        [Fact]
        public void AboutRefusesAWrongLicenceKey()
        {
            Control about = open(19);
            using (Form form = show(about))
            {
                string stored = Licence.ReadFirstLicence("ZALVAREN");
                Control key = about.Controls.Find("sgLicence", true)[0];
                foreach (Control c in key.Controls) if (c is TextBox) c.Text = "abcd-1234-abcd-1234-0000";
                ((Button)about.Controls.Find("btLicence", true)[0]).PerformClick();
                Assert.Contains(frame.Events, e => e.StartsWith("UserDialog dtm1") && e.Contains("devB_sId_327"));
                Assert.Equal(stored, Licence.ReadFirstLicence("ZALVAREN"));
            }
        }

        // A wrong service password is refused: a message, and the login stays open.
        [Fact]
        public void ServiceLoginRefusesAWrongPassword()
        {
            Control login = open(20);
            using (Form form = show(login))
            {
                login.Controls.Find("txtPw", true)[0].Text = "wrong";
                ((Button)login.Controls.Find("cmdOk", true)[0]).PerformClick();
                Assert.Contains(frame.Events, e => e.StartsWith("UserDialog dtm1"));
                Assert.DoesNotContain(frame.Events, e => e.StartsWith("CloseActiveXControlRequest"));
            }
        }

        // Hardware exchange (function 23): the view opened for it holds only the exchange assistant,
        // which starts on its intro page.
        [Fact]
        public void HardwareExchangeOpensItsAssistant()
        {
            Control view = open(23);
            using (Form form = show(view))
            {
                Control assistant = Assistant(view);
                Assert.Equal("GenericAssistent", assistant.GetType().Name);
                Assert.Equal("IntroPage", assistant.Controls.Find("page", true)[0].GetType().Name);
            }
        }
    }
}
