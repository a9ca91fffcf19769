/*
 * Collects one distance in a fixed dialog. The constructor sets the header, label and unit on the
 * text box and switches it to integer input. Each edit parses the text into the public Distance
 * field and marks non-positive values on the field, and the OK button only closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.HwExchange
{
	/// <summary>
	/// Zusammenfassung für DistanceInput.
	/// </summary>
	public class DistanceInput : System.Windows.Forms.Form
	{
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBox1;
		private System.Windows.Forms.Button button1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds the last parsed edit, including zero or negative values, because ValueChanged
		/// stores the value before it checks it.
		/// </summary>
		public double Distance;

		/// <summary>
		/// Dialog for one positive distance. Distance starts at 0 and changes with every edit, so
		/// closing untouched returns 0.
		/// </summary>
		public DistanceInput(string hdr, string label, string unit)
		{
			// InitializeComponent must run first because it creates sgTextBox1. The settings below
			// then replace the designer's empty label, unit and String format.
			InitializeComponent();
            Distance = 0d;
            sgTextBox1.Label = label;
            sgTextBox1.CurrentUnit = unit;
            sgTextBox1.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            sgTextBox1.FormatInfo = 3;
            Text = hdr;
        }

		protected override void Dispose( bool disposing )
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

		private void InitializeComponent()
		{
			this.sgTextBox1 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// sgTextBox1
			// 
			this.sgTextBox1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sgTextBox1.CurrentUnit = "";
			this.sgTextBox1.CurrentValue = null;
			this.sgTextBox1.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBox1.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBox1.FormatInfo = 0;
			this.sgTextBox1.HelpLink = null;
			this.sgTextBox1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgTextBox1.Label = null;
			this.sgTextBox1.Location = new System.Drawing.Point(0, 16);
			this.sgTextBox1.Name = "sgTextBox1";
			this.sgTextBox1.Readonly = false;
			this.sgTextBox1.Size = new System.Drawing.Size(434, 24);
			this.sgTextBox1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBox1.TabIndex = 0;
			this.sgTextBox1.ToolTip = null;
			this.sgTextBox1.ToolTipStatus = null;
			this.sgTextBox1.ValueChanged += new System.EventHandler(this.sgTextBox1_ValueChanged);
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(184, 64);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(64, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// DistanceInput
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(434, 102);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.sgTextBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DistanceInput";
			this.Text = "DistanceInput";
			this.ResumeLayout(false);

		}

		private void sgTextBox1_ValueChanged(object sender, System.EventArgs e)
		{
            Distance = DtmMethodsBase.DoubleParse(sgTextBox1.CurrentValue);
            // Zero or below only marks the field as ERROR. Distance keeps the parsed value either
            // way.
            if (Distance <= 0)
                sgTextBox1.State = ZALVAREN.EddDtmSuite.sgControls.State.InvalidModified;
            else
                sgTextBox1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
        }

		private void button1_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
