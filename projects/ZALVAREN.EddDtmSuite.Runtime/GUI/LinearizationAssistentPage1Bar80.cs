/*
 * Lets the user choose one of four LinTableMode values for a LinearizationNavigatorBar80. initPage
 * checks the radio button equal to the navigator's current mode, and ValidatePage writes the
 * checked button back as TankCalculation, OfflineTable, PercentTable or OnlineTable. Unlike
 * LinearizationAssistentPage1, initPage only stores the navigator's manager and never loads data
 * from the device. radioButtonTankCalculation sits where the Offline button is on the other page,
 * with labelOffline as its description. CallbackMessage replies "1" to every message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Variant of the selection page for the Bar80 navigator. It sets the mode through the
	/// LinTableMode enum instead of plain numbers.
	/// </summary>
	public class LinearizationAssistentPage1Bar80 : AssistentPageBase
	{
		private LinTabManagerBar ltm;	
        private System.Windows.Forms.Label labelOffline;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelHeader;
        private System.Windows.Forms.RadioButton radioButtonPeilTab;
        private System.Windows.Forms.Label labelPeilTab;
        private System.Windows.Forms.RadioButton radioButtonOnline;
        private System.Windows.Forms.Label labelOnline;
        private System.Windows.Forms.RadioButton radioButtonPercent;
        private System.Windows.Forms.Label labelPercent;
        private System.Windows.Forms.Label labelInfo;
        /// <summary>
        /// Docked to the bottom of panelPicture; it shows an image from the resources, scaled with
        /// Zoom.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureArea;
        private System.Windows.Forms.RadioButton radioButtonTankCalculation;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The designer code sets the controls, texts and initial checked states here; initPage
		/// later replaces those states with the navigator's mode.
		/// </summary>
		public LinearizationAssistentPage1Bar80()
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
				if (components != null) 
				{
					components.Dispose();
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LinearizationAssistentPage1Bar80));
            this.radioButtonTankCalculation = new System.Windows.Forms.RadioButton();
            this.labelOffline = new System.Windows.Forms.Label();
            this.sgLabelHeader = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.labelPeilTab = new System.Windows.Forms.Label();
            this.radioButtonPeilTab = new System.Windows.Forms.RadioButton();
            this.radioButtonOnline = new System.Windows.Forms.RadioButton();
            this.labelOnline = new System.Windows.Forms.Label();
            this.labelPercent = new System.Windows.Forms.Label();
            this.radioButtonPercent = new System.Windows.Forms.RadioButton();
            this.labelInfo = new System.Windows.Forms.Label();
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.pictureArea);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(696, 200);
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.labelInfo);
            this.panelEdit.Controls.Add(this.labelPercent);
            this.panelEdit.Controls.Add(this.radioButtonPercent);
            this.panelEdit.Controls.Add(this.labelPeilTab);
            this.panelEdit.Controls.Add(this.radioButtonPeilTab);
            this.panelEdit.Controls.Add(this.sgLabelHeader);
            this.panelEdit.Controls.Add(this.labelOffline);
            this.panelEdit.Controls.Add(this.radioButtonTankCalculation);
            this.panelEdit.Controls.Add(this.radioButtonOnline);
            this.panelEdit.Controls.Add(this.labelOnline);
            this.panelEdit.Location = new System.Drawing.Point(0, 232);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(696, 368);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(696, 32);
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
            this.vvoProgressBar1.Size = new System.Drawing.Size(696, 36);
            // 
            // radioButtonTankCalculation
            // 
            this.radioButtonTankCalculation.Checked = true;
            this.radioButtonTankCalculation.Location = new System.Drawing.Point(32, 80);
            this.radioButtonTankCalculation.Name = "radioButtonTankCalculation";
            this.radioButtonTankCalculation.Size = new System.Drawing.Size(528, 18);
            this.radioButtonTankCalculation.TabIndex = 0;
            this.radioButtonTankCalculation.TabStop = true;
            this.radioButtonTankCalculation.Text = "Berechnungsassistent";
            // 
            // labelOffline
            // 
            this.labelOffline.Location = new System.Drawing.Point(48, 98);
            this.labelOffline.Name = "labelOffline";
            this.labelOffline.Size = new System.Drawing.Size(640, 24);
            this.labelOffline.TabIndex = 1;
            this.labelOffline.Text = "Linearisierungskurve wird, basierend auf einer einzugebenden Behältergeometrie, b" +
                "erechnet.";
            // 
            // sgLabelHeader
            // 
            this.sgLabelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.sgLabelHeader.HelpLink = null;
            this.sgLabelHeader.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabelHeader.Label = "Auswahl der Linearisierungsart";
            this.sgLabelHeader.Location = new System.Drawing.Point(8, 16);
            this.sgLabelHeader.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelHeader.MeasValueStatusSymbolInfo = "";
            this.sgLabelHeader.Name = "sgLabelHeader";
            this.sgLabelHeader.Size = new System.Drawing.Size(568, 24);
            this.sgLabelHeader.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelHeader.TabIndex = 43;
            this.sgLabelHeader.ToolTip = null;
            this.sgLabelHeader.ToolTipStatus = null;
            // 
            // labelPeilTab
            // 
            this.labelPeilTab.Location = new System.Drawing.Point(48, 142);
            this.labelPeilTab.Name = "labelPeilTab";
            this.labelPeilTab.Size = new System.Drawing.Size(640, 24);
            this.labelPeilTab.TabIndex = 46;
            this.labelPeilTab.Text = "Werte aus Peiltabelle übernehmen.";
            // 
            // radioButtonPeilTab
            // 
            this.radioButtonPeilTab.Checked = true;
            this.radioButtonPeilTab.Location = new System.Drawing.Point(32, 124);
            this.radioButtonPeilTab.Name = "radioButtonPeilTab";
            this.radioButtonPeilTab.Size = new System.Drawing.Size(528, 18);
            this.radioButtonPeilTab.TabIndex = 45;
            this.radioButtonPeilTab.TabStop = true;
            this.radioButtonPeilTab.Text = "Peiltabelle";
            // 
            // radioButtonOnline
            // 
            this.radioButtonOnline.Location = new System.Drawing.Point(32, 168);
            this.radioButtonOnline.Name = "radioButtonOnline";
            this.radioButtonOnline.Size = new System.Drawing.Size(528, 18);
            this.radioButtonOnline.TabIndex = 0;
            this.radioButtonOnline.Text = "Linearisierungstabelle auslitern (Online)";
            // 
            // labelOnline
            // 
            this.labelOnline.Location = new System.Drawing.Point(48, 186);
            this.labelOnline.Name = "labelOnline";
            this.labelOnline.Size = new System.Drawing.Size(640, 24);
            this.labelOnline.TabIndex = 1;
            this.labelOnline.Text = "Schrittweises Befüllen des Behälters und Eingabe der zugehörigen Messwerte";
            // 
            // labelPercent
            // 
            this.labelPercent.Location = new System.Drawing.Point(48, 230);
            this.labelPercent.Name = "labelPercent";
            this.labelPercent.Size = new System.Drawing.Size(640, 24);
            this.labelPercent.TabIndex = 48;
            this.labelPercent.Text = "Werte aus Peiltabelle übernehmen.";
            // 
            // radioButtonPercent
            // 
            this.radioButtonPercent.Checked = true;
            this.radioButtonPercent.Location = new System.Drawing.Point(32, 212);
            this.radioButtonPercent.Name = "radioButtonPercent";
            this.radioButtonPercent.Size = new System.Drawing.Size(528, 18);
            this.radioButtonPercent.TabIndex = 47;
            this.radioButtonPercent.TabStop = true;
            this.radioButtonPercent.Text = "Prozentwerte";
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(24, 48);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(728, 24);
            this.labelInfo.TabIndex = 49;
            this.labelInfo.Text = "Werte aus Peiltabelle übernehmen.";
            // 
            // pictureArea
            // 
            this.pictureArea.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pictureArea.Image = ((System.Drawing.Image)(resources.GetObject("pictureArea.Image")));
            this.pictureArea.Location = new System.Drawing.Point(0, 36);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(696, 164);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureArea.TabIndex = 2;
            this.pictureArea.TabStop = false;
            // 
            // LinearizationAssistentPage1Bar80
            // 
            this.Name = "LinearizationAssistentPage1Bar80";
            this.Size = new System.Drawing.Size(696, 600);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Checks the radio button of the navigator's current mode.
		/// </summary>
		protected override bool initPage()
		{
			// Only the manager is fetched here; nothing is loaded from the device, whatever its
			// tables hold.
			ltm = ((LinearizationNavigatorBar80)navigator).Ltm;
			LinearizationNavigatorBar80.LinTableMode mode = ((LinearizationNavigatorBar80)navigator).LinearizationMode;
			// These are four separate comparisons. A LinTableMode value other than these four
			// leaves every button unchecked, and ValidatePage then leaves the navigator's mode
			// unchanged.
			radioButtonTankCalculation.Checked = mode == LinearizationNavigatorBar80.LinTableMode.TankCalculation;
			radioButtonPeilTab.Checked = mode == LinearizationNavigatorBar80.LinTableMode.OfflineTable;
			radioButtonPercent.Checked = mode == LinearizationNavigatorBar80.LinTableMode.PercentTable;
			radioButtonOnline.Checked = mode == LinearizationNavigatorBar80.LinTableMode.OnlineTable;
			return true;
		}

		/// <summary>
		/// The navigator is cast to LinearizationNavigatorBar80, so this page only works inside
		/// that navigator. With any other navigator the cast throws InvalidCastException.
		/// </summary>
		public override bool ValidatePage()

		{
            // The checks run in a fixed order with no else. If more than one button reads as
            // checked, the last matching one sets the mode.
            if(radioButtonTankCalculation.Checked)
            {
				((LinearizationNavigatorBar80) navigator).LinearizationMode = LinearizationNavigatorBar80.LinTableMode.TankCalculation;
            }

            // An OfflineTable value set here is overwritten when radioButtonPercent or
            // radioButtonOnline also reads as checked.
            if(radioButtonPeilTab.Checked)
            {
				((LinearizationNavigatorBar80) navigator).LinearizationMode = LinearizationNavigatorBar80.LinTableMode.OfflineTable;
            }

            if(radioButtonPercent.Checked)
            {
				((LinearizationNavigatorBar80) navigator).LinearizationMode = LinearizationNavigatorBar80.LinTableMode.PercentTable;
            }

            if(radioButtonOnline.Checked)
            {
				((LinearizationNavigatorBar80) navigator).LinearizationMode = LinearizationNavigatorBar80.LinTableMode.OnlineTable;
            }
			// Always returns true, so this page never blocks moving on in the wizard.
			return true;
		}

		/// <summary>
		/// Answers every callback with "1" and ignores the message type and data.
		/// </summary>
		public override string CallbackMessage(string messageType, object messageData)
		{
			// The same constant reply as LinearizationAssistentPage1 gives.
			return "1";
		}
	}
}
