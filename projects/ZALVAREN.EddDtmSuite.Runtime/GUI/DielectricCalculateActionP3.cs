/*
 * Runs the first step of the P3 dielectric assistant: the user confirms or enters the distance to
 * the interface or to the bulk-solid surface, and the device computes a dielectric value from it.
 * The application kind is copied from the navigator in initPage. It decides the field label, which
 * dynamic value fills the field, and the application attribute of the request. Dynamic-values
 * callbacks refresh the field until the user edits it, after which userInputFlag stops further
 * overwriting. The ERCalculate reply stores the parsed ervalue in the navigator's ErValue and ends
 * the action.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.sgControls;
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
   public class DielectricCalculateActionP3 : AssistentPageBase
   {
      private XmlDocument xmlDoc;

      private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxDistSensor;
      private System.Windows.Forms.PictureBox pictureArea;
      private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;

      /// <summary>
      /// Copied from the navigator in initPage; showInfo and the callbacks branch on it, so
      /// initPage must run first.
      /// </summary>
      private DielectricCalculateNavigator.ApplicationP3 application;

      private System.ComponentModel.Container components = null;

      /// <summary>
      /// Set to true by the value-changed and key-down handlers; once true, dynamic-values
      /// callbacks no longer write into the field. Nothing in this class sets it back to false
      /// after that.
      /// </summary>
      private bool userInputFlag = false;

      public DielectricCalculateActionP3()
      {
         InitializeComponent();
      }

      #region Desinger
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
            if (components != null)
               components.Dispose();
         base.Dispose(disposing);
      }

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.sgTextBoxDistSensor = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
         this.pictureArea = new System.Windows.Forms.PictureBox();
         this.panelPicture.SuspendLayout();
         this.panelEdit.SuspendLayout();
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
         this.panelEdit.Controls.Add(this.sgTextBoxDistSensor);
         this.panelEdit.Location = new System.Drawing.Point(0, 232) ;
         this.panelEdit.Name = "panelEdit" ;
         this.panelEdit.Size = new System.Drawing.Size(592, 152);
         this.panelHeader.Name = "panelHeader" ;
         this.labelHeader.Name = "labelHeader" ;
         this.lblHdInfo.Name = "lblHdInfo" ;
         this.vvoProgressBar1.Name = "vvoProgressBar1" ;
         // 
         // sgTextBoxDistSensor
         // 
         this.sgTextBoxDistSensor.CurrentUnit = "";
         this.sgTextBoxDistSensor.CurrentValue  = null;
         this.sgTextBoxDistSensor.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
         this.sgTextBoxDistSensor.Format  = ZALVAREN.EddDtmSuite.sgControls.Format.Exp;
         this.sgTextBoxDistSensor.FormatInfo = 3;
         this.sgTextBoxDistSensor.HelpLink = null;
         this.sgTextBoxDistSensor.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
         this.sgTextBoxDistSensor.Label  = "Distanz zur Trennschicht";
         this.sgTextBoxDistSensor.Location = new System.Drawing.Point(8, 24) ;
         this.sgTextBoxDistSensor.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
         this.sgTextBoxDistSensor.MeasValueStatusSymbolInfo = "";
         this.sgTextBoxDistSensor.Name = "sgTextBoxDistSensor" ;
         this.sgTextBoxDistSensor.Readonly = false;
         this.sgTextBoxDistSensor.Size = new System.Drawing.Size(576, 24);
         this.sgTextBoxDistSensor.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
         this.sgTextBoxDistSensor.TabIndex = 2;
         this.sgTextBoxDistSensor.ToolTip = null;
         this.sgTextBoxDistSensor.ToolTipStatus = null;
         this.sgTextBoxDistSensor.ValueForeColor = System.Drawing.SystemColors.ControlText;
         this.sgTextBoxDistSensor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.sgTextBoxDistSensor_KeyDown);
         this.sgTextBoxDistSensor.ValueChanged += new System.EventHandler(this.sgTextBoxDistSensor_ValueChanged);
         // 
         // pictureArea
         // 
         this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
         this.pictureArea.Location = new System.Drawing.Point(0, 36) ;
         this.pictureArea.Name = "pictureArea" ;
         this.pictureArea.Size = new System.Drawing.Size(592, 164);
         this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
         this.pictureArea.TabIndex = 3;
         this.pictureArea.TabStop = false;
         // 
         // DielectricCalculateActionP3
         // 
         this.Name = "DielectricCalculateActionP3" ;
         this.panelPicture.ResumeLayout(false);
         this.panelEdit.ResumeLayout(false);
      }
      #endregion

      // Users can override this method to perform input validation before closing the page.  To prevent the page from closing,
      // return false from this method.
      public override bool ValidatePage()
      {
         // "---" is the placeholder CallbackMessage writes when the distance reading is missing,
         // so it counts as no value, just like an empty string.
         if (sgTextBoxDistSensor.CurrentValue != "" & sgTextBoxDistSensor.CurrentValue != "---")
         {
            return true;
         }
         else
         {

            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_236"));
            return false;
         }
      }

      protected override System.Boolean initPage()
      {


         application = ((DielectricCalculateNavigator)navigator).Application;
         // Any application other than Interface, i.e. BulkSolid, gets the second label.
         if (application == DielectricCalculateNavigator.ApplicationP3.Interface)
            sgTextBoxDistSensor.Label = arg.Dictionary.Text("jdoe_sId_120104_163446");
         else
            sgTextBoxDistSensor.Label = arg.Dictionary.Text("jdoe_sId_120105_151012");


         UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);
        
         string unit = ul.Unit(arg.Variables.GetVariable("DeviceUnit").ValueInt);
         sgTextBoxDistSensor.CurrentUnit = unit;
         // Unlike the non-P3 page, the field is enabled from the start, so the user may type
         // before any reading arrives.
         this.sgTextBoxDistSensor.Enabled = true;

         showInfo();

         return true;
      }

      #region User functioncs
      public override bool StartAsynchronousAction()
      {
         // Same check as ValidatePage, but an invalid value returns false here without showing a
         // message.
         if (sgTextBoxDistSensor.CurrentValue != "" & sgTextBoxDistSensor.CurrentValue != "---")
         {
            xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml("<ERCalculate/>");
            XmlElement xEl = (XmlElement)(xmlDoc.SelectSingleNode("ERCalculate"));

            // Example for an interface application with 0.850 entered: <ERCalculate
            // ermode="calculate" application="interface" distance="0.850"/>. The distance is sent
            // as the field text, without parsing or unit conversion.
            xEl.SetAttribute("ermode", "calculate");

            xEl.SetAttribute("application", (application == DielectricCalculateNavigator.ApplicationP3.Interface) ? "interface" : "solid");

            xEl.SetAttribute("distance", sgTextBoxDistSensor.CurrentValue);

            string xmlString = xmlDoc.InnerXml.ToString();

            string result = "";

            // The reply returns to CallbackMessage with job type erCalculate; true only means the
            // request was issued.
            base.onAction("ERCalculate", xmlString, ref result);

            return true;
         }
         else
            return false;
      }

      public override String CallbackMessage(String messageType, Object messageData)
      {

         if (messageType == "ServiceCallback")
         {
            CommServiceResult csr = (messageData as CommServiceResult);

            // Readings are applied only while the user has not touched the field, so a live update
            // never replaces typed input.
            if (csr.JobType == CommJob.JobTypes.dynamicValues.ToString() && userInputFlag == false)
            {
               //Dyn Vars
               XmlElement xDynvals = (csr.SpecificData as CsrDynValues).GetDynValues();
               if (xDynvals != null)
               {
                  XmlElement node;

                  // The interface distance is read for Interface, the level distance otherwise.
                  if (application == DielectricCalculateNavigator.ApplicationP3.Interface)
                     node = (XmlElement)(xDynvals.SelectSingleNode("DynVal[@name=\"Interface_PhysicalDistanceAndHeightValues_Value1\"]"));
                  else
                     node = (XmlElement)(xDynvals.SelectSingleNode("DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value1\"]"));
                  UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);

                  if (node != null)
                  {
                     // Uses the reading's formatted string and its own unitCode, so the shown unit
                     // follows the reading rather than DeviceUnit.
                     sgTextBoxDistSensor.CurrentValue = node.GetAttribute("valueStrFm");

                     string val = ul.Unit(DtmMethodsBase.IntParse(node.GetAttribute("unitCode")));

                     sgTextBoxDistSensor.CurrentUnit = val;
                  }
                  else
                  {
                     // Without a reading, the placeholder and the DeviceUnit unit are shown; both
                     // validation paths reject the placeholder.
                     sgTextBoxDistSensor.CurrentValue = "---";
                     string unit = ul.Unit(arg.Variables.GetVariable("DeviceUnit").ValueInt);
                     sgTextBoxDistSensor.CurrentUnit = unit;
                  }
                  if (!this.sgTextBoxDistSensor.Enabled)
                     this.sgTextBoxDistSensor.Enabled = true;
                  
                  userInputFlag = false;
               }
            }


            if (csr.JobType == CommJob.JobTypes.erCalculate.ToString())
               if (csr.Success == 1)
               {
                  System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                  // The ervalue attribute is parsed with Double.Parse, which uses the current
                  // culture, and stored in the navigator before the action is reported finished.
                  xDoc.LoadXml(csr.SpecificData as String);


                  (navigator as DielectricCalculateNavigator).ErValue = Double.Parse(xDoc.DocumentElement.GetAttribute("ervalue"));
                  
                  onAsyncActionFinished(true);
               }
               else
               {
                  // A failed calculation ends the action with false and leaves ErValue unchanged.
                  onAsyncActionFinished(false);
               }
         }
         return "1";
      }

      #endregion

      /// <summary>
      /// Any change of the field value marks it as user input, which stops further automatic
      /// refreshes.
      /// </summary>
      private void sgTextBoxDistSensor_ValueChanged(object sender, System.EventArgs e)
      {
         userInputFlag = true;
      }

      private void showInfo()
      {

         // Picture
         if (application == DielectricCalculateNavigator.ApplicationP3.Interface)
            pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorDielectricCalcFlexP3");
         else
            pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorDielectricCalcFlexP3");
         
         // Bitmaps come from the Bitmaps folder under the DTM path, as on the non-P3 page.
         pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
         pictureArea.Image = pictGen.GetPicture("");
      }

      private void sgTextBoxDistSensor_MouseDown(object sender, MouseEventArgs e)
      {
         userInputFlag = true;
      }

      private void sgTextBoxDistSensor_Enter(object sender, EventArgs e)
      {
         userInputFlag = true;
      }

      private void sgTextBoxDistSensor_KeyDown(object sender, KeyEventArgs e)
      {
         userInputFlag = true;
      }


   }
}
