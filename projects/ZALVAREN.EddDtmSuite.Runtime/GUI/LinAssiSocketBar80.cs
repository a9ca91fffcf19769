/*
 * A wizard page that shows and edits one socket height for the linearization table the navigator
 * holds, beside a fixed picture. initPage takes the table manager from the navigator, writes its
 * socket height into the text box and loads the picture. ValidatePage parses the box and writes
 * the value back in a way chosen by the navigator's table mode. initPage must run before
 * ValidatePage, because ltm is only assigned there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Resources;
using System.ComponentModel;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI 
{
	public class LinAssiSocketBar80 : AssistentPageBase 
	{
		/// <summary>
		/// Table manager borrowed from the navigator in initPage; it stays null until then.
		/// </summary>
		private LinTabManagerBar		ltm;

		private Label					labelInfo;
		private PictureGenerator		pictGen;
		private PictureBox				pictureArea;
		private sgTextBox				sgTextBoxHeight;
		private sgNote					sgNote1;

		private System.ComponentModel.Container components = null;
		
		public LinAssiSocketBar80()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Container-held components are released only on an explicit Dispose, not from a
			// finalizer.
			if( disposing )
			{
				if(components != null)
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
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.sgTextBoxHeight = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgNote1 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(760, 200);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.sgNote1);
			this.panelEdit.Controls.Add(this.sgTextBoxHeight);
			this.panelEdit.Controls.Add(this.labelInfo);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(760, 320);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(760, 32);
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
			this.vvoProgressBar1.Size = new System.Drawing.Size(760, 36);
			// 
			// pictureArea
			// 
			this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureArea.Location = new System.Drawing.Point(0, 36);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(760, 164);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 6;
			this.pictureArea.TabStop = false;
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(16, 16);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(672, 24);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "label1";
			// 
			// sgTextBoxHeight
			// 
			this.sgTextBoxHeight.CurrentUnit = "";
			this.sgTextBoxHeight.CurrentValue = null;
			this.sgTextBoxHeight.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxHeight.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
			this.sgTextBoxHeight.FormatInfo = 0;
			this.sgTextBoxHeight.HelpLink = null;
			this.sgTextBoxHeight.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxHeight.Label = "Stutzenhöhe";
			this.sgTextBoxHeight.Location = new System.Drawing.Point(16, 104);
			this.sgTextBoxHeight.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxHeight.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxHeight.Name = "sgTextBoxHeight";
			this.sgTextBoxHeight.Readonly = false;
			this.sgTextBoxHeight.Size = new System.Drawing.Size(600, 24);
			this.sgTextBoxHeight.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxHeight.TabIndex = 2;
			this.sgTextBoxHeight.ToolTip = null;
			this.sgTextBoxHeight.ToolTipStatus = null;
			this.sgTextBoxHeight.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxHeight.ValueChanged += new System.EventHandler(this.sgTextBoxDistanzB_ValueChanged);
			// 
			// sgNote1
			// 
			this.sgNote1.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
			this.sgNote1.HelpLink = null;
			this.sgNote1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgNote1.Label = "..........";
			this.sgNote1.Location = new System.Drawing.Point(16, 40);
			this.sgNote1.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgNote1.MeasValueStatusSymbolInfo = "";
			this.sgNote1.Name = "sgNote1";
			this.sgNote1.Size = new System.Drawing.Size(688, 56);
			this.sgNote1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNote1.TabIndex = 3;
			this.sgNote1.ToolTip = null;
			this.sgNote1.ToolTipStatus = null;
			// 
			// LinAssiSocketBar80
			// 
			this.Name = "LinAssiSocketBar80";
			this.Size = new System.Drawing.Size(760, 552);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
		}
		#endregion
				
		/// <summary>
		/// Shows the socket height of the navigator's table.
		/// </summary>
		protected override bool initPage()
		{
			ltm = ((LinearizationNavigatorBar80)navigator).Ltm;
			// The height is shown as its ToString text.
			sgTextBoxHeight.CurrentValue = ltm.SocketH.ToString();
			showInfo();
			return true;
		}

		//========================================================================
		//======= ValidatePage ===================================================
		//========================================================================
		public override bool ValidatePage() 
		{
			// TankCalculation and OfflineTable both hand the parsed value to ChangeSocketHeight on
			// the existing table.
			if(((LinearizationNavigatorBar80)navigator).LinearizationMode == LinearizationNavigatorBar80.LinTableMode.TankCalculation)
			{
				//read socket height
				float h = DtmMethodsBase.FloatParse(sgTextBoxHeight.CurrentValue);

				//if this is a new socket height, set it to the table data...
				ltm.ChangeSocketHeight(h);
			}

			if(((LinearizationNavigatorBar80)navigator).LinearizationMode == LinearizationNavigatorBar80.LinTableMode.OfflineTable)
			{
				//read socket height
				float h = DtmMethodsBase.FloatParse(sgTextBoxHeight.CurrentValue);

				//if this is a new socket height, set it to the table data...
				ltm.ChangeSocketHeight(h);
			}

			// OnlineTable rebuilds the table instead. The height is parsed before CreateNewTable
			// runs and is assigned directly, not through ChangeSocketHeight.
			if(((LinearizationNavigatorBar80)navigator).LinearizationMode == LinearizationNavigatorBar80.LinTableMode.OnlineTable)
			{
				//read socket height
				float socketH = DtmMethodsBase.FloatParse(sgTextBoxHeight.CurrentValue);

				//fill the table with 100%, therefore all point
				//are valid...
				ltm.CreateNewTable(1.0f);

				//after creation of the standard table set the
				//socket height...
				ltm.SocketH = socketH;
			}

			// The page is accepted in every mode, including modes none of the three branches
			// match, which leave the table untouched.
			return true;
		}

		//========================================================================
		//======= sgTextBoxDistanzB_ValueChanged =================================
		//========================================================================
		private void sgTextBoxDistanzB_ValueChanged(object sender, System.EventArgs e)
		{
		}

		//========================================================================
		//======= showInfo =======================================================
		//========================================================================
		private void showInfo()
		{
			// A generator is fetched and initialized on every call. It is given the DTM's Bitmaps
			// folder, and PictureName is set only after Initialize, as a path below that folder.
			pictGen = PictureGenerator.GetPictureGenerator("");

			// wegen der Sondendefaultslinearisierung angepasst imPicture-Dateinamen
			pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
			pictGen.PictureName = "Pages\\PgBR_LIN_5xx8x_Kugeltank_OhneDiagramm.png";
			pictureArea.Image = pictGen.GetPicture("");
		}
	}
}
