namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	partial class DeviceMemoryProTracPage
	{
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblHeader = new System.Windows.Forms.Label();
			this.exList1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.ExList();
			this.lblHdInfo = new System.Windows.Forms.Label();
			this.dynValuesStatusInfo1 = new ZALVAREN.EddDtmSuite.Runtime.GUI.UserContols.DynValuesStatusInfo();
			this.SuspendLayout();
			// 
			// lblHeader
			// 
			this.lblHeader.AutoSize = true;
			this.lblHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblHeader.Location = new System.Drawing.Point(16, 8);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(61, 18);
			this.lblHeader.TabIndex = 6;
			this.lblHeader.Text = "Diagnose";
			// 
			// exList1
			// 
			this.exList1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.exList1.ListWidth = 300;
			this.exList1.Location = new System.Drawing.Point(16, 80);
			this.exList1.Name = "exList1";
			this.exList1.ShowPageLeft = false;
			this.exList1.Size = new System.Drawing.Size(448, 264);
			this.exList1.TabIndex = 7;
			// 
			// lblHdInfo
			// 
			this.lblHdInfo.AutoSize = true;
			this.lblHdInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHdInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblHdInfo.Location = new System.Drawing.Point(200, 8);
			this.lblHdInfo.Name = "lblHdInfo";
			this.lblHdInfo.Size = new System.Drawing.Size(21, 16);
			this.lblHdInfo.TabIndex = 8;
			this.lblHdInfo.Text = "(...)";
			// 
			// dynValuesStatusInfo1
			// 
			this.dynValuesStatusInfo1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dynValuesStatusInfo1.Location = new System.Drawing.Point(8, 344);
			this.dynValuesStatusInfo1.Name = "dynValuesStatusInfo1";
			this.dynValuesStatusInfo1.Size = new System.Drawing.Size(464, 24);
			this.dynValuesStatusInfo1.TabIndex = 24;
			this.dynValuesStatusInfo1.ManualActualize += new System.EventHandler(this.dynValuesStatusInfo1_ManualActualize);
			// 
			// DeviceMemory
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.dynValuesStatusInfo1);
			this.Controls.Add(this.lblHdInfo);
			this.Controls.Add(this.exList1);
			this.Controls.Add(this.lblHeader);
			this.Name = "DeviceMemory";
			this.Size = new System.Drawing.Size(480, 368);
			this.ResumeLayout(false);

		}

		#endregion

		private Controls.ExListControl.ExList exList1;
		private DtmLibrary.MvItemInfoList mwList;
		private System.Windows.Forms.Label lblHeader;
		private UserContols.DynValuesStatusInfo dynValuesStatusInfo1;
		private System.Windows.Forms.Label lblHdInfo;

		private string _activationStatus = "TrendStatus_ActivationStatus";
		private string _sampleTime = "TrendBaseRecordSettings_SampleTime_ms";
		private string _numberRecordedDataSet = "TrendStatus_NumberRecordedDataSet";
		private string _startTrigger = "TrendExtendedRecordSettings_StartTrigger";
		private string _maxNumberRecordedDataSet = "TrendStatus_MaxNumberRecordedDataSet";
	}
}
