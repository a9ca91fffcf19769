/*
 * Variant of compactMsValDisplay whose online panel carries a bold ONLINE label. The control is 82
 * pixels high, and the info label sits lower at y 64 so it clears the ONLINE label. Panel
 * switching and the error and simulation text come from the base class Refresh, which calls
 * refreshOnline here before showing the online panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Summary description for compactMsValDisplayOnline.
    /// </summary>
    public class compactMsValDisplayOnline : compactMsValDisplay
    {
        private System.Windows.Forms.Label labelOnline;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public compactMsValDisplayOnline()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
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
            this.labelOnline = new System.Windows.Forms.Label();
            this.panelOnline.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOnline
            // 
            this.panelOnline.Controls.Add(this.labelOnline);
            this.panelOnline.Name = "panelOnline";
            this.panelOnline.Size = new System.Drawing.Size(160, 82);
            this.panelOnline.Controls.SetChildIndex(this.labelOnline, 0);
            this.panelOnline.Controls.SetChildIndex(this.labelInfo, 0);
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(8, 64);
            this.labelInfo.Name = "labelInfo";
            // 
            // labelOnline
            // 
            this.labelOnline.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labelOnline.Location = new System.Drawing.Point(24, 24);
            this.labelOnline.Name = "labelOnline";
            this.labelOnline.Size = new System.Drawing.Size(96, 24);
            this.labelOnline.TabIndex = 1;
            this.labelOnline.Text = "ONLINE";
            this.labelOnline.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // compactMsValDisplayPR
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.Name = "compactMsValDisplayPR";
            this.Size = new System.Drawing.Size(160, 82);
            this.panelOnline.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Called by the base Refresh only while Online is true, and it sets the label back to its
        /// fixed text each time.
        /// </summary>
        protected override void refreshOnline()
        {
            base.refreshOnline();
            this.labelOnline.Text = "ONLINE";
        }
    }
}
