using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
    partial class EventOverviewPageP3
    {
        /// <summary> 
        /// Benötigte Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Komponenten-Designer-generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EventOverviewPageP3));
            this.EventTable = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.pnlHd = new System.Windows.Forms.Panel();
            this.lblHdInfo = new System.Windows.Forms.Label();
            this.lblHd = new System.Windows.Forms.Label();
            this.sgEventList = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.btnEvent = new System.Windows.Forms.Button();
            this.imageListNamur = new System.Windows.Forms.ImageList(this.components);
            this.gridContextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItemPrint = new System.Windows.Forms.MenuItem();
            this.saveAsDialog = new System.Windows.Forms.SaveFileDialog();
            this.labelInfo = new System.Windows.Forms.Label();
            this.pictureBoxInfo = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.EventTable)).BeginInit();
            this.pnlHd.SuspendLayout();
            this.SuspendLayout();
            // 
            // EventTable
            // 
            this.EventTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EventTable.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.Fixed3D;
            this.EventTable.ColumnInfo = "10,1,0,0,0,85,Columns:";
            this.EventTable.Location = new System.Drawing.Point(24, 96);
            this.EventTable.Name = "EventTable";
            this.EventTable.Rows.DefaultSize = 17;
            this.EventTable.Size = new System.Drawing.Size(642, 282);
            this.EventTable.TabIndex = 0;
            this.EventTable.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EventTable_MouseDown);
            // 
            // pnlHd
            // 
            this.pnlHd.BackColor = System.Drawing.SystemColors.Control;
            this.pnlHd.Controls.Add(this.lblHdInfo);
            this.pnlHd.Controls.Add(this.lblHd);
            this.pnlHd.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHd.Location = new System.Drawing.Point(0, 0);
            this.pnlHd.Name = "pnlHd";
            this.pnlHd.Size = new System.Drawing.Size(696, 24);
            this.pnlHd.TabIndex = 4;
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.AutoSize = true;
            this.lblHdInfo.Location = new System.Drawing.Point(210, 6);
            this.lblHdInfo.Name = "lblHdInfo";
            this.lblHdInfo.Size = new System.Drawing.Size(68, 16);
            this.lblHdInfo.TabIndex = 3;
            this.lblHdInfo.Text = "(..................)";
            this.lblHdInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblHd
            // 
            this.lblHd.AutoSize = true;
            this.lblHd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHd.Location = new System.Drawing.Point(6, 5);
            this.lblHd.Name = "lblHd";
            this.lblHd.Size = new System.Drawing.Size(70, 18);
            this.lblHd.TabIndex = 2;
            this.lblHd.Text = "Überschrift";
            // 
            // sgEventList
            // 
            this.sgEventList.CurrentValue = null;
            this.sgEventList.CurrentValueId = -1;
            this.sgEventList.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgEventList.HelpLink = null;
            this.sgEventList.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgEventList.Label = null;
            this.sgEventList.Location = new System.Drawing.Point(24, 48);
            this.sgEventList.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgEventList.MeasValueStatusSymbolInfo = "";
            this.sgEventList.Name = "sgEventList";
            this.sgEventList.Size = new System.Drawing.Size(348, 24);
            this.sgEventList.Sorted = false;
            this.sgEventList.State = State.Normal;
            this.sgEventList.TabIndex = 7;
            this.sgEventList.ToolTip = null;
            this.sgEventList.ToolTipStatus = null;
            this.sgEventList.ValueChanged += new System.EventHandler(this.sgEventList_ValueChanged);
            // 
            // btnEvent
            // 
            this.btnEvent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEvent.Location = new System.Drawing.Point(372, 48);
            this.btnEvent.Name = "btnEvent";
            this.btnEvent.Size = new System.Drawing.Size(114, 22);
            this.btnEvent.TabIndex = 8;
            this.btnEvent.Text = "button1";
            this.btnEvent.Click += new System.EventHandler(this.btnEvent_Click);
            // 
            // imageListNamur
            // 
            this.imageListNamur.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListNamur.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListNamur.ImageStream")));
            this.imageListNamur.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // gridContextMenu
            // 
            this.gridContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemSave,
            this.menuItemPrint});
            // 
            // menuItemSave
            // 
            this.menuItemSave.Index = 0;
            this.menuItemSave.Text = "Speichern unter...";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItemPrint
            // 
            this.menuItemPrint.Index = 1;
            this.menuItemPrint.Text = "Drucken";
            this.menuItemPrint.Click += new System.EventHandler(this.menuItemPrint_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.Location = new System.Drawing.Point(534, 54);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(162, 36);
            this.labelInfo.TabIndex = 9;
            this.labelInfo.Text = "label1";
            this.labelInfo.Visible = false;
            // 
            // pictureBoxInfo
            // 
            this.pictureBoxInfo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxInfo.Image")));
            this.pictureBoxInfo.Location = new System.Drawing.Point(510, 54);
            this.pictureBoxInfo.Name = "pictureBoxInfo";
            this.pictureBoxInfo.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxInfo.TabIndex = 10;
            this.pictureBoxInfo.TabStop = false;
            this.pictureBoxInfo.Visible = false;
            // 
            // EventOverviewPageP3
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pictureBoxInfo);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.btnEvent);
            this.Controls.Add(this.sgEventList);
            this.Controls.Add(this.pnlHd);
            this.Controls.Add(this.EventTable);
            this.Name = "EventOverviewPageP3";
            this.Size = new System.Drawing.Size(696, 396);
            this.Resize += new System.EventHandler(this.EventOverviewPage_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.EventTable)).EndInit();
            this.pnlHd.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private C1.Win.C1FlexGrid.C1FlexGrid EventTable;
        protected System.Windows.Forms.Panel pnlHd;
        protected System.Windows.Forms.Label lblHdInfo;
        protected System.Windows.Forms.Label lblHd;
        private sgDropdownList sgEventList;
        private System.Windows.Forms.Button btnEvent;
        private System.Windows.Forms.ImageList imageListNamur;
        private System.Windows.Forms.ContextMenu gridContextMenu;
        private System.Windows.Forms.MenuItem menuItemSave;
        private System.Windows.Forms.SaveFileDialog saveAsDialog;
        private System.Windows.Forms.MenuItem menuItemPrint;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.PictureBox pictureBoxInfo;
    }
}
