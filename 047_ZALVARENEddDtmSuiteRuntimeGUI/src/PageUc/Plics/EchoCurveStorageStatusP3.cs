using System;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Controls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "EchoCurveStorageStatusP3": the echo curve storage settings of a P3 device as the
	/// storage assistant's final page lists them, with the button that starts the assistant.
	/// </summary>
	public class EchoCurveStorageStatusP3 : SpecialPage
	{
		private RTBox rtBox1;
		private Button btAssistant;

		public EchoCurveStorageStatusP3()
		{
			rtBox1 = new RTBox();
			rtBox1.Location = new System.Drawing.Point(12, 12);
			rtBox1.Size = new System.Drawing.Size(600, 260);
			rtBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			btAssistant = new Button();
			btAssistant.Location = new System.Drawing.Point(12, 280);
			btAssistant.Size = new System.Drawing.Size(200, 24);
			btAssistant.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			btAssistant.Click += new EventHandler(btAssistant_Click);
			Controls.Add(rtBox1);
			Controls.Add(btAssistant);
			Name = "EchoCurveStorageStatusP3";
		}

		protected override bool AddInitialisation()
		{
			btAssistant.Text = dictionary.Text("2146") + " ...";
			btAssistant.Enabled = !locked;
			DeviceTrendPageFinal.showTrendSettingsPlicsP3(rtBox1, new DtmMethodArgument(devData, context, dictionary, blockNo, paramList), true);
			return true;
		}

		public override void OnParameterChanged() => AddInitialisation();

		private void btAssistant_Click(object sender, EventArgs e)
		{
			if (host != null)
				host.DoActions("StartAssistent", "StartEchoCurveStorageAssistent");
		}
	}
}
