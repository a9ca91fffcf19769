/*
 * Shows one measured value at a time from the inherited MvList: the block label in lblMst, the
 * value's name in lblMvName, and its value with unit in lblMv. refreshOnline picks the block by
 * the inherited selectedIndex and the value by selectedValueIndex, and keeps the chosen block in
 * mstSelected. The two picture buttons only advance these indexes, wrapping to zero, and then call
 * Refresh. After construction the labels change only in refreshOnline, which also resets a value
 * index that no longer fits the chosen block.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Summary description for compactMsValDisplayMet.
    /// </summary>
    public class compactMsValDisplayMet : compactMsValDisplay
    {
        /// <summary>
        /// Index of the shown value within the selected block; wraps to 0 via
        /// picNextValueBtn_Click.
        /// </summary>
        private int selectedValueIndex;
        private System.Windows.Forms.PictureBox picNextValueBtn;
        private System.Windows.Forms.Label lblMst;
        private System.Windows.Forms.PictureBox picNextMst;
        private System.Windows.Forms.Label lblMvName;
        private System.Windows.Forms.Label lblMv;

        /// <summary>
        /// Block chosen in the last refreshOnline; stays null until a valid block has been shown,
        /// which keeps the value button inert.
        /// </summary>
        private MvItemInfoList mstSelected = null;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public compactMsValDisplayMet()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // An int field already starts at 0, so this only makes the first value the explicit
            // starting point.
            selectedValueIndex = 0;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof(compactMsValDisplayMet));
            this.lblMv = new System.Windows.Forms.Label();
            this.lblMvName = new System.Windows.Forms.Label();
            this.picNextValueBtn = new System.Windows.Forms.PictureBox();
            this.lblMst = new System.Windows.Forms.Label();
            this.picNextMst = new System.Windows.Forms.PictureBox();
            this.panelOnline.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOnline
            // 
            this.panelOnline.Controls.Add(this.picNextMst);
            this.panelOnline.Controls.Add(this.lblMst);
            this.panelOnline.Controls.Add(this.lblMvName);
            this.panelOnline.Controls.Add(this.picNextValueBtn);
            this.panelOnline.Controls.Add(this.lblMv);
            this.panelOnline.Name = "panelOnline";
            this.panelOnline.Size = new System.Drawing.Size(160, 82);
            this.panelOnline.Controls.SetChildIndex(this.labelInfo, 0);
            this.panelOnline.Controls.SetChildIndex(this.lblMv, 0);
            this.panelOnline.Controls.SetChildIndex(this.picNextValueBtn, 0);
            this.panelOnline.Controls.SetChildIndex(this.lblMvName, 0);
            this.panelOnline.Controls.SetChildIndex(this.lblMst, 0);
            this.panelOnline.Controls.SetChildIndex(this.picNextMst, 0);
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(8, 64);
            this.labelInfo.Name = "labelInfo";
            // 
            // lblMv
            // 
            this.lblMv.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.lblMv.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblMv.Location = new System.Drawing.Point(1, 46);
            this.lblMv.Name = "lblMv";
            this.lblMv.Size = new System.Drawing.Size(158, 18);
            this.lblMv.TabIndex = 1;
            this.lblMv.Text = "---";
            this.lblMv.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblMvName
            // 
            this.lblMvName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.lblMvName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblMvName.Location = new System.Drawing.Point(7, 26);
            this.lblMvName.Name = "lblMvName";
            this.lblMvName.Size = new System.Drawing.Size(137, 16);
            this.lblMvName.TabIndex = 3;
            this.lblMvName.Text = "Distanz";
            this.lblMvName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picNextValueBtn
            // 
            this.picNextValueBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picNextValueBtn.Image = ((System.Drawing.Image)(resources.GetObject("picNextValueBtn.Image")));
            this.picNextValueBtn.Location = new System.Drawing.Point(144, 26);
            this.picNextValueBtn.Name = "picNextValueBtn";
            this.picNextValueBtn.Size = new System.Drawing.Size(11, 11);
            this.picNextValueBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picNextValueBtn.TabIndex = 4;
            this.picNextValueBtn.TabStop = false;
            this.picNextValueBtn.Click += new System.EventHandler(this.picNextValueBtn_Click);
            // 
            // lblMst
            // 
            this.lblMst.Location = new System.Drawing.Point(8, 8);
            this.lblMst.Name = "lblMst";
            this.lblMst.Size = new System.Drawing.Size(120, 16);
            this.lblMst.TabIndex = 5;
            this.lblMst.Text = "Messstelle";
            // 
            // picNextMst
            // 
            this.picNextMst.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picNextMst.Image = ((System.Drawing.Image)(resources.GetObject("picNextMst.Image")));
            this.picNextMst.Location = new System.Drawing.Point(144, 8);
            this.picNextMst.Name = "picNextMst";
            this.picNextMst.Size = new System.Drawing.Size(11, 11);
            this.picNextMst.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picNextMst.TabIndex = 6;
            this.picNextMst.TabStop = false;
            this.picNextMst.Click += new System.EventHandler(this.picNextMst_Click);
            // 
            // compactMsValDisplayMet
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.Name = "compactMsValDisplayMet";
            this.Size = new System.Drawing.Size(160, 82);
            this.panelOnline.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void refreshOnline()
        {
            base.refreshOnline();

            // Without blocks the labels keep whatever they last showed.
            if (MvList.Blocks != null)
            {
                // An index outside the list, such as 2 when only 2 blocks exist after the list
                // shrank, takes the blank-label path below.
                if (this.selectedIndex < MvList.Blocks.Count && this.selectedIndex >= 0)
                {
                    // Assumes every block is an MvItemInfoList; any other type gives null and
                    // throws on Label.
                    mstSelected = MvList.Blocks[selectedIndex] as MvItemInfoList;
                    this.lblMst.Text = mstSelected.Label;

                    // An out-of-range value index, for example after switching to a block with
                    // fewer values, is reset to the first value.
                    if (this.selectedValueIndex < mstSelected.Items.Count && selectedValueIndex >= 0)
                    {
                        MvItemInfo mv = mstSelected.Items[this.selectedValueIndex] as MvItemInfo;
                        // A null item leaves the labels as they were on this pass and falls back
                        // to the first value on the next refresh.
                        if (mv != null)
                        {
                            this.lblMv.Text = mv.ValueText + " " + mv.UnitText;
                            lblMvName.Text = mv.Label;
                        }
                        else
                            selectedValueIndex = 0;
                    }
                    else if (mstSelected.Items.Count > 0)
                    {
                        // For example, if value 3 was shown in a block of 4 and the new block has
                        // 2 values, the index drops to 0 and the first value is shown.
                        selectedValueIndex = 0;
                        MvItemInfo mv = mstSelected.Items[selectedValueIndex] as MvItemInfo;
                        this.lblMv.Text = mv.ValueText + " " + mv.UnitText;
                        lblMvName.Text = mv.Label;
                    }
                    else
                    {
                        this.lblMv.Text = "---";
                        lblMvName.Text = "---";
                    }
                    // During a communication error the value is hidden but its name stays visible.
                    if (commError)
                        this.lblMv.Text = "---";
                    // Hiding the button for an empty block matches the empty-block guard in
                    // picNextValueBtn_Click.
                    this.picNextValueBtn.Visible = mstSelected.Items.Count > 0;
                }
                else
                {
                    // mstSelected is not cleared here, so it still refers to the previously shown
                    // block and the value button keeps cycling that block's values.
                    this.lblMst.Text = "---";
                    this.lblMv.Text = "---";
                    lblMvName.Text = "---";
                }
                // lblMst is never empty after the blank-label paths above, so this mainly depends
                // on the block count.
                this.picNextMst.Visible = (MvList.Blocks.Count > 0 && this.lblMst.Text != "");
            }
        }

        private void picNextValueBtn_Click(object sender, System.EventArgs e)
        {
            // mstSelected stays null until refreshOnline has shown a valid block.
            if (mstSelected == null)
                return;
            if (mstSelected.Items.Count == 0)
                return;
            // Cycles through the block's values: with 3 values the index goes 0, 1, 2, 0.
            if (this.selectedValueIndex + 1 < this.mstSelected.Items.Count)
                this.selectedValueIndex++;
            else
                selectedValueIndex = 0;
            // The labels are written only in refreshOnline, so the new index becomes visible once
            // that runs again.
            this.Refresh();
        }

        private void picNextMst_Click(object sender, System.EventArgs e)
        {
            // With no blocks, selectedIndex is left unchanged and nothing is redrawn.
            if (this.MvList.Blocks == null || this.MvList.Blocks.Count == 0)
                return;
            // Cycles through the blocks and keeps selectedValueIndex; refreshOnline resets it if
            // the new block has fewer values.
            if (selectedIndex + 1 < MvList.Blocks.Count)
                selectedIndex++;
            else
                selectedIndex = 0;
            // The new block's label and values appear once refreshOnline runs, and that call also
            // corrects selectedValueIndex for the new block.
            this.Refresh();
        }
    }
}
