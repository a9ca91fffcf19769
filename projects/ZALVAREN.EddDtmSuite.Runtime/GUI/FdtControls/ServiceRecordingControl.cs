/*
 * Shows one docked, centered label that reports service recording status, and shows or hides the
 * whole control. Each of the three properties stores its value and then calls SetText. The display
 * therefore always matches the latest combination of Checked, Pause and ServiceInfoLbl, whatever
 * order they are set in.
 */
using System;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.ComponentModel;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	public class ServiceRecordingControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components = null;

        private Boolean pauseVisible;
		private Boolean isChecked;
		private String  serviceInfoLbl;

		public ServiceRecordingControl()
		{
			InitializeComponent();
		}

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

		#region Vom Windows Form-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Serviceaufzeichnung läuft";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ServiceRecordingControl
			// 
			this.Controls.Add(this.label1);
			this.Name = "ServiceRecordingControl";
			this.Size = new System.Drawing.Size(192, 24);
			this.ResumeLayout(false);
		}
		#endregion

		public Boolean Pause
		{
			get { return pauseVisible; }
			set 
			{
				pauseVisible = value;
				this.SetText();
			}
		
		}
		public Boolean Checked
		{
			get { return isChecked;}
			set
			{
				isChecked = value;
				this.SetText();
			}
		}
		public String ServiceInfoLbl
		{
			get { return serviceInfoLbl;}
			set 
			{
				serviceInfoLbl = value;
				this.SetText();
			}
		}

		/// <summary>
		/// Checked decides whether the control and its label are visible. When checked, the label
		/// shows ServiceInfoLbl and the background marks pause: the system Control color while
		/// Pause is true, AntiqueWhite while it is false. When unchecked, the text is left as it
		/// was but nothing is shown.
		/// </summary>
		private void SetText()
		{
			if (isChecked)
			{
				if(pauseVisible)
				{
					this.label1.Text = serviceInfoLbl;
					this.label1.BackColor = System.Drawing.SystemColors.Control;
				}
				else
				{
					this.label1.Text = serviceInfoLbl;
					this.label1.BackColor = System.Drawing.Color.AntiqueWhite;
				}
				this.Visible = true;
				this.label1.Visible = true;
			}
			else
			{
				this.Visible = false;
				this.label1.Visible = false;
			}

		}

	}
}
