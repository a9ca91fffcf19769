using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Summary description for DockedDialog.
    /// </summary>
    public partial class DockedDialog : System.Windows.Forms.UserControl
    {
        public DockedDialog()
        {
            components = null;

            pict = null;

            InitializeComponent();

            //
            // setup the TextRenderingHint so it works on Win2k and XP
            //
            OperatingSystem OSInfo = Environment.OSVersion;

            // Both branches assign the same hint, so painting uses single-bit grid-fitted text on
            // every Windows version.
            if (OSInfo.Version.Major >= 6)
                textRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            else
                textRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed objects are released only on an explicit dispose; the icon bitmap is
            // disposed and cleared so a repeated Dispose does nothing.
            if( disposing )
            {
                if(components != null) components.Dispose();
                if(pict != null) pict.Dispose();
                pict = null;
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
            // 
            // DockedDialog
            //
            Name = "DockedDialog";
            Size = new System.Drawing.Size(40, 150);
            Paint += new PaintEventHandler(DockedDialog_Paint);
        }
        #endregion

        public override string Text
        {
            get
            {
                return text;
            }

            // Setting the caption does not call Invalidate, so the new text appears only on the
            // next paint.
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Replaces the caption and loads the icon from the file path; the bitmap is disposed in
        /// Dispose, so a second call would leave the earlier bitmap undisposed.
        /// </summary>
        public void Init(string text, string iconPath)
        {
            this.text = text;
            pict = new Bitmap(iconPath);
        }
    }
}
