/*
 * A wizard page that shows a value from the navigator in an editable text field, draws an
 * explanatory picture, and sends the value to the device as an ERCalculate XML command. initPage
 * copies the navigator's application and value, sets the labels from the dictionary and draws the
 * picture. StartAsynchronousAction later reads that application and the field text to build the
 * command and hands it to onAction. CallbackMessage finishes the pending action when the matching
 * service result arrives, so initPage must run before a command is started.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;
    using System.Resources;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
	using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.sgControls;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;

    /// <summary> 
    /// Summary description for DielectricCalculateResultP3.
    /// </summary>
    public class DielectricCalculateResultP3 : AssistentPageBase
	{
        /// <summary>
        /// Holds the command built by the latest StartAsynchronousAction call; each call replaces
        /// it.
        /// </summary>
        private XmlDocument xmlDoc;        
        private PictureBox pictureArea;
        private sgLabel sgLabelEr;
        private sgNote sgNote1;
        private sgTextBox sgTextBoxErValue;
        private PictureGenerator pictGen;
        /// <summary>
        /// Copied from the navigator in initPage and read twice: once to pick the picture generator
        /// and once for the command's application attribute.
        /// </summary>
        private DielectricCalculateNavigator.ApplicationP3 application;
        private System.ComponentModel.Container components = null;

        public DielectricCalculateResultP3()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Releases the component container only on explicit disposal, then passes the call on to
		/// the base page.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Vom Windows Form Designer generierter Code
        /// <summary>
        /// Set to true by the value field's ValueChanged handler; nothing in this class resets it.
        /// </summary>
        private bool userInputFlag = false;
        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary> 
        private void InitializeComponent()
        {
            this.sgTextBoxErValue = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.sgLabelEr = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.sgNote1 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            //
            // panelPicture
            //
            this.panelPicture.Controls.Add(this.pictureArea);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
            //
            // panelEdit
            //
            this.panelEdit.Controls.Add(this.sgNote1);
            this.panelEdit.Controls.Add(this.sgLabelEr);
            this.panelEdit.Controls.Add(this.sgTextBoxErValue);
            this.panelEdit.Location = new System.Drawing.Point(0, 232);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(592, 152);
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
            // vvoProgressBar1
            //
            this.vvoProgressBar1.Name = "vvoProgressBar1";
            // 
            // sgTextBoxErValue
            // 
            this.sgTextBoxErValue.CurrentUnit = "";
            this.sgTextBoxErValue.CurrentValue = null;
            this.sgTextBoxErValue.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgTextBoxErValue.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
            this.sgTextBoxErValue.FormatInfo = 1;
            this.sgTextBoxErValue.HelpLink = null;
            this.sgTextBoxErValue.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgTextBoxErValue.Label = "Distanz zur Trennschicht";
            this.sgTextBoxErValue.Location = new System.Drawing.Point(8, 48);
            this.sgTextBoxErValue.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxErValue.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxErValue.Name = "sgTextBoxErValue";
            this.sgTextBoxErValue.Readonly = false;
            this.sgTextBoxErValue.Size = new System.Drawing.Size(576, 24);
            this.sgTextBoxErValue.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxErValue.TabIndex = 2;
            this.sgTextBoxErValue.ToolTip = null;
            this.sgTextBoxErValue.ToolTipStatus = null;
            this.sgTextBoxErValue.ValueChanged += new System.EventHandler(this.sgTextBoxDistSensor_ValueChanged);
            this.sgTextBoxErValue.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // pictureArea
            // 
            this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureArea.Location = new Point(0, 36);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new Size(592, 164);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureArea.TabIndex = 3;
            this.pictureArea.TabStop = false;
            // 
            // sgLabelEr
            // 
            this.sgLabelEr.HelpLink = null;
            this.sgLabelEr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgLabelEr.Label = null;
            this.sgLabelEr.Location = new System.Drawing.Point(8, 16);
            this.sgLabelEr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelEr.MeasValueStatusSymbolInfo = "";
            this.sgLabelEr.Name = "sgLabelEr";
            this.sgLabelEr.Size = new System.Drawing.Size(576, 24);
            this.sgLabelEr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelEr.TabIndex = 3;
            this.sgLabelEr.ToolTip = null;
            this.sgLabelEr.ToolTipStatus = null;
            // 
            // sgNote1
            // 
            this.sgNote1.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.Note;
            this.sgNote1.HelpLink = null;
            this.sgNote1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgNote1.Label = null;
            this.sgNote1.Location = new System.Drawing.Point(8, 96);
            this.sgNote1.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNote1.MeasValueStatusSymbolInfo = "";
            this.sgNote1.Name = "sgNote1";
            this.sgNote1.Size = new System.Drawing.Size(576, 40);
            this.sgNote1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNote1.TabIndex = 4;
            this.sgNote1.ToolTip = null;
            this.sgNote1.ToolTipStatus = null;
            // 
            // DielectricCalculateResultP3
            // 
            this.Name = "DielectricCalculateResultP3";
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        #region Eventhandler
        protected override bool initPage()
        {
            // The cast expects the page's navigator to be a DielectricCalculateNavigator; any
            // other navigator type throws InvalidCastException here.
            application = ((DielectricCalculateNavigator)navigator).Application;
            sgLabelEr.Label = arg.Dictionary.Text("alex_sId_120622_083609");
            // Replaces the default label set in InitializeComponent with the dictionary text.
            sgTextBoxErValue.Label = arg.Dictionary.Text("alex_sId_120105_160052");
            sgNote1.Label = arg.Dictionary.Text("alex_sId_120622_083831");

            // The navigator's value is shown with three decimals, e.g. 2.5 appears as "2.500".
            this.sgTextBoxErValue.CurrentValue = ((DielectricCalculateNavigator)navigator).ErValue.ToString("0.000");
            this.sgTextBoxErValue.Enabled = true;
            // showInfo reads application, so it has to run after that field is assigned above.
            showInfo();
            // initPage always reports success.
            return true;
        }

        public override bool StartAsynchronousAction()
        {
            // The value is sent as the text shown, so the "0.000" format set in initPage is what
            // reaches the device; an empty field or the "---" placeholder shows a message and
            // returns false, sending nothing.
            if (this.sgTextBoxErValue.CurrentValue != "" & this.sgTextBoxErValue.CurrentValue != "---")
            {
                xmlDoc = new XmlDocument();
                xmlDoc.LoadXml("<ERCalculate/>");
                // The selected node is the root just loaded, so all three attributes go on the
                // root, giving for example <ERCalculate ermode="erwrite" application="solid"
                // ervalue="2.500" />.
                XmlElement rootnodeCommand = (XmlElement)xmlDoc.SelectSingleNode("ERCalculate");

                rootnodeCommand.SetAttribute("ermode", "erwrite");
                
                // Only Interface maps to "interface"; every other application value is written as
                // "solid".
                rootnodeCommand.SetAttribute("application", (application == DielectricCalculateNavigator.ApplicationP3.Interface) ? "interface" : "solid");
                rootnodeCommand.SetAttribute("ervalue", this.sgTextBoxErValue.CurrentValue);

                string commandAssistant = xmlDoc.InnerXml.ToString();
                // This string is passed by reference to onAction, and its value afterwards is not
                // read here.
                string dummyHelper = "";
                // The command is only started here; the page learns the outcome later through
                // CallbackMessage.
                this.onAction("ERCalculate", commandAssistant, ref dummyHelper);
                // True means the action was started, not that it succeeded.
                return true;
            }
            else
            {
                // Shows a warning from the dictionary, then returns false so that no action
                // starts.
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("alex_sId_236"));
                return false;
            }
        }

        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageType == "ServiceCallback")
            {
                // The cast throws if a ServiceCallback carries data of any other type.
                CommServiceResult serviceResult = (CommServiceResult)messageData;

                // Callbacks for other job types are ignored, so only the ERCalculate result ends
                // the pending action.
                if (serviceResult.JobType == CommJob.JobTypes.erCalculate.ToString())
                    if (serviceResult.Success == (int)COMMRESULT.COMM_OK)
                        this.onAsyncActionFinished(true);
                    else
                        this.onAsyncActionFinished(false);
            }

            // Every message type gets "1" back, whether or not it was handled.
            return "1";
        }

        /// <summary>
        /// Sets a flag on every edit of the value field.
        /// </summary>
        private void sgTextBoxDistSensor_ValueChanged(object sender, System.EventArgs e)
        {
            // The flag does not affect the value that is sent, because StartAsynchronousAction
            // reads the field directly.
            userInputFlag = true;
        }
        /// <summary>
        /// Loads a generator by name, initializes it with the view settings, variables and primary
        /// echo curve data, and shows its picture.
        /// </summary>
        private void showInfo()
        {
            // Both branches load the same generator, so the picture does not depend on the
            // application.
            if (application == DielectricCalculateNavigator.ApplicationP3.Interface)
                pictGen = ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator.GetPictureGenerator("PictureGeneratorDielectricCalcFlexP3");
            else
                pictGen = ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator.GetPictureGenerator("PictureGeneratorDielectricCalcFlexP3");
            // The picture source must be initialized before GetPicture, with bitmaps taken from
            // the Bitmaps folder under the DTM path.
            pictGen.Initialize(arg.Context.DtmPath + @"\Bitmaps\", viewSettings, arg.Variables, EnvelopeCurveTypeData.EchoCurveTypeData.Primary, arg.Dictionary, arg.Context);
            // With CenterImage the picture is centered and not scaled, so a picture larger than
            // the box is clipped at its edges.
            pictureArea.Image = pictGen.GetPicture("");
        }
        #endregion

    }
}
