/*
 * A password prompt for service access: OK or Enter passes the typed text to
 * VendorSpecifics.Service.CheckServicePw. On success it sends "SetZalvarenService" with "1"
 * through sendMessageToBo and requests the UI to close; on failure it shows an info box and stays
 * open. OK starts disabled and is enabled by the first text change. addFdtAxInit localizes the
 * captions and arms a one-time focus grab, which the Paint handler performs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	public class ServiceLogin : FdtControlBase
	{
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPw;
		/// <summary>
		/// Set by addFdtAxInit and cleared by the first Paint in which the control lacks focus, so
		/// focus is taken only once.
		/// </summary>
		private bool bFirstTime;
		private System.ComponentModel.Container components = null;

		public ServiceLogin()
		{
			// This call is required by the Windows.Forms Form Designer.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.txtPw = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmdOk
			// 
			this.cmdOk.Enabled = false;
            this.cmdOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOk.Location = new System.Drawing.Point(96, 48);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.TabIndex = 2;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdCancel
			// 
            this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(176, 48);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 24);
			this.cmdCancel.TabIndex = 1;
			this.cmdCancel.Text = "Abbrechen";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// txtPw
			// 
			this.txtPw.Location = new System.Drawing.Point(96, 16);
			this.txtPw.Name = "txtPw";
			this.txtPw.PasswordChar = '*';
			this.txtPw.Size = new System.Drawing.Size(152, 20);
			this.txtPw.TabIndex = 0;
			this.txtPw.Text = "";
			this.txtPw.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPw_KeyPress);
			this.txtPw.TextChanged += new System.EventHandler(this.txtPw_TextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(51, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Passwort";
			// 
			// ServiceLogin
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPw);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOk);
			this.Name = "ServiceLogin";
			this.Size = new System.Drawing.Size(256, 80);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ServiceLogin_Paint);
			this.ResumeLayout(false);
		}
		#endregion

		protected override bool addFdtAxInit()
		{
			label1.Text = dictionary.Text("6250");
			cmdCancel.Text = dictionary.Text("12");
			cmdOk.Text = dictionary.Text("5");
			this.bFirstTime = true;
			return true;
		}

		/// <summary>
		/// Shared by the OK button and the Enter key; callers close the UI only when this returns
		/// true.
		/// </summary>
		private bool checkPW(string pw)
		{
			if (VendorSpecifics.Service.CheckServicePw(pw))
			{
				sendMessageToBo("SetZalvarenService","1");
				return true;
			}
			else
			{
				context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("29002"));
				return false;
			}
		}

		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			if (checkPW(txtPw.Text))
				closeUIRequest();
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			closeUIRequest();
		}

		private void txtPw_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Character 13 is carriage return, so Enter submits even while the OK button is still
			// disabled.
			if (e.KeyChar == (char)13)
				if (checkPW(txtPw.Text))
					closeUIRequest();
		}

		private void ServiceLogin_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (this.Focused == false)
			{
				if (this.bFirstTime)
				{
					this.bFirstTime = false;
					this.Focus();
				}
			}
		}

		private void txtPw_TextChanged(object sender, System.EventArgs e)
		{
			// Nothing in this class disables the button again, even if the text is later cleared.
			this.cmdOk.Enabled = true;
		}
	}
}
