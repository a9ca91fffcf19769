/*
 * Introduces the hardware exchange and reads the new electronics in the background. initPage fills
 * the texts from the dictionary, blocks the forward step and starts the "HwExchange" read through
 * onAction. The reply arrives in CallbackMessage, which stores the read data set, identity and
 * type in the HwExNavigator and releases forward. ValidatePage also clears the block, so leaving
 * the page never keeps forward blocked.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Einleitungsseite
	/// </summary>
	public class IntroPage : AssistentPageBase
	{
        internal static int marginLeft = 30;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Label label3;
 
		private System.Windows.Forms.PictureBox pictureElectronics;
        private System.ComponentModel.Container components;

		#region Windows Form Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		public IntroPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(IntroPage));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureElectronics = new System.Windows.Forms.PictureBox();
            this.panelPicture.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.pictureElectronics);
            this.panelPicture.Controls.Add(this.label3);
            this.panelPicture.Controls.Add(this.label2);
            this.panelPicture.Controls.Add(this.label1);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(592, 296);
            // 
            // panelEdit
            // 
            this.panelEdit.Location = new System.Drawing.Point(0, 328);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(592, 56);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(464, 112);
            this.label1.TabIndex = 4;
            this.label1.Text = "1. Sensordaten";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 136);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(480, 112);
            this.label2.TabIndex = 8;
            this.label2.Text = "2. DTM-Daten";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(24, 256);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(480, 32);
            this.label3.TabIndex = 9;
            this.label3.Text = "Klicken Sie auf weiter, wenn Sie den angeschlossenen Elektronikeinsatz initialisie" +
                "ren und die DTM-Daten wiederherstellen wollen.";
            // 
            // pictureElectronics
            // 
            this.pictureElectronics.Image = ((System.Drawing.Image)(resources.GetObject("pictureElectronics.Image")));
            this.pictureElectronics.Location = new System.Drawing.Point(512, 16);
            this.pictureElectronics.Name = "pictureElectronics";
            this.pictureElectronics.Size = new System.Drawing.Size(52, 85);
            this.pictureElectronics.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureElectronics.TabIndex = 10;
            this.pictureElectronics.TabStop = false;
            // 
            // IntroPage
            // 
            this.Name = "IntroPage";
            this.panelPicture.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		//--------------------------------------------------------------------
        public override bool ValidatePage()
		{
            // Releases the forward block set in initPage (the read has released it already).
            navigator.BlockStepForward = false;

            // Always true, so this page never refuses to move on by itself.
            return true;
		}

		protected override bool initPage()
		{
            labelHeader.Text = arg.Dictionary.Text("user1_sId_297");
            panelHeader.Visible = true;
            panelHeader.BackColor = SystemColors.Control;
            panelEdit.Visible = false;
            panelPicture.Dock = DockStyle.Fill;
            panelPicture.BackColor = SystemColors.Control;
            // The edit panel is hidden and collapsed to zero height so the docked picture panel
            // fills the page.
            panelEdit.Height = 0;

            // The first paragraph changes with the device label; the other two texts are the same
            // in both cases.
            if (((HwExNavigator)navigator).IsDeviceLabelVisible())
                    label1.Text = arg.Dictionary.Text("user2_sId_140428_092755");
            else
                label1.Text = arg.Dictionary.Text("user1_sId_361");

            label2.Text = arg.Dictionary.Text("user1_sId_362");
            label3.Text = arg.Dictionary.Text("user1_sId_363");

            // Forward stays blocked until the read of the new electronics has arrived (CallbackMessage).
            navigator.BlockStepForward = true;
            // Starts empty, so any value other than "1" left by onAction counts as the read not
            // having started.
            string started = "";
            onAction("HwExchange", "read", ref started);
            // Without communication the read cannot start (as the selection page says then).
            if (started != "1")
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("8031"));

			return true;
		}

		/// <summary>
		/// The read of the new electronics: its data set, identity and type go to the navigator for
		/// the later pages, then forward is released.
		/// </summary>
		public override string CallbackMessage(string messageType, object messageData)
		{
			// The as-casts turn any other message type into null, so failed reads, downloads and
			// foreign messages are ignored without throwing.
			CommServiceResult res = messageData as CommServiceResult;
			CsrHwExchange read = res == null ? null : res.SpecificData as CsrHwExchange;
			if (read != null && res.Success == 1 && !read.Download)
			{
				HwExNavigator nav = (HwExNavigator)navigator;
				nav.OnlineXmlData = read.XmlRead;
				nav.IdentData = read.DeviceIdent;
				nav.DeviceSubDevTypeId = read.TypeInfo.SubDeviceType;
				nav.DeviceName = read.TypeInfo.DeviceName;
				nav.DeviceVersion = read.TypeInfo.FirmwareVersion;
				// The measuring type is derived from the same sub-device type stored as
				// DeviceSubDevTypeId above.
				nav.MeasType = new ZalvarenSubDeviceId(read.TypeInfo.SubDeviceType).MeasType;
				navigator.BlockStepForward = false;
				onDataChanged();
			}
			// Returns "1" whether or not the data was taken, so an ignored message looks the same
			// to the caller as a handled one.
			return "1";
		}

	}

}
