/*
 * Lays out a page with a white header strip, a picture area beneath it and a parameter panel
 * filling the rest. showPicture asks pictGen for the picture when a parameter changes. Language,
 * online state, view settings and ShowPictureArea changes instead rebuild the picture through
 * initPicture with the page description. With optimized release enabled in the start options, the
 * previous image is disposed before a new one is set, optionally followed by a forced collection
 * of its garbage-collector generation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
    /// <summary>
    /// Standard page which has room for a parameter block and a picture, order from top to bottom
    /// </summary>
    public partial class specialPagePict : SpecialPage
    {
        protected System.Windows.Forms.Panel panelParameter;
        protected System.Windows.Forms.Panel pnlHd;
        protected System.Windows.Forms.Label lblHdInfo;
        protected System.Windows.Forms.Label lblHd;
        protected System.Windows.Forms.Panel panelPict;
        protected System.Windows.Forms.PictureBox pictureHeader;
        protected PictureGenerator pictGen = null;
        protected bool showPictureArea;

        private System.ComponentModel.IContainer components = null;

        public specialPagePict()
        {
            InitializeComponent();
            // The picture area is shown by default until ShowPictureArea is set to false.
            this.showPictureArea=true;
        }

        protected override void Dispose(bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// panelParameter is added first and pnlHd last, because WinForms docks the last-added
        /// control first: pnlHd takes the top 24 pixels, panelPict the next 200, and panelParameter
        /// fills the remainder.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelParameter = new System.Windows.Forms.Panel();
            this.pnlHd = new System.Windows.Forms.Panel();
            this.lblHdInfo = new System.Windows.Forms.Label();
            this.lblHd = new System.Windows.Forms.Label();
            this.panelPict = new System.Windows.Forms.Panel();
            this.pictureHeader = new System.Windows.Forms.PictureBox();
            this.pnlHd.SuspendLayout();
            this.panelPict.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelParameter
            // 
            this.panelParameter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelParameter.Location = new System.Drawing.Point(0, 224);
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Size = new System.Drawing.Size(512, 160);
            this.panelParameter.TabIndex = 2;
            // 
            // pnlHd
            // 
            this.pnlHd.BackColor = System.Drawing.Color.White;
            this.pnlHd.Controls.Add(this.lblHdInfo);
            this.pnlHd.Controls.Add(this.lblHd);
            this.pnlHd.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHd.Location = new System.Drawing.Point(0, 0);
            this.pnlHd.Name = "pnlHd";
            this.pnlHd.Size = new System.Drawing.Size(512, 24);
            this.pnlHd.TabIndex = 3;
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
            // panelPict
            // 
            this.panelPict.Controls.Add(this.pictureHeader);
            this.panelPict.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPict.Location = new System.Drawing.Point(0, 24);
            this.panelPict.Name = "panelPict";
            this.panelPict.Size = new System.Drawing.Size(512, 200);
            this.panelPict.TabIndex = 4;
            // 
            // pictureHeader
            // 
            this.pictureHeader.BackColor = System.Drawing.Color.White;
            this.pictureHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureHeader.Location = new System.Drawing.Point(0, 0);
            this.pictureHeader.Name = "pictureHeader";
            this.pictureHeader.Size = new System.Drawing.Size(512, 200);
            this.pictureHeader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureHeader.TabIndex = 1;
            this.pictureHeader.TabStop = false;
            // 
            // specialPagePict
            // 
            this.Controls.Add(this.panelParameter);
            this.Controls.Add(this.panelPict);
            this.Controls.Add(this.pnlHd);
            this.Name = "specialPagePict";
            this.Size = new System.Drawing.Size(512, 384);
            this.pnlHd.ResumeLayout(false);
            this.panelPict.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Set the header values - info is shown in brackets
        /// </summary>
        /// <param name="header">The header - keep it less than 40 chars!</param>
        /// <param name="info">Info to be display (will be put inside of brackets)</param>
        protected void SetHeader(string header, string info)
        {
            this.lblHd.Text = header;
            // Empty info leaves the label blank without brackets; otherwise " v2 " becomes "(v2)".
            if (info != "")
                info = "(" + info.Trim() + ")";
            this.lblHdInfo.Text = info;
        }

        /// <summary>
        /// set the minimum height of the edit area of the derived page
        /// </summary>
        /// <param name="h">height in pixels</param>
        protected void setMinimalEditAreaHeight(int h)
        {
            Size s = MinimalSize;
            // Adds the fixed header and picture heights and keeps the width, e.g. h=160 gives
            // 160+24+200=384 with the designer sizes.
            s.Height = h + pnlHd.Height + panelPict.Height;
            MinimalSize = s;
        }

        /// <summary>
        /// A parameter has been changed - lets refresh the picture
        /// </summary>
        public override void OnParameterChanged()
        {
            showPicture();
        }

        public override void OnLanguageChanged(Text.TextProvider dictionary)
        {
            base.OnLanguageChanged(dictionary);
            initPicture(this.pg);
        }

        public override void OnOnlineStateChanged()
        {
            initPicture(this.pg);
        }

        protected override void onViewSettingsChanged()
        {
           initPicture(this.pg);
        }

        /// <summary>
        /// Tell the picture generator to load the picture and paint it
        /// </summary>
        protected void showPicture()
        {
            showPicture("");
        }

        protected void showPicture(int selectedIndex)
        {
            // The index is passed as text, e.g. 3 becomes "3"; the parameterless overload passes
            // an empty string.
            showPicture(selectedIndex.ToString());
        }

        protected void showPicture(string selectedItem)
        {
            if (context.SpecificFunctionContext.StartOptions.OptimizedRelease && pictureHeader.Image != null)
            {
                int gen = 0;
                pictureHeader.Image.Dispose();
                // The generation is read before the reference is cleared, so GC.Collect(gen)
                // targets the generation that held the old image; gen stays 0 when forced
                // collection is off.
                if ( context.SpecificFunctionContext.StartOptions.GarbageCollectorOnRelease)
                    gen = System.GC.GetGeneration(pictureHeader.Image);
                pictureHeader.Image = null;
                if (context.SpecificFunctionContext.StartOptions.GarbageCollectorOnRelease)
                    System.GC.Collect(gen);
            }
            // Without a generator the old image remains, or the box stays empty if it was just
            // cleared.
            if (pictGen != null)
                pictureHeader.Image = pictGen.GetPicture(selectedItem);
            if (context.SpecificFunctionContext.StartOptions.OptimizedRelease)
                pictureHeader.Refresh();
        }

        /// <summary>
        /// show or hide the application for the picture
        /// </summary>
        public override bool ShowPictureArea
        {
            set
            {
                this.showPictureArea = value;
                // The new flag takes effect by rebuilding the picture for the current page
                // description.
                this.initPicture(this.pg);
            }
        }

        public override void Release()
        {
            base.Release();
            // base.Release clears host, pg and devData but not context, so the start options are
            // still readable here.
            if (context.SpecificFunctionContext.StartOptions.OptimizedRelease && pictureHeader.Image != null)
            {
                (pictureHeader.Image as Bitmap).Dispose();
                int gen = System.GC.GetGeneration(pictureHeader.Image);
                pictureHeader.Image = null;
                if (context.SpecificFunctionContext.StartOptions.GarbageCollectorOnRelease)
                    System.GC.Collect(gen);
            }
        }
    }
}
