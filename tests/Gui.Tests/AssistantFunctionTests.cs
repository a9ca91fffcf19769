using System;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static Gui.Tests.Views;

namespace Gui.Tests
{
	// The setup assistant (function 29), opened as the frame opens it (hardware exchange: HwExchangeAssistantTests).
	public class AssistantFunctionTests : IDisposable
	{
		private readonly Frame frame = new Frame();

		// ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
		public void Dispose()
		{
			foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
		}

		private IDtm start()
		{
			// The user confirms every message of the DTM.
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
			return frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
		}

		// Setup assistant (function 29) offline: the pages in their order with the data set's values; the
		// display language chosen on the last page lands in the view's data set, and the view closes with
		// the assistant.
		[Fact]
		public void SetupAssistantStoresTheChosenLanguage()
		{
			Control view = ((GenericControl)UserInterfaceHost.Open(start(), 29, frame.NewInvokeId())).InnerControl;
			using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
			{
				form.Show();
				Application.DoEvents();
				Control assi = Assistant(view);
				string seen = "";
				while (Page(assi).GetType().Name != "AdditionalPage" && seen.Length < 200)
				{
					seen += Page(assi).GetType().Name + " ";
					Forward(assi);
				}
				Assert.Equal("DeviceDataPage ApplicationPage AdjustmentInterfacePage FalseSignalPage ", seen);
				ComboBox language = First<ComboBox>(assi.Controls.Find("page", true)[0]);
				language.SelectedIndex = language.Items.Count - 1;
				int chosen = ((ZALVAREN.EddDtmSuite.sgControls.sgDropdownList)language.Parent).CurrentValueId;
				Assert.NotEqual(44, chosen);
				Forward(assi);
				Assert.Contains(frame.Events, e => e.StartsWith("CloseActiveXControlRequest"));
				// The view's data set, into which MainView merges the assistant's result.
				InstanceVariables data = (InstanceVariables)view.GetType().GetField("devData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view);
				Assert.Equal(chosen, data.GetVariable("Language").ValueInt);
			}
		}
	}
}
