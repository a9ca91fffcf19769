/*
 * Asks for a device serial number, downloads the matching service file over HTTP and passes its
 * XML text to the navigator. initPage sets the header, prompt and field label from the dictionary
 * and prefills the field from the "Serialnumber" variable. ValidatePage stores the entered text,
 * shows a busy picture, downloads through the system default proxy with the current user's
 * credentials, then checks the response in stages. Each failed stage shows a message box and
 * returns false.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Internetseite.
	/// </summary>
	public class InternetPage : AssistentPageBase
	{
        internal static int marginLeft = 30;
    	private Label label1;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgSnr;
        /// <summary>
        /// Decoded response text. It is cleared at the start of each validation, so a failed
        /// attempt never keeps an earlier response.
        /// </summary>
        String downloadXml;

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.Windows.Forms.PictureBox pictureBoxInet;
        private System.ComponentModel.Container components;

		#region Windows Form Designer generated code
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal; the base class is
			// disposed in both cases.
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		public InternetPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(InternetPage));
            this.label1 = new System.Windows.Forms.Label();
            this.sgSnr = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.pictureBoxInet = new System.Windows.Forms.PictureBox();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.pictureBoxInet);
            this.panelPicture.Controls.Add(this.label1);
            this.panelPicture.Name = "panelPicture";
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.sgSnr);
            this.panelEdit.Name = "panelEdit";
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
            this.label1.Location = new System.Drawing.Point(32, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(528, 168);
            this.label1.TabIndex = 2;
            this.label1.Text = "Geben Sie bitte die Seriennummer des Originalgerätes ein";
            // 
            // sgSnr
            // 
            this.sgSnr.CurrentUnit = "";
            this.sgSnr.CurrentValue = null;
            this.sgSnr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgSnr.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgSnr.FormatInfo = 0;
            this.sgSnr.HelpLink = null;
            this.sgSnr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgSnr.Label = "Seriennummer";
            this.sgSnr.Location = new System.Drawing.Point(32, 24);
            this.sgSnr.Name = "sgSnr";
            this.sgSnr.Readonly = false;
            this.sgSnr.Size = new System.Drawing.Size(472, 24);
            this.sgSnr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgSnr.TabIndex = 0;
            this.sgSnr.ToolTip = null;
            this.sgSnr.ToolTipStatus = null;
            this.sgSnr.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // pictureBoxInet
            // 
            this.pictureBoxInet.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxInet.Image")));
            this.pictureBoxInet.Location = new System.Drawing.Point(264, 104);
            this.pictureBoxInet.Name = "pictureBoxInet";
            this.pictureBoxInet.Size = new System.Drawing.Size(72, 72);
            this.pictureBoxInet.TabIndex = 3;
            this.pictureBoxInet.TabStop = false;
            this.pictureBoxInet.Visible = false;
            // 
            // InternetPage
            // 
            this.Name = "InternetPage";
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		//--------------------------------------------------------------------
		public override bool ValidatePage()
		{
            downloadXml = "";
            // ISO-8859-1 maps every byte to one character, so decoding the raw response cannot
            // fail.
            Encoding encoding = Encoding.GetEncoding("iso-8859-1");

            ((HwExNavigator)navigator).SerialNumber = sgSnr.CurrentValue;

            // Refresh repaints the picture at once, because the download below runs synchronously
            // on this thread and would otherwise stop it from being drawn.
            pictureBoxInet.Visible = true;
            pictureBoxInet.Refresh();

            // The navigator keeps the raw text, while only the parsed integer goes into the query.
            int serialnr = DtmMethodsBase.IntParse(sgSnr.CurrentValue);
            string myHttpWebRequestUri = "https://www.device-service.example/service/requestservicedtmfile.aspx?Location=DE&SerialNumber=" + serialnr;
            // This sets the process-wide default proxy, so later requests that use the default
            // also carry these credentials.
            WebProxy defaultProxy = WebProxy.GetDefaultProxy();
            defaultProxy.Credentials = CredentialCache.DefaultCredentials;
            GlobalProxySelection.Select = defaultProxy;
            WebClient downloadClient = new WebClient();

            try
            {
                Byte[] downloadData = downloadClient.DownloadData(myHttpWebRequestUri);
                downloadXml = encoding.GetString(downloadData);
            }
            catch (Exception ex)
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("user1_sId_308") + "\r\n" + ex.Message);
                return false;
            }
            finally
            {
                // Hides the busy picture whether the download succeeded or threw.
                pictureBoxInet.Visible = false;
            }

            // A response that does not contain the root name is rejected with its own message
            // before any XML parsing.
            if (downloadXml.IndexOf("ServiceDTM")==-1 && downloadXml.IndexOf("ServiceDTM3")==-1)
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("user1_sId_307"));
                return false;
            }

            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the response are not fetched.
            xmldoc.XmlResolver = null;

            try
            {
                xmldoc.LoadXml(downloadXml);
            }
            catch (Exception ex)
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("user1_sId_308") + " " + ex.Message);
                return false;
            }
            if (xmldoc.DocumentElement == null)
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("user1_sId_308"));
                return false;
            }
            // Text that merely contains the name passes the check above but fails here. Only after
            // this check does the raw text reach the navigator's FileXmlData.
            if (xmldoc.DocumentElement.Name != "ServiceDTM" && xmldoc.DocumentElement.Name != "ServiceDTM3")
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("user1_sId_308"));
                return false;
            }
            ((HwExNavigator)navigator).FileXmlData = downloadXml;

            return true;
		}

		/// <summary>
		/// Picks one of two header and prompt pairs from the navigator's IsDeviceLabelVisible; the
		/// serial field label is set in both cases.
		/// </summary>
		protected override bool initPage()
		{
			panelHeader.Visible = true;

            if (((HwExNavigator)navigator).IsDeviceLabelVisible())
            {
                labelHeader.Text = arg.Dictionary.Text("user2_sId_140428_093759");
                label1.Text = arg.Dictionary.Text("user2_sId_140428_100042");
            }
            else
            {
                labelHeader.Text = arg.Dictionary.Text("user1_sId_301");
                label1.Text = arg.Dictionary.Text("user1_sId_304");
            }
			sgSnr.Label = arg.Dictionary.Text("1099");

			// Vorbelegung:
            sgSnr.CurrentValue = arg.Variables.GetVariable("Serialnumber").ValueStr;

			return true;
		}
	}

}
