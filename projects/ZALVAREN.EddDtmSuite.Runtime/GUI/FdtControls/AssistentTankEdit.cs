/*
 * Wizard step that hosts a tank linearisation editor (TankEditMain) and moves its curve to and
 * from the device data. addInitialization reads the curve, either from a serialized string kept in
 * the LinTabX value or from the LinTabX/LinTabY element values, and hands it to the editor.
 * getResult writes the edited curve back in both forms and marks the variables as modified. The
 * editor's print event is routed to a documentation viewer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// Summary description for AssistentTankEdit.
	/// </summary>
	public class AssistentTankEdit : ZALVAREN.EddDtmSuite.Runtime.GUI.AssistentBaseControl
	{
        /// <summary> 
		/// Required designer variable.
		/// </summary>
		private ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditMain tankEditMain1;
		/// <summary>
		/// Never filled by InitializeComponent, so Dispose only disposes it if something else
		/// assigns it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AssistentTankEdit()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(this.components != null)
				{
					this.components.Dispose();
				}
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
            this.tankEditMain1 = new ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditMain();
            this.panelEdit.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Name = "lblHeader";
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.tankEditMain1);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(704, 424);
            // 
            // tankEditMain1
            // 
            this.tankEditMain1.Location = new System.Drawing.Point(0, 0);
            this.tankEditMain1.Name = "tankEditMain1";
            this.tankEditMain1.Size = new System.Drawing.Size(704, 424);
            this.tankEditMain1.TabIndex = 0;
            // 
            // AssistentTankEdit
            // 
            this.Name = "AssistentTankEdit";
            this.Size = new System.Drawing.Size(704, 512);
            this.panelEdit.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
    
		/// <summary>add Initialization to existing controls</summary>
		protected override bool addInitialization()
		{
			// Set before the header is built below, which reads the current step through
			// assiInterface.
			assiInterface = tankEditMain1;

			// The editor must be initialized before its toolbar is queried and before SetTankData
			// is called.
			tankEditMain1.Initialize(context, dictionary, viewSettings);
			if ( tankEditMain1.GetToolbar() != null )
				this.Controls.Add(tankEditMain1.GetToolbar());

			LinCurveDefinition cur = null;
			if ( deviceData != null )
			{
				string s = "";
				// blockNo 0 uses the unindexed tables. Below 128 the table index is read from
				// FbLinearisationTypeSel of FB block blockNo; from 128 on, blockNo is the LT index
				// itself. For example, blockNo 3 with a selection of 2 reads LT 2, and blockNo 130
				// reads LT 130.
				if ( blockNo == 0 )
					s = deviceData.GetVariable("LinTabX").ValueStr;
				else
				{
					int no = blockNo;
					if ( blockNo < 128 )
						no = deviceData.GetVariable("FbLinearisationTypeSel", "FB", blockNo).ValueInt;
					s = deviceData.GetVariable("LinTabX", "LT", no).ValueStr;
				}
				// Only a value starting with "<" is treated as a serialized curve; any other text
				// leaves cur null.
				if ( s.StartsWith("<") )
					cur = LinCurveDefinition.DeSerialize(s);

				if ( cur == null )
					cur = new SimpleLinCurve();
				// Whether deserialized or newly created, a SimpleLinCurve has its points
				// overwritten by the element values. Both arrays are sized by the X element count,
				// so the Y table must have at least as many elements.
				if ( cur is SimpleLinCurve )
				{
					ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray xVars;
					ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray yVars;
					if ( blockNo == 0 )
					{
						xVars = deviceData.GetVariable("LinTabX") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
						yVars = deviceData.GetVariable("LinTabY") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
					}
					else
					{
						int index = blockNo;
						if ( blockNo < 128 )
							index = deviceData.GetVariable("FbLinearisationTypeSel", "FB", blockNo).ValueInt;
						xVars = deviceData.GetVariable("LinTabX", "LT", index) as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
						yVars = deviceData.GetVariable("LinTabY", "LT", index) as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
					}
					SimpleLinCurve defCur = cur as SimpleLinCurve;
					defCur.Xp = new double[xVars.Variables.Count];
					defCur.Yp = new double[xVars.Variables.Count];
					for ( int i = 0; i < xVars.Variables.Count; i++ )
					{
						defCur.Xp[i] = xVars.Variables[i].ValueDbl;
						defCur.Yp[i] = yVars.Variables[i].ValueDbl;
					}
				}
			}
			// cur stays null only when deviceData is null, and then the editor gets its default
			// data.
			if ( cur == null )
				tankEditMain1.SetTankData();
			else
				tankEditMain1.SetTankData(cur);

			tankEditMain1.Visible = true;
			// Subscribed on every call of addInitialization.
			tankEditMain1.print += new ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditMain.Print(tankEditMain1_print);

			// The second text takes the current step number as its argument.
			string header =  dictionary.Text("107450000")+" - "+ dictionary.Text("6185", assiInterface.CurrentStepInfo.No.ToString());
			this.lblHeader.Text = header;
		
			return true;
		}

		protected override object getResult()
		{
			if ( this.deviceData != null )
			{
				// This serialized form is stored in the LinTabX value below, so the next
				// addInitialization can restore the full curve from it.
				string save = this.tankEditMain1.TankData.Serialize();

				ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray xVars;
				ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray yVars;
				if ( blockNo == 0 )
				{
					xVars = deviceData.GetVariable("LinTabX") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
					yVars = deviceData.GetVariable("LinTabY") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
				}
				else
				{
					// Same index rule as in addInitialization, so the curve is written to the
					// table it was read from.
					int index = blockNo;
					if ( blockNo < 128 )
						index = deviceData.GetVariable("FbLinearisationTypeSel", "FB", blockNo).ValueInt;
					xVars = deviceData.GetVariable("LinTabX", "LT", index) as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
					yVars = deviceData.GetVariable("LinTabY", "LT", index) as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
				}
				xVars.ValueStr = save;
				// Points beyond the element count are dropped, and elements beyond the point count
				// keep their old values.
				for ( int i = 0; i < tankEditMain1.TankData.Xp.Length; i++ )
				{
					if ( i < xVars.Variables.Count )
					{
						xVars.Variables[i].ValueStr = tankEditMain1.TankData.Xp[i].ToString();
						xVars.Variables[i].Status = InstanceDataStatusTypes.validModified;
					}
				}
				for ( int i = 0; i < tankEditMain1.TankData.Yp.Length; i++ )
				{
					if ( i < yVars.Variables.Count )
					{
						yVars.Variables[i].ValueStr = tankEditMain1.TankData.Yp[i].ToString();
						yVars.Variables[i].Status = InstanceDataStatusTypes.validModified;
					}
				}
				xVars.Status = InstanceDataStatusTypes.validModified;
				yVars.Status = InstanceDataStatusTypes.validModified;
			}
			// Returned even when null.
			return deviceData;
		}

		/// <summary>
		/// language event
		/// </summary>
		public override void OnLanguageChanged(TextProvider dictionary)
		{
			base.OnLanguageChanged (dictionary);
			tankEditMain1.OnLanguageChanged(dictionary);
		}

		/// <summary>
		/// Prints only the tank definition, without the device data section, under a fixed
		/// headline. It returns the result of opening the viewer.
		/// </summary>
		private bool tankEditMain1_print(LinCurveDefinition tank, string sVolumnUnit, string sVolumnFormat, double dVolumnFactor)
		{
			Documentation doc = new Documentation();
			doc.SetEnv(deviceData, new DeviceDescription.Parameters(), context, dictionary);
			PrintDetails details = new PrintDetails();
			details.PrintDeviceData = false;
			details.Headline = dictionary.Text("3911");
			doc.TankDefinition(tank, sVolumnUnit, sVolumnFormat, dVolumnFactor, details);
			return doc.StartViewer();
		}
	}
}
