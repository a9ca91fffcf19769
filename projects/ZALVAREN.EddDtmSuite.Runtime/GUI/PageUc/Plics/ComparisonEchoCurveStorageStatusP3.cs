/*
 * Shows whether a comparison echo curve is stored in the device and when, and offers a button that
 * asks the device to store one. AddInitialisation reads the time parameter named by the P3
 * functions, fills both labels and sets whether the button is enabled. OnParameterChanged reruns
 * it, so the page follows device data.
 */
using System;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "StoreEchoCurve": whether and when a comparison echo curve is stored in the P3 device,
	/// with the button that stores the device's current echo curve as the comparison curve.
	/// </summary>
	public class ComparisonEchoCurveStorageStatusP3 : SpecialPage
	{
		private Label labelStatus;
		private Label labelSaved;
		private Button btStore;

		public ComparisonEchoCurveStorageStatusP3()
		{
			labelStatus = new Label();
			labelStatus.Location = new System.Drawing.Point(FieldsMarginLeft, FieldsMarginTop);
			labelStatus.Size = new System.Drawing.Size(500, FieldsHeight);
			labelSaved = new Label();
			labelSaved.Location = new System.Drawing.Point(FieldsMarginLeft, FieldsMarginTop + FieldsHeight + FieldsSpace);
			labelSaved.Size = new System.Drawing.Size(500, FieldsHeight);
			btStore = new Button();
			// The button sits three rows down, which leaves one empty row below labelSaved.
			btStore.Location = new System.Drawing.Point(FieldsMarginLeft, FieldsMarginTop + 3 * (FieldsHeight + FieldsSpace));
			btStore.Size = new System.Drawing.Size(200, 24);
			btStore.Click += new EventHandler(btStore_Click);
			Controls.Add(labelStatus);
			Controls.Add(labelSaved);
			Controls.Add(btStore);
			Name = "ComparisonEchoCurveStorageStatusP3";
		}

		/// <summary>The stored time (seconds since 1970) of the comparison curve; 0 = none.</summary>
		protected override bool AddInitialisation()
		{
			// The hard cast throws InvalidCastException if this namespace resolves to other
			// functions.
			P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			string timeParameter = functions.GetParNameEchoStorageComparisonEchoCurveTime_s();
			// A missing variable counts as "not saved", so ValueInt is never read on null.
			bool saved = devData.Variables[timeParameter] != null && devData.Variables[timeParameter].ValueInt != 0;
			labelStatus.Text = dictionary.Text("3854") + ": " + dictionary.Text(saved ? "author2_sId_479" : "author2_sId_480");
			labelSaved.Text = dictionary.Text("author2_sId_478") + ": "
				+ (saved ? new DateTime(1970, 1, 1).AddSeconds(devData.Variables[timeParameter].ValueInt).ToString("G") : "---");
			btStore.Text = dictionary.Text("author3_sId_134");
			// The button is disabled while the page is locked or the device cannot be reached.
			btStore.Enabled = !locked && context.CommunicationPossible;
			return true;
		}

		public override void OnParameterChanged() => AddInitialisation();

		private void btStore_Click(object sender, EventArgs e)
		{
			DoActions("EchoCurveStorage", "<EchoCurveStorage selection=\"UpdateComparisonCurve\"/>");
		}
	}
}
