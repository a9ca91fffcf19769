using System;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Controls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Pages "GeraetetrendEinstellungen" and "DeviceTrendConfig": the device trend settings of a
	/// Plics or ProTrac device as the trend assistant's final page lists them, with a button that
	/// starts the assistant.
	/// </summary>
	public class DeviceTrendStatus : SpecialPage
	{
		protected RTBox rtBox1;
		protected Button btAssistant;
		/// <summary>The assistant the button starts.</summary>
		protected string assistant = "StartDeviceTrendAssistent";

		public DeviceTrendStatus()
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
			Name = "DeviceTrendStatus";
		}

		protected override bool AddInitialisation()
		{
			btAssistant.Text = dictionary.Text("2146") + " ...";
			btAssistant.Enabled = !locked;
			showSettings(new DtmMethodArgument(devData, context, dictionary, blockNo, paramList));
			return true;
		}

		/// <summary> Writes the trend settings of the device family into the text box </summary>
		protected virtual void showSettings(DtmMethodArgument arg)
		{
			if (new ZalvarenSubDeviceId(context.DeviceTypeId).MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
				DeviceTrendPageFinal.showTrendSettingsProTrac(rtBox1, arg);
			else
				DeviceTrendPageFinal.showTrendSettingsPlics(rtBox1, arg);
		}

		public override void OnParameterChanged() => AddInitialisation();

		public override void OnLanguageChanged(ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
		{
			base.OnLanguageChanged(dictionary);
			AddInitialisation();
		}

		private void btAssistant_Click(object sender, EventArgs e)
		{
			if (host != null)
				host.DoActions("StartAssistent", assistant);
		}
	}
}
