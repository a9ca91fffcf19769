using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
    // Store to device: offline parameterisation with the device online, outside synchronized mode (which
    // offers offline parameterisation only while no device is connected). Closing the view with a changed
    // value asks "unsaved data?" (Yes saves it to the DTM) and "write changes to device now?" (Yes downloads
    // it; the view is released only once the download has finished).
    public class MainViewStoreTests : IDisposable
    {
        // The frame, answering the DTM's questions in turn.
        private class AnsweringFrame : Frame, IFdtDialog
        {
            public readonly Queue<string> Answers = new Queue<string>();
            public new string UserDialog(string systemTag, string userMessage)
            {
                DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"" + Answers.Dequeue() + "\"/></FDT>";
                return base.UserDialog(systemTag, userMessage);
            }
        }

        private readonly AnsweringFrame frame = new AnsweringFrame();
        private readonly DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/p3_10162.xml"));
        private readonly string invokeId;
        private readonly IDtm dtm;
        private readonly Form form = new Form();

        // P3 type online, function 1 (offline parameterisation) in a window, the tag "Sensor" changed to a number
        public MainViewStoreTests()
        {
            dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
            SynchronizedMode(dtm, false);
            Assert.True(frame.Connect(dtm, bus));
            invokeId = frame.NewInvokeId();
            form.Controls.Add(UserInterfaceHost.Open(dtm, 1, invokeId));
            form.Show();
            First<TextBox>(form, "Sensor").Text = "12.5";
        }

        public void Dispose()
        {
            form.Dispose();
            foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
        }

        // the frame closes the view as a frame does: PrepareToRelease, the window stays until the DTM reports it closed
        private void close(params string[] answers)
        {
            foreach (string answer in answers) frame.Answers.Enqueue(answer);
            Assert.True(((IDtmActiveXControl)form.Controls[0]).PrepareToRelease());
            Assert.Empty(frame.Answers);
        }

        [Fact]
        public void ClosingWithWriteNowStoresTheChangeToTheDeviceBeforeRelease()
        {
            close("buttonYes", "buttonYes");
            Assert.DoesNotContain("OnApplicationClosed " + invokeId, frame.Events);   // closing waits for the download

            Assert.True(Frame.WaitFor(() => frame.Events.Contains("OnApplicationClosed " + invokeId), 30000), string.Join("\n", frame.Events));
            Assert.StartsWith("12.5;", bus.Devices[0].GetG3(1005));
            Assert.Contains("fdt:tag=\"12.5\"", ((IDtmParameter)dtm).GetParameters(""));
        }

        [Fact]
        public void ClosingWithoutWriteNowKeepsTheChangeInTheDtmOnly()
        {
            close("buttonYes", "buttonNo");
            Assert.Contains("OnApplicationClosed " + invokeId, frame.Events);
            Assert.Contains("fdt:tag=\"12.5\"", ((IDtmParameter)dtm).GetParameters(""));
            Assert.StartsWith("LT-300;", bus.Devices[0].GetG3(1005));
        }
    }
}
