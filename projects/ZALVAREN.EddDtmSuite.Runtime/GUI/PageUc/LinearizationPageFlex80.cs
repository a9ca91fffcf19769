/*
 * Hosts a linearisation table page with two table editors that share one LinTabManager loaded from
 * the device. The left editor works on the table as percent values and the right one as echo
 * values. AddInitialisation must run before any editing, because it creates that manager, reads
 * the units and fills both editors. Edits in the left editor are copied back into the device
 * variables LinTabX and LinTabY and flagged as offline changes, after which the right editor is
 * rebuilt and the usable-volume label is refreshed. Selected rows are mirrored between the two
 * editors, and dynamic-value callbacks push the live percent reading into the left editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
    public class LinearizationPageFlex80 : specialPagePict
    {
        /// <summary>
        /// Stays null until AddInitialisation creates it, so the change handler and
        /// ShowEffectiveVolume must not run before then; both editors are initialised on this same
        /// instance.
        /// </summary>
        LinTabManager ltm;
        private LinTabEditorFlex80 linTabEditor1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private LinTabEditorFlex80 linTabEditor2;
        private Label labelEffectiveVol;
        private int iNumberFormatInfo = 3;
        /// <summary>
        /// These unit and format fields are overwritten by the out parameters of
        /// LinTabManagerBase.GetUnits during AddInitialisation, so the initial values only hold
        /// until then.
        /// </summary>
        private string lengthUnit = "";
        private string lengthFmt = "0.00";
        private string volumeUnit = "";   

        public LinearizationPageFlex80()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        #region Component Designer generated code
        private System.ComponentModel.Container components = null;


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

        #region Eigene Methoden
        /// <summary>
        /// Places all four controls inside the inherited panelParameter. The percent editor sits at
        /// x=32 and is 392 wide, and the echo editor starts right after it at x=424; both are
        /// capped at 33 values. The 24x24 picture box starts hidden and serves as a changed-marker.
        /// </summary>
        private void InitializeComponent()
        {
            this.linTabEditor1 = new LinTabEditorFlex80();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.linTabEditor2 = new ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditorFlex80();
            this.labelEffectiveVol = new System.Windows.Forms.Label();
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
            this.linTabEditor1.ColumnSelection = LinTabEditorFlex80.UseTableAs.Percent;
            this.linTabEditor1.DynamicPercentValue = "50";
            this.linTabEditor1.Location = new System.Drawing.Point(32, 8);
            this.linTabEditor1.MaxInputVal = 1.7976931348623157E+308;
            this.linTabEditor1.MaxValCol1 = 100;
            this.linTabEditor1.MaxValCol2 = 100D;
            this.linTabEditor1.MaxValues = 33;
            this.linTabEditor1.MinInputVal = -1.7976931348623157E+308;
            this.linTabEditor1.MinValCol1 = 0;
            this.linTabEditor1.MinValCol2 = 0D;
            this.linTabEditor1.Name = "linTabEditor1";
            this.linTabEditor1.NumberFormat = "0.000";
            this.linTabEditor1.NumberFormatDevice = "0.000";
            this.linTabEditor1.NumberFormatScaled = "0.000";
            this.linTabEditor1.SelectedIndex = 0;
            this.linTabEditor1.SelectionBackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.linTabEditor1.ShowAllValues = false;
            this.linTabEditor1.Size = new System.Drawing.Size(392, 150);
            this.linTabEditor1.TabIndex = 0;
            this.linTabEditor1.OnCurrentRowChanged += new LinTabEditorFlex80.OnCurrentRowChangedEvent(linTabEditor1_OnCurrentRowChanged);
            this.linTabEditor1.OnChanged += new ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditBase.OnChangedEventHandler(this.linTabEditor1_OnChanged);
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
            this.linTabEditor2.ColumnSelection = ZALVAREN.EddDtmSuite.Runtime.Tank.LinTabEditorFlex80.UseTableAs.Echo;
            this.linTabEditor2.DynamicPercentValue = "50";
            this.linTabEditor2.Location = new System.Drawing.Point(424, 8);
            this.linTabEditor2.MaxInputVal = 1.7976931348623157E+308;
            this.linTabEditor2.MaxValCol1 = 100;
            this.linTabEditor2.MaxValCol2 = 100D;
            this.linTabEditor2.MaxValues = 33;
            this.linTabEditor2.MinInputVal = -1.7976931348623157E+308;
            this.linTabEditor2.MinValCol1 = 0;
            this.linTabEditor2.MinValCol2 = 0D;
            this.linTabEditor2.Name = "linTabEditor2";
            this.linTabEditor2.NumberFormat = "0.000";
            this.linTabEditor2.NumberFormatDevice = "0.000";
            this.linTabEditor2.NumberFormatScaled = "0.000";
            this.linTabEditor2.SelectedIndex = 0;
            this.linTabEditor2.SelectionBackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.linTabEditor2.ShowAllValues = false;
            this.linTabEditor2.Size = new System.Drawing.Size(80, 150);
            this.linTabEditor2.TabIndex = 3;
            this.linTabEditor2.OnCurrentRowChanged += new LinTabEditorFlex80.OnCurrentRowChangedEvent(linTabEditor2_OnCurrentRowChanged);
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
            // LinearizationPageFlex80
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(512, 342);
            this.Name = "LinearizationPageFlex80";
            this.panelParameter.ResumeLayout(false);
        }
        #endregion
        #endregion

        /// <summary>
        /// Takes the device's linearisation into the table manager both editors show.
        /// </summary>
        protected override bool AddInitialisation()
        {
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
            ltm = new LinTabManager();
            ltm.LoadFromDevice(arg);
            // Runs after LoadFromDevice because it reads ltm.ScalingUnit, which the load has to
            // fill first.
            LinTabManagerBase.GetUnits(arg, ltm.ScalingUnit, out lengthUnit, out volumeUnit, out lengthFmt);
            linTabEditor1.Initialize(ltm);
            linTabEditor2.Initialize(ltm);
            ShowEffectiveVolume();
            return true;
        }

        private void linTabEditor1_OnChanged(object sender)
        {
            // A cell edit while changing is locked asks the user to confirm. OK unlocks the editor
            // for the rest of the session; Cancel moves focus away and returns before anything is
            // written to the device variables.
            if (linTabEditor1.CellSelected && linTabEditor1.ChangingEnabled == false)
            {
                if (context.SpecificFunctionContext.FdtQuestionBox(linTabEditor1.ChangingEnabledMessage, MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    linTabEditor1.ChangingEnabled = true;

                }
                else
                {
                    panelParameter.Focus();
                    return;
                };
            };
            bool bChanged = false;
            if (devData != null)
            {
                InstanceVariableArray ivaX = (InstanceVariableArray)devData.GetVariable("LinTabX");
                InstanceVariableArray ivaY = (InstanceVariableArray)devData.GetVariable("LinTabY");
                // Walks every slot of the device arrays, not just the table's points, so slots
                // beyond the table are filled as well.
                for (int i = 0; i < ivaX.Variables.Count; ++i)
                {
                    double dVal = 0.0;
                    InstanceVariable iv = ivaX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(ivaX.ID, i));
                    // The first slot is forced to 0, and every slot from Pts.Count-1 upward is
                    // forced to 100; the last table point itself is not read. Example: with 5
                    // points and 33 slots, slot 0 gets 0, slots 1 to 3 get Pts[1..3].X, and slots
                    // 4 to 32 get 100.
                    if (i < ltm.PercentTable.Pts.Count - 1) dVal = (i == 0) ? 0 : ltm.PercentTable.Pts[i].X; else dVal = 100;
                    // Both sides are rounded to three decimals first, so only a change visible at
                    // that precision counts. For example, 12.3456 against 12.3459 both become
                    // 12.346 and are left alone, while 12.3456 against 12.3446 become 12.346 and
                    // 12.345 and are written.
                    if (Math.Abs(Math.Round(iv.ValueDbl, 3) - Math.Round(dVal, 3)) > 0.0001)
                    {
                        bChanged = true;
                        iv.ValueDbl = dVal;
                        iv.Status = InstanceDataStatusTypes.validModified;
                    };
                    iv = ivaY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(ivaY.ID, i));
                    if (i < ltm.PercentTable.Pts.Count - 1) dVal = (i == 0) ? 0 : ltm.PercentTable.Pts[i].Y; else dVal = 100;
                    if (Math.Abs(Math.Round(iv.ValueDbl, 3) - Math.Round(dVal, 3)) > 0.0001)
                    {
                        bChanged = true;
                        iv.ValueDbl = dVal;
                        iv.Status = InstanceDataStatusTypes.validModified;
                    };
                };
                // The offline flags, the parameter-changed notice, the marker and the rebuild of
                // the echo editor only happen when at least one slot actually differed.
                if (bChanged)
                {
                    ivaX.SetOfflineChanged();
                    ivaY.SetOfflineChanged();

                    this.OnParameterChanged(false);
                    pictureBox1.Visible = true;
                    // The echo editor displays the same manager, so it has to be rebuilt to
                    // reflect the new percent points.
                    linTabEditor2.RebuildData();
                };
            };
            showPicture(linTabEditor1.SelectedIndex);
            ShowEffectiveVolume();
        }

        private void ShowEffectiveVolume()
        {
            // Nutzvolumen
            string sMaxVal = ltm.Scale100.ToString("0." + "".PadLeft(ltm.ScalingFormat, '0')) + " " + volumeUnit;
            // Nutzbereich
            string sEcho100 = (ltm.AdjDist0 - ltm.AdjDist100).ToString(lengthFmt) + " " + lengthUnit;
            string sText = dictionary.Text("Editor_sId_130326_103759", sMaxVal, sEcho100);
            labelEffectiveVol.Text = sText;
        }

        public override void OnParameterStatusChanged()
        {
            // Hides the changed-marker that the edit handler shows once a change has been written.
            pictureBox1.Visible = false;
        }

        #region Dynamik

        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            // Other job types leave the editor's dynamic value untouched; the method returns "1"
            // in every case.
            if (messageData.JobType == CommJob.JobTypes.dynamicValues.ToString())
            {
                System.Xml.XmlElement xeDynValues = (messageData.SpecificData as CsrDynValues).GetDynValues();
                // Stays "---" when no dynamic values arrive or when no matching element is found
                // for the device type.
                string sPercentValue = "---";
                if (xeDynValues != null)
                {
                    ZalvarenSubDeviceId vsdId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                    System.Xml.XmlElement xeDynVal = null;
                    // The source element depends on the bus: the HART variants read "Percent". For
                    // FF and PB, the puls, fmcw and son measuring types read SecVal2, and all
                    // other types read SecVal1.
                    switch (vsdId.BusType)
                    {
                        case ZalvarenSubDeviceId.BusTypes.hart4L :
                        case ZalvarenSubDeviceId.BusTypes.hart2L1 :
                        case ZalvarenSubDeviceId.BusTypes.hart2L2 :
                            xeDynVal = (System.Xml.XmlElement)xeDynValues.SelectSingleNode("DynVal[@name=\"Percent\"]");
                            break;
                        case ZalvarenSubDeviceId.BusTypes.ff :
                            switch (vsdId.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                                case ZalvarenSubDeviceId.MeasuringTypes.fmcw:
                                case ZalvarenSubDeviceId.MeasuringTypes.son:
                                    xeDynVal = (System.Xml.XmlElement)xeDynValues.SelectSingleNode("DynVal[@name=\"FfSecVal2\"]");
                                    break;
                                default:
                                    xeDynVal = (System.Xml.XmlElement)xeDynValues.SelectSingleNode("DynVal[@name=\"FfSecVal1\"]");
                                    break;
                            }
                            break;
                        case ZalvarenSubDeviceId.BusTypes.pb :
                            switch (vsdId.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                                case ZalvarenSubDeviceId.MeasuringTypes.fmcw:
                                case ZalvarenSubDeviceId.MeasuringTypes.son:
                                    xeDynVal = (System.Xml.XmlElement)xeDynValues.SelectSingleNode("DynVal[@name=\"PbSecVal2\"]");
                                    break;
                                default:
                                    xeDynVal = (System.Xml.XmlElement)xeDynValues.SelectSingleNode("DynVal[@name=\"PbSecVal1\"]");
                                    break;
                            }
                            break;
                        default:
                            // On any other bus, only the flex measuring type yields a value; every
                            // other type leaves xeDynVal null.
                            switch (vsdId.MeasType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                                // Multisensor für Flexis-80
                                System.Xml.XmlElement xeMs = 
                                        (System.Xml.XmlElement)xeDynValues.SelectSingleNode(string.Format("MST_{0}", blockNo.ToString("000")));
                                    // The multisensor node is named after the block number padded
                                    // to three digits, so block 7 looks up "MST_007", and its
                                    // "MW_proz" child is then read.
                                    if (xeMs != null)
                                        xeDynVal = (System.Xml.XmlElement)xeMs.SelectSingleNode("MW_proz"); // Level
                                    break;
                            }
                            break;
                    }
                    if (xeDynVal != null)
                        sPercentValue = xeDynVal.GetAttribute("valueStrFm");
                }
                linTabEditor1.DynamicPercentValue = sPercentValue;
            }
            return "1";
        }

        #endregion

        private void linTabEditor1_OnCurrentRowChanged(int row)
        {
            // Keeps both editors on the same row, because they show two views of the same table
            // points.
            linTabEditor2.SelectedIndex = row;
        }

        private void linTabEditor2_OnCurrentRowChanged(int row)
        {
            linTabEditor1.SelectedIndex = row;
        }

    }
}
