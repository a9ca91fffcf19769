/*
 * Runs the single calculation step of the dielectric assistant on platforms other than P3. The
 * page shows a picture and one float field whose unit follows the DeviceUnit variable. The field
 * stays disabled until the first dynamic-values callback fills it with the difference between the
 * LevelInterface and Level readings. Starting the action sends the entered level as an erCalculate
 * job. The reply either stores the returned DcValue in the DielectricConstVal variable or shows a
 * message chosen by DcState.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary ;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public partial class DielectricCalculateAction : AssistentPageBase
   {
      private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBox1;
      private System.Xml.XmlDocument xmlDoc;
      private System.Windows.Forms.PictureBox pictureArea;

      private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen ;

      /// <summary>
      /// Holds the last level difference computed from dynamic values, starting at 1.0.
      /// CallbackMessage writes it on every dynamic-values update, whether or not the field is
      /// filled.
      /// </summary>
      private double DielectricCalculateDefault=1.0;
		private System.ComponentModel.Container components = null;

		public DielectricCalculateAction()
		{
         InitializeComponent();
        }

       protected override void Dispose( bool disposing )
       {
         if( disposing )
           if(components != null)  
             components.Dispose();
         base.Dispose( disposing );
       }

      #region Designer generated code

       private void InitializeComponent()
       {
          this.sgTextBox1 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
          this.pictureArea = new System.Windows.Forms.PictureBox();
          this.panelPicture.SuspendLayout();
          this.panelEdit.SuspendLayout();
          this.panelHeader.SuspendLayout();
          this.SuspendLayout();
          // 
          // panelPicture
          // 
          this.panelPicture.Controls.Add(this.pictureArea);
          this.panelPicture.Name = "panelPicture" ;
          this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
          this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
          // 
          // panelEdit
          // 
          this.panelEdit.Controls.Add(this.sgTextBox1);
          this.panelEdit.Location = new System.Drawing.Point(0, 232) ;
          this.panelEdit.Name = "panelEdit" ;
          this.panelEdit.Size = new System.Drawing.Size(592, 152);
          this.panelHeader.Name = "panelHeader" ;
          this.labelHeader.Name = "labelHeader" ;
          this.lblHdInfo.Name = "lblHdInfo" ;
          this.vvoProgressBar1.Name = "vvoProgressBar1" ;
          // 
          // sgTextBox1
          // 
          this.sgTextBox1.CurrentUnit = "";
          this.sgTextBox1.CurrentValue  = null;
          this.sgTextBox1.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
          this.sgTextBox1.Format  = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
          this.sgTextBox1.FormatInfo = 0;
          this.sgTextBox1.HelpLink = null;
          this.sgTextBox1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
          this.sgTextBox1.Label  = null;
          this.sgTextBox1.Location = new System.Drawing.Point(32, 24) ;
          this.sgTextBox1.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
          this.sgTextBox1.MeasValueStatusSymbolInfo = "";
          this.sgTextBox1.Name = "sgTextBox1" ;
          this.sgTextBox1.Readonly = false;
          this.sgTextBox1.Size = new System.Drawing.Size(504, 24);
          this.sgTextBox1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
          this.sgTextBox1.TabIndex = 2;
          this.sgTextBox1.ToolTip = null;
          this.sgTextBox1.ToolTipStatus = null;
          this.sgTextBox1.ValueForeColor = System.Drawing.SystemColors.ControlText;
          // 
          // pictureArea
          // 
          this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
          this.pictureArea.Location = new System.Drawing.Point(0, 36) ;
          this.pictureArea.Name = "pictureArea" ;
          this.pictureArea.Size = new System.Drawing.Size(592, 164);
          this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
          this.pictureArea.TabIndex = 4;
          this.pictureArea.TabStop = false;
          // 
          // DielectricCalculateAction
          // 
          this.Name = "DielectricCalculateAction" ;
          this.panelPicture.ResumeLayout(false);
          this.panelEdit.ResumeLayout(false);
          this.panelHeader.ResumeLayout(false);
          this.ResumeLayout(false);
       }
      #endregion

      protected override System.Boolean initPage()
      {
         sgTextBox1.Label = arg.Dictionary.Text("jdoe_sId_235");

         UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);

         string unit = ul.Unit(arg.Variables.GetVariable("DeviceUnit").ValueInt);
         sgTextBox1.CurrentUnit = unit;
         // Disabled here so CallbackMessage can recognise the first dynamic-values update: only
         // while the field is disabled does it write the difference into it and enable it.
         this.sgTextBox1.Enabled = false;

         showInfo();

         return true;
      }

 
      #region User functioncs

      public override bool StartAsynchronousAction()
      {
         // An empty or null CurrentValue is rejected here and does not go on to
         // DoubleParse.
         if (!string.IsNullOrEmpty(sgTextBox1.CurrentValue))
         {
            xmlDoc = new System.Xml.XmlDocument();
            // Builds the job payload, e.g. <DcMeasurement DcLevel="1.5" DcI2="0"/> for an entry of
            // 1.5; DcI2 is always sent as 0.
            xmlDoc.LoadXml("<DcMeasurement/>");
            System.Xml.XmlElement xEl = (System.Xml.XmlElement)(xmlDoc.SelectSingleNode("DcMeasurement"));

            double val = DtmMethodsBase.DoubleParse(sgTextBox1.CurrentValue);

            xEl.SetAttribute("DcLevel", val.ToString());
            xEl.SetAttribute("DcI2", "0");

            JobRequestData jrd = new JobRequestData();
            // The GUI is blocked and no FDT progress is sent while the job runs; the reply arrives
            // in CallbackMessage with job type erCalculate.
            jrd.BlockingGui = true;
            jrd.SendFdtOnProgress = false;

            jrd.SpecificData = xmlDoc.InnerXml;

            jrd.JobType = CommJob.JobTypes.erCalculate;
            jrd.GuiId = "unknown";

            string result = "";
            // Returns true as soon as the job is started; completion is reported later through
            // onAsyncActionFinished.
            base.onStartCommJob(jrd, ref result);
            return true;
         }
         else
         {
            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_236"));
            return false;
         }
      }

      public override String CallbackMessage(String messageType, Object messageData)
      {
         if (messageType == "ServiceCallback")
         {
            CommServiceResult csr = (messageData as CommServiceResult);

            if (csr.JobType == CommJob.JobTypes.dynamicValues.ToString())
            {
               XmlElement xDynvals = (csr.SpecificData as CsrDynValues).GetDynValues();

               // A missing DynVal leaves its value at -1, and the difference below is computed
               // against that marker.
               double val = -1;
               double valInterface = -1;

               XmlElement n = (XmlElement)(xDynvals.SelectSingleNode("DynVal[@name=\"Level\"]"));
               if (n != null) val = DtmMethodsBase.DoubleParse(n.GetAttribute("valueStr"));

               n = (XmlElement)(xDynvals.SelectSingleNode("DynVal[@name=\"LevelInterface\"]"));
               if (n != null) valInterface = DtmMethodsBase.DoubleParse(n.GetAttribute("valueStr"));

               // Example: Level 2.5 and LevelInterface 4.0 give 1.5, shown as "1.500". A zero or
               // negative difference, including the 0 from both readings missing, is replaced by
               // 1.
               double difference = valInterface-val;
               if (difference<=0)
                  difference = 1;

               DielectricCalculateDefault = difference;


               // Only the first update after initPage fills the field; later updates leave the
               // user's entry untouched.
               if (!this.sgTextBox1.Enabled)
               {
                  this.sgTextBox1.Enabled = true;
                  this.sgTextBox1.CurrentValue = difference.ToString("0.000");
               }

            }


            // Every erCalculate reply ends the asynchronous action with true, even on failure; the
            // outcome is shown through the variable update or a message instead.
            if (csr.JobType == CommJob.JobTypes.erCalculate.ToString())
               if (csr.SpecificData.ToString() != "")
               {
                  System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                  xDoc.LoadXml(csr.SpecificData as String);

                  if (csr.Success == 1)
                  {
                     onAsyncActionFinished(true);
                     // The raw DcValue string is written to the variable, marked as changed
                     // offline, and announced with OnParameterChanged.
                     string dielecConst = xDoc.DocumentElement.GetAttribute("DcValue");
                     arg.Variables.GetVariable("DielectricConstVal").ValueStr = dielecConst;
                     arg.Variables.GetVariable("DielectricConstVal").SetOfflineChanged();
                     OnParameterChanged();
                  }
                  else
                  {
                     onAsyncActionFinished(true);
                     string state = xDoc.DocumentElement.GetAttribute("DcState");
                     // State 0 and any unlisted state show nothing; 1 and 2 reuse the empty-input
                     // message; 3 and 4 each have their own message.
                     switch (state)
                     {
                        case "0":
                           break;
                        case "1":
                        case "2":
                           arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_236"));
                           break;
                        case "3":
                           arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_237"));
                           break;
                        case "4":
                           arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_238"));
                           break;
                     }
                  }

               }
               else
               {
                  onAsyncActionFinished(true);
                  // An empty reply shows the same message as DcState 4.
                  arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_238"));
               }
         }
         return "1";
      }

      // Shows the dielectric calculation picture, as the P3 page does.
      private void showInfo()
      {
         pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorDielectricCalcFlexP3");
         // The generator loads its bitmaps from the Bitmaps folder under the DTM path, and the
         // picture it returns is shown centred.
         pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
         pictureArea.Image = pictGen.GetPicture("");
      }

      #endregion
	}
}
