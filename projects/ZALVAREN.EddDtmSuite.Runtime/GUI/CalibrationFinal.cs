/*
 * When ValidatePage runs, it reads the calibration values held by the CalibrationNavigator and
 * derives a flow value with ProTracFunctions. It then writes these values as one new point into a
 * set of parallel instance variable arrays, at the index held in WeighCalibrationPoints. Each
 * array is stored back and flagged with SetOfflineChanged, and the point count is raised by one.
 * In mass-flow mode, if the stored weight unit differs from the entered one, existing mass entries
 * are first converted, so that all points share the unit that is saved last.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Controls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class CalibrationFinal : AssistentPageBase
	{
		private RTBox rtBox1;
		private System.Windows.Forms.PictureBox pictureInfoVerString;
		private System.Windows.Forms.Label lblNote;
		private int weightUnit;

		/// <summary>
		/// Filled by ValidatePage, one element per calibration point and indexed by the same point
		/// number across all arrays.
		/// </summary>
		InstanceVariableArray ivX = null;
		InstanceVariableArray ivY = null;
		InstanceVariableArray ivSpeed = null;
		InstanceVariableArray ivPeriod = null;
		InstanceVariableArray ivWeight = null;
		InstanceVariableArray ivActive = null;
		InstanceVariableArray ivDate = null;

		private System.ComponentModel.Container components = null;

		public CalibrationFinal()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			rtBox1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.RTBox();
			pictureInfoVerString = new System.Windows.Forms.PictureBox();
			lblNote = new System.Windows.Forms.Label();
			panelEdit.SuspendLayout();
			panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(592, 32);
			// 
			// panelEdit
			// 
			this.panelEdit.BackColor = System.Drawing.Color.White;
			this.panelEdit.Controls.Add(this.lblNote);
			this.panelEdit.Controls.Add(this.pictureInfoVerString);
			this.panelEdit.Controls.Add(this.rtBox1);
			this.panelEdit.Location = new System.Drawing.Point(0, 64);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 408);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// lblHdInfo
			// 
			this.lblHdInfo.Name = "lblHdInfo";
			// 
			// rtBox1
			// 
			this.rtBox1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom);
			this.rtBox1.Location = new System.Drawing.Point(16, 8);
			this.rtBox1.Name = "rtBox1";
			this.rtBox1.Size = new System.Drawing.Size(560, 384);
			this.rtBox1.TabIndex = 1;
			this.rtBox1.Visible = false;
			// 
			// pictureInfoVerString
			// 
			this.pictureInfoVerString.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
			this.pictureInfoVerString.Location = new System.Drawing.Point(0, 0);
			this.pictureInfoVerString.Name = "pictureInfoVerString";
			this.pictureInfoVerString.Size = new System.Drawing.Size(568, 392);
			this.pictureInfoVerString.TabIndex = 7;
			this.pictureInfoVerString.TabStop = false;
			// 
			// lblNote
			// 
			this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNote.Location = new System.Drawing.Point(32, 48);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new System.Drawing.Size(496, 112);
			this.lblNote.TabIndex = 15;
			this.lblNote.Text = "Kalibrierablauf:";
			// 
			// CalibrationFinal
			// 
			this.Name = "CalibrationFinal";
			this.Size = new System.Drawing.Size(592, 472);
			panelEdit.ResumeLayout(false);
			panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// The navigator must be a CalibrationNavigator, since every cast result is dereferenced
		/// directly. CalibrationLength and CalibrationTime go through double.Parse and so must hold
		/// numbers. The method returns true once all writes are done.
		/// </summary>
		public override bool ValidatePage()
		{
			ProTracFunctions functions = new ProTracFunctions();
			UnitList unitConvert = new UnitList(UnitList.Table.Speed);

			double flow = 0;
			double weightCal = 0;
			int weightCalUnit = 0;
			double lengthCal = 0;
			int lengthCalUnit = 0;
			double period = 0;

			double dMeasRightSpeed = 0.0;
			int iMeasUnitSpeed;

			// An empty weight leaves weightCal at 0; the same test later marks the point inactive.
			if((this.navigator as CalibrationNavigator).CalibrationWeight != "")
				weightCal = double.Parse((this.navigator as CalibrationNavigator).CalibrationWeight);
			weightCalUnit = (this.navigator as CalibrationNavigator).CalibrationWeightUnitId;
			lengthCal = double.Parse((this.navigator as CalibrationNavigator).CalibrationLength);
			lengthCalUnit = (this.navigator as CalibrationNavigator).CalibrationLengthUnitId;
			period = double.Parse((this.navigator as CalibrationNavigator).CalibrationTime);
			iMeasUnitSpeed = this.arg.Variables.GetVariable("ProcessSpeedUnit").ValueInt;

			// The speed is the entered value while the speed column is visible, otherwise the
			// maximum process speed.
			if(functions.ProcessSpeedColVisible(arg))
				dMeasRightSpeed = double.Parse((this.navigator as CalibrationNavigator).CalibrationSpeed);
			else
				dMeasRightSpeed = functions.ProcessSpeedMax(arg);

			flow = functions.GetCalcWeighFlowNew(arg, weightCal, weightCalUnit, period, dMeasRightSpeed, iMeasUnitSpeed, lengthCal, lengthCalUnit, 0.0);
			int currentpoint = arg.Variables.GetVariable("WeighCalibrationPoints").ValueInt;

			ivX = arg.Variables.GetVariable("WeighCalibrationPointCountRate") as InstanceVariableArray;
			// In mass-flow mode ivY is the flow array and ivWeight is the mass array. Otherwise
			// ivY is the mass array itself, so the computed flow is stored there.
			if(functions.WeighAdjustUnitMassFlow(arg))
			{
				ivY = arg.Variables.GetVariable("WeighCalibrationPointFlow") as InstanceVariableArray;
				ivWeight = arg.Variables.GetVariable("WeighCalibrationPointMass") as InstanceVariableArray;
			}
			else
				ivY = arg.Variables.GetVariable("WeighCalibrationPointMass") as InstanceVariableArray;
			ivSpeed = arg.Variables.GetVariable("WeighCalibrationPointSpeed") as InstanceVariableArray;
			ivPeriod = arg.Variables.GetVariable("WeighCalibrationPointPeriod") as InstanceVariableArray;
			ivActive = arg.Variables.GetVariable("WeighCalibrationPointActive") as InstanceVariableArray;
			ivDate = arg.Variables.GetVariable("WeighCalibrationPointDate") as InstanceVariableArray;

			// Existing points are converted from the stored unit to the newly entered unit before
			// the new point is added. WeighCalibrationUnit is overwritten with weightCalUnit at
			// the end, so every point matches it.
			if(functions.WeighAdjustUnitMassFlow(arg) && arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt != weightCalUnit)
			{
				int calpoints = arg.Variables.GetVariable("WeighCalibrationPoints").ValueInt;
				for(int pointcount = 0; pointcount < calpoints; pointcount++)
					ivWeight.Variables[pointcount].ValueDbl = unitConvert.ConvertUnit(ivWeight.Variables[pointcount].ValueDbl, arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt, weightCalUnit);
			}


			string c = (this.navigator as CalibrationNavigator).CalibrationCounts;
			int intC = DtmMethodsBase.IntParse(c);

			// currentpoint is the old point count, so the new point is appended. For example, with
			// WeighCalibrationPoints = 3 the values go to index 3 and the count becomes 4, so each
			// array needs room for that index.
			ivX.Variables[currentpoint].ValueDbl = intC;
			ivY.Variables[currentpoint].ValueDbl = flow;

			// The timestamp is stored as an OLE Automation date so it fits the double-valued
			// array.
			ivDate.Variables[currentpoint].ValueDbl = DateTime.Now.ToOADate();

			if(functions.WeightColVisible(arg))
				ivWeight.Variables[currentpoint].ValueDbl = weightCal;

			if(functions.MassColVisible(arg))
			{
				// Weight and length are brought to fixed units so the ratio is formed in one unit
				// pair. The ratio is then converted from unit 248 into the layer unit chosen for
				// the entered weight unit, and it replaces the weight written just above.
				weightCal = unitConvert.ConvertUnit(weightCal, weightCalUnit, 61);
				lengthCal = unitConvert.ConvertUnit(lengthCal, lengthCalUnit, 45);

				double factor = weightCal/lengthCal;

				int set = functions.MassLayerUnit(weightCalUnit);
				ivWeight.Variables[currentpoint].ValueDbl = unitConvert.ConvertUnit(factor, 248, set);
			}

			ivPeriod.Variables[currentpoint].ValueDbl = DtmMethodsBase.DoubleParse((this.navigator as CalibrationNavigator).CalibrationTime);
			// A point counts as active only when a weight was entered.
			if((this.navigator as CalibrationNavigator).CalibrationWeight != "")
				ivActive.Variables[currentpoint].ValueInt = 1;
			else
				ivActive.Variables[currentpoint].ValueInt = 0;

			ivSpeed.Variables[currentpoint].ValueDbl = dMeasRightSpeed;

			// Each array is assigned back into the variable collection and then flagged with
			// SetOfflineChanged so the change is recorded.
			this.arg.Variables.Variables["WeighCalibrationPointCountRate"] = ivX;
			this.arg.Variables.GetVariable("WeighCalibrationPointCountRate").SetOfflineChanged();
			if(functions.WeighAdjustUnitMassFlow(arg))
			{
				this.arg.Variables.Variables["WeighCalibrationPointFlow"] = ivY;
				this.arg.Variables.GetVariable("WeighCalibrationPointFlow").SetOfflineChanged();
				this.arg.Variables.Variables["WeighCalibrationPointMass"] = ivWeight;
				this.arg.Variables.GetVariable("WeighCalibrationPointMass").SetOfflineChanged();
			}
			else
			{
				this.arg.Variables.Variables["WeighCalibrationPointMass"] = ivY;
				this.arg.Variables.GetVariable("WeighCalibrationPointMass").SetOfflineChanged();
			}

			this.arg.Variables.Variables["WeighCalibrationPointActive"] = ivActive;
			this.arg.Variables.GetVariable("WeighCalibrationPointActive").SetOfflineChanged();
			this.arg.Variables.Variables["WeighCalibrationPointDate"] = ivDate;
			this.arg.Variables.GetVariable("WeighCalibrationPointDate").SetOfflineChanged();
			this.arg.Variables.Variables["WeighCalibrationPointSpeed"] = ivSpeed;
			this.arg.Variables.GetVariable("WeighCalibrationPointSpeed").SetOfflineChanged();
			this.arg.Variables.Variables["WeighCalibrationPointPeriod"] = ivPeriod;
			this.arg.Variables.GetVariable("WeighCalibrationPointPeriod").SetOfflineChanged();
			// The count is raised only after every array holds the new point's values.
			this.arg.Variables.GetVariable("WeighCalibrationPoints").ValueInt = currentpoint+1;
			this.arg.Variables.GetVariable("WeighCalibrationPoints").SetOfflineChanged();
			this.arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt = weightCalUnit;
			this.arg.Variables.GetVariable("WeighCalibrationUnit").SetOfflineChanged();


			return true;
		}

	}
}
