/*
 * Shows a device's linearization table in two editors that share one table manager, writes edits
 * back to device variables, and shows the effective volume and a live percent value.
 * AddInitialisation must run first: it loads the manager from the device, reads the units,
 * initializes both editors and fills the label. Edits in linTabEditor1 are copied into the LinTabX
 * and LinTabY variables and marked modified, and then linTabEditor2 is rebuilt. pictureBox1 marks
 * pending changes until OnParameterStatusChanged hides it. Row selection is mirrored between the
 * editors, and ServiceCallback sends the matching dynamic percent value to linTabEditor1.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.Remoting;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
	/// <summary>
	/// Linearization page with Dynamic Values and effective volume label 
	/// using Linearization tables.
	/// </summary> 
	public class LinearizationPageBar80 : specialPagePict
	{
        /// <summary>
        /// Table manager shared by both editors; it is created in AddInitialisation, and the change
        /// handler and ShowEffectiveVolume dereference it.
        /// </summary>
        private LinTabManagerBar ltm;
        /// <summary>
        /// Hidden marker that the change handler shows after it stores modified values and
        /// OnParameterStatusChanged hides again.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox1;
        private int iNumberFormatInfo = 3;        
        /// <summary>
        /// Overwritten by GetUnits in AddInitialisation and appended to the distance in the
        /// effective volume label.
        /// </summary>
        private string lengthUnit = "";
        /// <summary>
        /// Number format for that distance, also overwritten by GetUnits.
        /// </summary>
        private string lengthFmt = "0.00";
        /// <summary>
        /// Unit appended to the scaled 100% value in the effective volume label.
        /// </summary>
        private string volumeUnit = "";
        private string flowUnit = "";
        /// <summary>
        /// Narrow editor for the scaled column (USE_SCALED_SF); only its row selection is handled
        /// here, and it is redrawn with RebuildData after linTabEditor1 changes the data.
        /// </summary>
        private LinTabEditorBar80 linTabEditor2;
        private System.Windows.Forms.Label labelEffectiveVol;
        /// <summary>
        /// Editor for the device column (USE_DEVICE_SF); its OnChanged handler is the only path
        /// that writes table values to the device variables.
        /// </summary>
        private LinTabEditorBar80 linTabEditor1;
        private System.ComponentModel.Container components = null;

        public LinearizationPageBar80()
		{
			// Required for Windows Form-Designer support
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form-Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.linTabEditor2 = new ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditorBar80();
            this.labelEffectiveVol = new System.Windows.Forms.Label();
            this.linTabEditor1 = new ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditorBar80();
            this.panelParameter.SuspendLayout();
            this.panelParameter.Controls.Add(this.labelEffectiveVol);
            this.panelParameter.Controls.Add(this.linTabEditor2);
            this.panelParameter.Controls.Add(this.pictureBox1);
            this.panelParameter.Controls.Add(this.linTabEditor1);
            this.panelParameter.Name = "panelParameter";
            this.pnlHd.Name = "pnlHd";
            this.lblHdInfo.Name = "lblHdInfo";
            this.lblHd.Name = "lblHd";
            this.panelPict.Name = "panelPict";
            this.pictureHeader.Name = "pictureHeader";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(6, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(24, 24);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // linTabEditor2
            // 
            this.linTabEditor2.AllValuesEditable = false;
            this.linTabEditor2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.linTabEditor2.CaptionCol1 = null;
            this.linTabEditor2.CaptionCol2 = null;
            this.linTabEditor2.CaptionCol3 = null;
            this.linTabEditor2.ChangingEnabled = true;
            this.linTabEditor2.ChangingEnabledMessage = null;
            this.linTabEditor2.ColumnSelection = ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditorBar80.UseTableAs.USE_SCALED_SF;
            this.linTabEditor2.DynamicPercentValue = "50";
            this.linTabEditor2.LineDeletingAllowed = true;
            this.linTabEditor2.Location = new System.Drawing.Point(424, 8);
            this.linTabEditor2.MaxInputVal = 1.7976931348623157E+308;
            this.linTabEditor2.MaxValCol1 = 100;
            this.linTabEditor2.MaxValCol2 = 100;
            this.linTabEditor2.MaxValues = 33;
            this.linTabEditor2.MinInputVal = -1.7976931348623157E+308;
            this.linTabEditor2.MinValCol1 = 0;
            this.linTabEditor2.MinValCol2 = 0;
            this.linTabEditor2.Name = "linTabEditor2";
            this.linTabEditor2.NumberFormat = "0.000";
            this.linTabEditor2.NumberFormatDevice = "0.000";
            this.linTabEditor2.NumberFormatScaled = "0.000";
            this.linTabEditor2.SelectedIndex = 0;
            this.linTabEditor2.SelectionBackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(255)), ((byte)(192)));
            this.linTabEditor2.ShowAllValues = false;
            this.linTabEditor2.Size = new System.Drawing.Size(80, 150);
            this.linTabEditor2.TabIndex = 3;
            this.linTabEditor2.OnCurrentRowChanged += new ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditorBar80.OnCurrentRowChangedEvent(this.linTabEditor2_OnCurrentRowChanged);
            // 
            // labelEffectiveVol
            // 
            this.labelEffectiveVol.Location = new System.Drawing.Point(296, 8);
            this.labelEffectiveVol.Name = "labelEffectiveVol";
            this.labelEffectiveVol.Size = new System.Drawing.Size(112, 112);
            this.labelEffectiveVol.TabIndex = 0;
            this.labelEffectiveVol.Text = "Nutzinhalt...";
            this.labelEffectiveVol.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // linTabEditor1
            // 
            this.linTabEditor1.AllValuesEditable = false;
            this.linTabEditor1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left)));
            this.linTabEditor1.CaptionCol1 = null;
            this.linTabEditor1.CaptionCol2 = null;
            this.linTabEditor1.CaptionCol3 = null;
            this.linTabEditor1.ChangingEnabled = true;
            this.linTabEditor1.ChangingEnabledMessage = null;
            this.linTabEditor1.ColumnSelection = ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditorBar80.UseTableAs.USE_DEVICE_SF;
            this.linTabEditor1.DynamicPercentValue = "50";
            this.linTabEditor1.LineDeletingAllowed = true;
            this.linTabEditor1.Location = new System.Drawing.Point(32, 8);
            this.linTabEditor1.MaxInputVal = 1.7976931348623157E+308;
            this.linTabEditor1.MaxValCol1 = 100;
            this.linTabEditor1.MaxValCol2 = 100;
            this.linTabEditor1.MaxValues = 33;
            this.linTabEditor1.MinInputVal = -1.7976931348623157E+308;
            this.linTabEditor1.MinValCol1 = 0;
            this.linTabEditor1.MinValCol2 = 0;
            this.linTabEditor1.Name = "linTabEditor1";
            this.linTabEditor1.NumberFormat = "0.000";
            this.linTabEditor1.NumberFormatDevice = "0.000";
            this.linTabEditor1.NumberFormatScaled = "0.000";
            this.linTabEditor1.SelectedIndex = 0;
            this.linTabEditor1.SelectionBackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(255)), ((byte)(192)));
            this.linTabEditor1.ShowAllValues = false;
            this.linTabEditor1.Size = new System.Drawing.Size(392, 150);
            this.linTabEditor1.TabIndex = 4;
            this.linTabEditor1.OnChanged += new ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditBase.OnChangedEventHandler(this.linTabEditor1_OnChanged);
            this.linTabEditor1.OnCurrentRowChanged += new ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditorBar80.OnCurrentRowChangedEvent(this.linTabEditor1_OnCurrentRowChanged);
            // 
            // LinearizationPageBar80
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(512, 342);
            this.Name = "LinearizationPageBar80";
            this.panelParameter.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Takes the device's linearisation into the table manager both editors show.
        /// </summary>
        protected override bool AddInitialisation()
        {
            // Uses this page's blockNo, while ShowEffectiveVolume builds its argument with block
            // 0.
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
            ltm = new LinTabManagerBar();
            // Loading has to come first because GetUnits reads ltm.ScalingUnit.
            ltm.LoadFromDevice(arg);
            LinTabManagerBase.GetUnits(arg, ltm.ScalingUnit, out lengthUnit, out volumeUnit, out lengthFmt);
            // Both editors receive the same ltm instance, so a change made through one is in the
            // data the other shows once it is rebuilt.
            linTabEditor1.Initialize(ltm);
            linTabEditor2.Initialize(ltm);
            // Called last because the label text needs the units filled in above.
            ShowEffectiveVolume();
            return true;
        }

        private void linTabEditor1_OnChanged(object sender)
        {
            // If a cell is selected while changing is disabled, the user is asked; OK enables
            // changing, and Cancel moves focus to the panel and returns before anything is
            // written.
            if (linTabEditor1.CellSelected && (!linTabEditor1.ChangingEnabled))
                if (context.SpecificFunctionContext.FdtQuestionBox(linTabEditor1.ChangingEnabledMessage, MessageBoxButtons.OKCancel) == DialogResult.OK)
                    linTabEditor1.ChangingEnabled = true;
                else
                {
                    panelParameter.Focus();
                    return;
                }

            bool dataChanged = false;

            // With no device data, nothing is written, but the picture and the label below are
            // still refreshed.
            if (devData != null)
            {
                InstanceVariableArray xVar = (InstanceVariableArray)devData.GetVariable("LinTabX");
                InstanceVariableArray yVar = (InstanceVariableArray)devData.GetVariable("LinTabY");
                // yVar is read with the same index, so it is walked as if it had at least as many
                // items as xVar.
                for (int ii = 0; ii < xVar.Variables.Count; ii++)
                {
                    double valNew = 0;
                    // Items are found by a name built from the array ID and the index.
                    InstanceVariable ivar = xVar.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(xVar.ID, ii));
                    // Index 0 is forced to 0, and indices 1 to Count-2 copy the table point. Every
                    // index from Count-1 upward is forced to 100. Example: with 4 points and 6
                    // variables, ii=0 gives 0, ii=1 and 2 give Pts[1] and Pts[2], and ii=3, 4 and
                    // 5 give 100.
                    if (ii < ltm.PercentTable.Pts.Count - 1)
                        valNew = (ii == 0) ? 0 : (double)ltm.PercentTable.Pts[ii].X;
                    else
                        valNew = (double)100;

                    // Both sides are rounded to 3 decimals, so differences past that do not count:
                    // 12.3454 and 12.3449 both become 12.345 and nothing is written.
                    if (Math.Abs(Math.Round(ivar.ValueDbl, 3) - Math.Round(valNew, 3)) > 0.0001)
                    {
                        dataChanged = true;
                        ivar.ValueDbl = valNew;
                        ivar.Status = InstanceDataStatusTypes.validModified;
                    }

                    // The Y value is built with the same index mapping as X.
                    ivar = yVar.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(yVar.ID, ii));
                    if (ii < ltm.PercentTable.Pts.Count - 1)
                        valNew = (ii == 0) ? 0 : (double)ltm.PercentTable.Pts[ii].Y;
                    else
                        valNew = (double)100;

                    if (Math.Abs(Math.Round(ivar.ValueDbl, 3) - Math.Round(valNew, 3)) > 0.0001)
                    {
                        dataChanged = true;
                        ivar.ValueDbl = valNew;
                        ivar.Status = InstanceDataStatusTypes.validModified;
                    }
                }

                // Only a real change flags both arrays offline-changed, notifies the base page,
                // shows the marker and rebuilds the second editor.
                if (dataChanged)
                {
                    xVar.SetOfflineChanged();
                    yVar.SetOfflineChanged();
                    base.OnParameterChanged(false);
                    pictureBox1.Visible = true;
                    linTabEditor2.RebuildData();
                }
            }
            // Runs on every call, even when no value changed.
            base.showPicture(linTabEditor1.SelectedIndex);
            ShowEffectiveVolume();
        }

        /// <summary>
        /// Show the label with the effective volume factor/percent.
        /// </summary>
        private void ShowEffectiveVolume()
        {
            // ScalingFormat gives the number of decimals; with 2 the format is "0.00", so a
            // Scale100 of 1234.5 prints as 1234.50.
            string scale100Text = ltm.Scale100.ToString("0." + new string('0', ltm.ScalingFormat)) + " " + volumeUnit;
            // Span between the 100% and 0% adjustment heights above the vessel bottom; for
            // example, 5.0 minus 1.0 gives 4.0.
            string dist100Text = (ltm.Adj100FromVesselBottom - ltm.Adj0FromVesselBottom).ToString((lengthFmt)) + " " + lengthUnit;

            P3BarFunctions fp = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument dtmMethodArgs = new DtmMethodArgument(devData, context, dictionary, 0, paramList);
            string varLabel = "";
            // Both dictionary texts get the same two arguments; only the wording depends on
            // whether the unit is a distance.
            if (fp.IsDistanceUnit(dtmMethodArgs))
                varLabel = dictionary.Text("userA_sId_130326_103759", scale100Text, dist100Text);
            else
                varLabel = dictionary.Text("userB_sId_130730_151514", scale100Text, dist100Text);

            labelEffectiveVol.Text = varLabel;
        }

        /// <summary>
        /// Something changed (like filter constant or write job was completed). So the picture must be removed.
        /// </summary>
        public override void OnParameterStatusChanged()
        {
            // Hides the pending-change marker that linTabEditor1_OnChanged shows.
            pictureBox1.Visible = false;
        }

        /// <summary>
        /// Called by the communication for services.
        /// Will be called 
        /// by CyclicVariableToUpdate service with the xml document containing the data (displayed in the detail view)
        /// </summary>
        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            // Only dynamic-value jobs are handled; every path returns "1".
            if (messageData.JobType == CommJob.JobTypes.dynamicValues.ToString())
            {
                // "---" stays displayed when no dynamic values arrive or no matching element is
                // found.
                string linperc = "---";
                XmlElement dv = (messageData.SpecificData as CsrDynValues).GetDynValues();
                if (dv != null)
                {
                    ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                    XmlElement dynVal = null;

                    // HART buses read Percent. FF and PB read SecVal2 for the bar measuring types
                    // and SecVal1 otherwise. Any other bus leaves dynVal null.
                    switch (subDevId.BusType)
                    {
                        case ZalvarenSubDeviceId.BusTypes.hart4L:
                        case ZalvarenSubDeviceId.BusTypes.hart2L1:
                        case ZalvarenSubDeviceId.BusTypes.hart2L2:
                            dynVal = (XmlElement)dv.SelectSingleNode("DynVal[@name=\"Percent\"]");
                            break;
                        case ZalvarenSubDeviceId.BusTypes.ff:
                            switch (subDevId.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                    dynVal = (XmlElement)dv.SelectSingleNode("DynVal[@name=\"FfSecVal2\"]");
                                    break;
                                default:
                                    dynVal = (XmlElement)dv.SelectSingleNode("DynVal[@name=\"FfSecVal1\"]");
                                    break;
                            }
                            break;
                        case ZalvarenSubDeviceId.BusTypes.pb:
                            switch (subDevId.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                    dynVal = (XmlElement)dv.SelectSingleNode("DynVal[@name=\"PbSecVal2\"]");
                                    break;
                                default:
                                    dynVal = (XmlElement)dv.SelectSingleNode("DynVal[@name=\"PbSecVal1\"]");
                                    break;
                            }
                            break;

                        // Only barRel is handled on vbus; other measuring types leave dynVal null.
                        case ZalvarenSubDeviceId.BusTypes.vbus:
                            switch (subDevId.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                                    // The block element name uses a three-digit block number; for
                                    // example, blockNo 5 gives "MST_005".
                                    XmlElement dynBlockElement = (XmlElement)dv.SelectSingleNode(String.Format("MST_{0}", this.blockNo.ToString("000")));
                                    if (dynBlockElement != null)
                                        dynVal = (XmlElement)dynBlockElement.SelectSingleNode("MW_proz");
                                    break;
                            }
                            break;
                    }
                    if (dynVal != null)
                        linperc = dynVal.GetAttribute("valueStrFm");
                }
                // Only linTabEditor1 receives the live percent value.
                linTabEditor1.DynamicPercentValue = linperc;
                return "1";
            }
            else
                return "1";
        }

        private void linTabEditor1_OnCurrentRowChanged(int row)
        {
            // Keeps the selected row in the second editor in step with the first.
            this.linTabEditor2.SelectedIndex = row;
        }

        private void linTabEditor2_OnCurrentRowChanged(int row)
        {
            // Mirrors the second editor's selection back to the first.
            this.linTabEditor1.SelectedIndex = row;
        }
	}
}
