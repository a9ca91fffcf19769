//===========================================================================
// Includes
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Tank;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
	public class LinearizationPage : specialPagePict
	{
		#region Members
		/// <summary>
		/// Number of decimal places used when comparing editor values with stored table values: for
		/// example 2.0004 and 2.0001 both round to 2.000, so no change is recorded and nothing is
		/// written.
		/// </summary>
		private int iNumberFormatInfo = 3;
		private Tank.LinTabEditor linTabEditor1;
		private System.Windows.Forms.Button buttonRunAssistent;
        private PictureBox pictureBox1;
		/// <summary>
		/// Name of the device variable that the checkbox writes: 128 or 0 on platform "P3", 1 or 0
		/// on other platforms.
		/// </summary>
		private string parNameSensLinState = "ApprovalSensLin";
		private CheckBox cbSensLinAct;
		private PictureBox pictureBox2;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
        #endregion

		#region Construction and Destruction 
		public LinearizationPage()
		{
			// This call is required by the Windows.Forms Designer.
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
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LinearizationPage));
            this.linTabEditor1 = new ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditor();
            this.buttonRunAssistent = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cbSensLinAct = new System.Windows.Forms.CheckBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.panelParameter.SuspendLayout();
            this.pnlHd.SuspendLayout();
            this.panelPict.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.pictureBox2);
            this.panelParameter.Controls.Add(this.buttonRunAssistent);
            this.panelParameter.Controls.Add(this.cbSensLinAct);
            this.panelParameter.Controls.Add(this.pictureBox1);
            this.panelParameter.Controls.Add(this.linTabEditor1);
            this.panelParameter.Name = "panelParameter";
            // 
            // pnlHd
            // 
            this.pnlHd.Name = "pnlHd";
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // lblHd
            // 
            this.lblHd.Name = "lblHd";
            // 
            // panelPict
            // 
            this.panelPict.Name = "panelPict";
            // 
            // pictureHeader
            // 
            this.pictureHeader.Name = "pictureHeader";
            // 
            // linTabEditor1
            // 
            this.linTabEditor1.AllValuesEditable = false;
            this.linTabEditor1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.linTabEditor1.CaptionCol1 = null;
            this.linTabEditor1.CaptionCol2 = null;
            this.linTabEditor1.CaptionCol3 = null;
            this.linTabEditor1.ChangingEnabled = true;
            this.linTabEditor1.ChangingEnabledMessage = null;
            this.linTabEditor1.DynamicPercentValue = "50";
            this.linTabEditor1.Location = new System.Drawing.Point(36, 12);
            this.linTabEditor1.MaxInputVal = 1.7976931348623157E+308;
            this.linTabEditor1.MaxValCol1 = 100;
            this.linTabEditor1.MaxValCol2 = 100;
            this.linTabEditor1.MaxValues = 33;
            this.linTabEditor1.MinInputVal = -1.7976931348623157E+308;
            this.linTabEditor1.MinValCol1 = 0;
            this.linTabEditor1.MinValCol2 = 0;
            this.linTabEditor1.Name = "linTabEditor1";
            this.linTabEditor1.NumberFormat = "0.000";
            this.linTabEditor1.ScaledColumnAllowed = true;
            this.linTabEditor1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.linTabEditor1.ShowAllValues = false;
            this.linTabEditor1.ShowScaledColumn = false;
            this.linTabEditor1.Size = new System.Drawing.Size(474, 150);
            this.linTabEditor1.TabIndex = 0;
            this.linTabEditor1.OnChanged += new ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditBase.OnChangedEventHandler(this.linTabEditor1_OnChanged);
            // 
            // buttonRunAssistent
            // 
            this.buttonRunAssistent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRunAssistent.Location = new System.Drawing.Point(318, 10);
            this.buttonRunAssistent.Name = "buttonRunAssistent";
            this.buttonRunAssistent.Size = new System.Drawing.Size(182, 23);
            this.buttonRunAssistent.TabIndex = 1;
            this.buttonRunAssistent.Text = "Berechnungsassistent starten ...";
            this.buttonRunAssistent.Visible = false;
            this.buttonRunAssistent.Click += new System.EventHandler(this.buttonRunAssistent_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(6, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(24, 24);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // cbSensLinAct
            // 
            this.cbSensLinAct.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSensLinAct.Location = new System.Drawing.Point(330, 6);
            this.cbSensLinAct.Name = "cbSensLinAct";
            this.cbSensLinAct.Size = new System.Drawing.Size(174, 30);
            this.cbSensLinAct.TabIndex = 3;
            this.cbSensLinAct.Text = "Sensorlinearisierung aktiviert";
            this.cbSensLinAct.CheckedChanged += new System.EventHandler(this.cbSensLinAct_CheckedChanged);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(306, 12);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(24, 24);
            this.pictureBox2.TabIndex = 4;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Visible = false;
            // 
            // LinearizationPage
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(512, 342);
            this.Name = "LinearizationPage";
            this.panelParameter.ResumeLayout(false);
            this.pnlHd.ResumeLayout(false);
            this.panelPict.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

		/// <summary>
		/// Shows the device's table (the sensor table on "Sensorlinearisierung") in the editor.
		/// </summary>
		protected override bool AddInitialisation()
		{
			// The page name picks the table pair: the sensor tables on "Sensorlinearisierung",
			// otherwise the unindexed LinTabX/LinTabY, whatever blockNo is. Both arrays are sized
			// from ivX, so ivY must hold at least as many entries as ivX.
			bool sensor = pg.Name == "Sensorlinearisierung";
			InstanceVariableArray ivX = devData.GetVariable(sensor ? "SensLinTabX" : "LinTabX") as InstanceVariableArray;
			InstanceVariableArray ivY = devData.GetVariable(sensor ? "SensLinTabY" : "LinTabY") as InstanceVariableArray;
			SimpleLinCurve curve = new SimpleLinCurve();
			curve.Xp = new double[ivX.Variables.Count];
			curve.Yp = new double[ivX.Variables.Count];
			for (int i = 0; i < ivX.Variables.Count; i++)
			{
				curve.Xp[i] = ivX.Variables[i].ValueDbl;
				curve.Yp[i] = ivY.Variables[i].ValueDbl;
			}
			// Context is assigned before Initialize, which receives the curve, the "bitmaps"
			// folder under the DTM path, and the dictionary.
			linTabEditor1.Context = context;
			linTabEditor1.Initialize(curve, System.IO.Path.Combine(context.DtmPath, "bitmaps"), dictionary);
			return true;
		}

		#region GUI Events
		/// <summary>
		/// Runs on every editor change. It first confirms editing if it is locked, then writes the
		/// edited curve into the device table that the page name selects. Finally it passes the
		/// selected point to showPicture.
		/// </summary>
		private void linTabEditor1_OnChanged(object sender)
		{
			if(this.linTabEditor1.CellSelected && !this.linTabEditor1.ChangingEnabled)
			{
				// Editing a selected cell while changes are locked needs the user's OK. On Cancel,
				// focus moves to the panel and the handler returns before reading or writing any
				// data.
				if(context.SpecificFunctionContext.FdtQuestionBox(this.linTabEditor1.ChangingEnabledMessage,MessageBoxButtons.OKCancel) == DialogResult.OK)
                    this.linTabEditor1.ChangingEnabled = true;
				else
				{
					panelParameter.Focus();  //  late binding bugfix
					return;
				}
			}
			bool dataChanged = false;
			// The editor's current curve. It is read once and used by both page branches and by
			// the final showPicture call.
			LinCurveDefinition lin = linTabEditor1.GetData();
			
			if(this.pg.Name == "Sensorlinearisierung" && null != devData)
			{
                InstanceVariableArray ivX = devData.GetVariable("SensLinTabX") as InstanceVariableArray;
                InstanceVariableArray ivY = devData.GetVariable("SensLinTabY") as InstanceVariableArray;

				// Invalid editor data is never copied into the table. Both arrays are only flagged
				// invalidModified, and the page is notified with false.
				if (!linTabEditor1.CorrectData)
				{
					ivX.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
					ivY.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
					OnParameterChanged(false);
				}
				else
				{
					//  checking if input data  changed
					double oldValX=double.MinValue;
					// The previous point starts at double.MinValue, so the first point can never
					// count as a repeated zero.
					double oldValY=double.MinValue;

					for(int i=0;i<lin.Xp.Length;i++)
					{
						// Editor points beyond the device array's length are skipped, so a longer
						// curve is cut to the table size.
						if(i<ivX.Variables.Count)
						{
							double valX = lin.Xp[i];
							double valY = lin.Yp[i];

							// A 0/0 point whose X is below the previous X is a repeated zero. For
							// example, with X values 0, 5, 0 and Y of 0 at the third point, that
							// point becomes 10000/10000 in both the curve and the table.
							if(valX < oldValX && valX == 0 && valY == 0)
							{   // duplicated 0.0
								lin.Xp[i] = 10000;
								valX=10000;
								lin.Yp[i] = 10000;
								valY=10000;
							}

							// Only entries that differ after rounding to iNumberFormatInfo places
							// are written and marked offline-changed. Any such write sets
							// dataChanged.
							if(Math.Round(ivX.Variables[i].ValueDbl,iNumberFormatInfo) != Math.Round(valX,iNumberFormatInfo))
							{
								ivX.Variables[i].ValueDbl = valX;
								ivX.Variables[i].SetOfflineChanged();
								dataChanged=true;
							}
							if(Math.Round(ivY.Variables[i].ValueDbl,iNumberFormatInfo) != Math.Round(valY,iNumberFormatInfo))
							{
								ivY.Variables[i].ValueDbl = valY;
								ivY.Variables[i].SetOfflineChanged();
								dataChanged=true;
							}
							oldValX=valX;
							oldValY=valY;
						}
					}

					if(dataChanged)
					{
						// The serialized curve is stored in ivX only when at least one element
						// changed, after the per-element writes.
						ivX.ValueStr = lin.Serialize();  //  needed as trigger
						ivX.SetOfflineChanged();
						ivY.SetOfflineChanged();
						base.OnParameterChanged(false);
						// The change marker stays visible until OnParameterStatusChanged hides it.
						this.pictureBox1.Visible=true;
					}
				}
			}

			if(this.pg.Name == "LinearisierungTabelle" && null != devData)
			{
				// The curve is serialized here, before the loop below runs, and stored in
				// ivX.ValueStr only if an element changed.
				String str = lin.Serialize();
                InstanceVariableArray ivX;
                InstanceVariableArray ivY;

                // Table selection: block 0 uses the unindexed tables. Blocks below 128 read their
                // LT table number from the block's FbLinearisationTypeSel, and 128 and above use
                // blockNo as the LT index directly. For example, if block 2's selector holds 1, LT
                // 1's tables are edited.
                if (blockNo == 0)               // process value
                {
                    ivX = devData.GetVariable("LinTabX") as InstanceVariableArray;
                    ivY = devData.GetVariable("LinTabY") as InstanceVariableArray;
                }
                else
                {
                    int no = blockNo;
                    if(blockNo < 128)  no=devData.GetVariable("FbLinearisationTypeSel", "FB", blockNo).ValueInt;
                    ivX = devData.GetVariable("LinTabX", "LT", no) as InstanceVariableArray;
                    ivY = devData.GetVariable("LinTabY", "LT", no) as InstanceVariableArray;
                }

				if (!linTabEditor1.CorrectData)
				{
					ivX.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
					ivY.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
					OnParameterChanged(false);
				}
				else
				{
					//  checking if input data  changed
					double oldValX=double.MinValue;
					double oldValY=double.MinValue;
                    // The sub-device id is used only to choose the repeated-zero rule below.
                    ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(devData.GetVariable("SubDeviceType").ValueStr);

					for(int i=0;i<lin.Xp.Length;i++)
					{
						if(i<ivX.Variables.Count)
						{
							double valX = lin.Xp[i];
							double valY = lin.Yp[i];

							if(valX < oldValX && valX == 0 && valY == 0)
							{   // duplicated 0.0
								#region modify max/min-scaling data
                                // Only on platform "P3" or for the barDif measuring type is a
                                // repeated 0/0 replaced, here by 100/100. Otherwise the point
                                // stays 0/0 and is written as is.
                                if (context.Plattform == "P3" || id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                                {
                                    lin.Xp[i] = 100;
                                    valX = 100;
                                    lin.Yp[i] = 100;
                                    valY = 100;
                                }
                            	#endregion
							}


							// The comparison works on values rounded to three places, times 1000,
							// truncated to int. For example, 12.3456 rounds to 12.346, which gives
							// 12346 or the adjacent integer from truncation; either way both sides
							// go through the same steps.
							if((int)(Math.Round(ivX.Variables[i].ValueDbl,iNumberFormatInfo)*1000) != (int)(Math.Round(valX,iNumberFormatInfo)*1000)) //  roundings done because of no change detection
							{
								ivX.Variables[i].ValueDbl = valX;
								ivX.Variables[i].SetOfflineChanged();
								dataChanged=true;
							}
							if((int)(Math.Round(ivY.Variables[i].ValueDbl,iNumberFormatInfo)*1000) != (int)(Math.Round(valY,iNumberFormatInfo)*1000))
							{
								ivY.Variables[i].ValueDbl = valY;
								ivY.Variables[i].SetOfflineChanged();
								dataChanged=true;
							}
							oldValX=valX;
							oldValY=valY;
						}
					}

					if(dataChanged)
					{
						ivX.ValueStr = str;  //  ivY data not checked well
						ivX.SetOfflineChanged();
						ivY.SetOfflineChanged();
						base.OnParameterChanged(false);
						this.pictureBox1.Visible=true;
					}

                    // This runs after every valid edit, whether or not data changed. It makes
                    // ivX's string end with the "<Scaled/>" marker exactly when the scaled column
                    // is shown. Replace removes every occurrence, not only the trailing one.
                    if (linTabEditor1.ShowScaledColumn)
                    {
                        if (!ivX.ValueStr.EndsWith("<Scaled/>"))
                            ivX.ValueStr += "<Scaled/>";
                    }
                    else
                    {
                        if (ivX.ValueStr.EndsWith("<Scaled/>"))
                            ivX.ValueStr = ivX.ValueStr.Replace("<Scaled/>", "");
                    }
				}
			}
			// Non-SimpleLinCurve data passes -1 as the selected index.
			base.showPicture(lin is SimpleLinCurve ? ((SimpleLinCurve)lin).SelectedIndex : -1);
		}

		/// <summary>
		/// Uses the same confirmation as the change handler and the same block-to-table rule. It
		/// strips the "&lt;Scaled/&gt;" marker so the assistant starts in non-scaled mode, then
		/// launches the assistant action for this block.
		/// </summary>
		private void buttonRunAssistent_Click(object sender, System.EventArgs e)
		{
			if(!this.linTabEditor1.ChangingEnabled)
			{
				if(context.SpecificFunctionContext.FdtQuestionBox(this.linTabEditor1.ChangingEnabledMessage,MessageBoxButtons.OKCancel) == DialogResult.OK)
                    this.linTabEditor1.ChangingEnabled = true;
				else
					return;
			}

            // reset non-scaled mode
            InstanceVariableArray iv;

            if (blockNo == 0)               // process value
                iv = devData.GetVariable("LinTabX") as InstanceVariableArray;
            else
            {
                int no = blockNo;
                if (blockNo < 128) no = devData.GetVariable("FbLinearisationTypeSel", "FB", blockNo).ValueInt;
                iv = devData.GetVariable("LinTabX", "LT", no) as InstanceVariableArray;
            }

            // The marker is removed before DoActions, so the assistant sees the table's non-scaled
            // state.
            if (iv.ValueStr.EndsWith("<Scaled/>"))
                iv.ValueStr = iv.ValueStr.Replace("<Scaled/>", "");


            base.DoActions("StartAssistent", "EditLintabAction",blockNo);
		}

		/// <summary>
		/// Does nothing when the device has no variable by this name. A value is written, and the
		/// page notified, only when it differs. For example, on "P3" with 1 stored, checking the
		/// box writes 128.
		/// </summary>
		private void cbSensLinAct_CheckedChanged(object sender, EventArgs e)
		{
			if(null != devData.GetVariable(parNameSensLinState))
			{
				bool valueWritten = false;
                if (context.Plattform == "P3")
                {
                    if (cbSensLinAct.Checked)
                    {
                        if (devData.GetVariable(parNameSensLinState).ValueInt != 128)
                        {
                            devData.GetVariable(parNameSensLinState).ValueInt = 128;
                            devData.GetVariable(parNameSensLinState).SetOfflineChanged();
                            valueWritten = true;
                        }
                    }
                    else
                    {
                        if (devData.GetVariable(parNameSensLinState).ValueInt != 0)
                        {
                            devData.GetVariable(parNameSensLinState).ValueInt = 0;
                            devData.GetVariable(parNameSensLinState).SetOfflineChanged();
                            valueWritten = true;
                        }
                    }
                }
                else
                {
                    if (cbSensLinAct.Checked)
                    {
                        if (devData.GetVariable(parNameSensLinState).ValueInt != 1)
                        {
                            devData.GetVariable(parNameSensLinState).ValueInt = 1;
                            devData.GetVariable(parNameSensLinState).SetOfflineChanged();
                            valueWritten = true;
                        }
                    }
                    else
                    {
                        if (devData.GetVariable(parNameSensLinState).ValueInt != 0)
                        {
                            devData.GetVariable(parNameSensLinState).ValueInt = 0;
                            devData.GetVariable(parNameSensLinState).SetOfflineChanged();
                            valueWritten = true;
                        }
                    }
                }
				// pictureBox2 marks a pending checkbox change until the next status change hides
				// it.
				if(valueWritten)
				{
					OnParameterChanged(false);
					this.pictureBox2.Visible=true;
				}
			}
		}

		#endregion

		#region Base-Class-Overrides
		/// <summary>
		/// Hides both change markers, the table one and the checkbox one, when the base class
		/// reports a parameter status change.
		/// </summary>
		public override void OnParameterStatusChanged()
		{
			this.pictureBox1.Visible=false;
			this.pictureBox2.Visible=false;
		}
		#endregion
        #region ServiceCallback (for real dyn values)

        /// <summary>
        /// Handles dynamic-value messages by finding the percent node that matches the device's bus
        /// and measuring type and showing its formatted value in the editor. Every message type
        /// returns "1".
        /// </summary>
        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            if (messageData.JobType == CommJob.JobTypes.dynamicValues.ToString())
            {
                XmlElement dynVals = (messageData.SpecificData as CsrDynValues).GetDynValues();
                string percentString = "---";
                if (null != dynVals)
                {
                    ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(context.DeviceTypeId);
                    XmlElement xmlPercent = null;

                    // HART buses read "Percent". FF and PB read their SecVal2 for cap, barRel and
                    // barAbs, and SecVal1 otherwise. Any other bus has a value only for barDif.
                    switch (id.BusType)
                    {
                        case ZalvarenSubDeviceId.BusTypes.hart4L:
                        case ZalvarenSubDeviceId.BusTypes.hart2L1:
                        case ZalvarenSubDeviceId.BusTypes.hart2L2:
                            xmlPercent = (XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"Percent\"]");
                            break;
                        case ZalvarenSubDeviceId.BusTypes.ff:
                            switch (id.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                    xmlPercent = (XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"FfSecVal2\"]");
                                    break;
                                default:
                                    xmlPercent = (XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"FfSecVal1\"]");
                                    break;
                            } 
                            break;
                        case ZalvarenSubDeviceId.BusTypes.pb:
                            switch (id.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                    xmlPercent = (XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"PbSecVal2\"]");
                                    break;
                                default:
                                    xmlPercent = (XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"PbSecVal1\"]");
                                    break;
                            } 
                            break;
                        default:
                            switch (id.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                    // The block number is padded to three digits, so block 12
                                    // looks for "MST_012", then its "MW_proz" child.
                                    XmlElement measXml = (XmlElement)dynVals.SelectSingleNode(string.Format("MST_{0}",this.blockNo.ToString("000"))); //  "MST_001"
                                    if (null != measXml)
                                        xmlPercent = (XmlElement)measXml.SelectSingleNode("MW_proz");
                                    break;
                            }
                            break;
                    }

                    if (null != xmlPercent)
                        percentString = xmlPercent.GetAttribute("valueStrFm");
                }
                // "---" is shown when there are no dynamic values or no matching node was found.
                linTabEditor1.DynamicPercentValue = percentString;

                return "1"; //  let all user controls connected update the dynamic values
            }
            else
                return "1";
        }
        #endregion ServiceCallback (for real dyn values)

    }
}
