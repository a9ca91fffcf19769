/*
 * Shows one measured value from MvList at a time in a compact panel, with a button that steps
 * through the list. refreshOnline keeps selectedIndex inside the list and shows the item's value,
 * unit and label. It shows "---" on a communication error or when no item can be shown, and hides
 * the button when the list has at most one item. Clicking the button advances the index, wrapping
 * to 0, then repaints.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
public class compactMsValDisplaySensor : ZALVAREN.EddDtmSuite.Runtime.GUI.Util.compactMsValDisplay
{
	private System.Windows.Forms.PictureBox picNextBtn;
	private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel lblMwName;
	private System.Windows.Forms.Label lblMv;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;
	
	/// <summary>
	/// Konstruktor
	/// </summary>
	public compactMsValDisplaySensor() : base()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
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
			System.Resources.ResourceManager resources = new ResourceManager(typeof(compactMsValDisplaySensor));
			this.picNextBtn = new System.Windows.Forms.PictureBox();
			this.lblMwName = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.lblMv = new System.Windows.Forms.Label();
			this.panelOnline.SuspendLayout();
			this.SuspendLayout();

			this.panelOnline.Controls.Add(this.lblMwName);
			this.panelOnline.Controls.Add(this.lblMv);
			this.panelOnline.Controls.Add(this.picNextBtn);
			this.panelOnline.Name = "panelOnline";
			this.panelOnline.Controls.SetChildIndex(this.labelInfo, 0);
			this.panelOnline.Controls.SetChildIndex(this.picNextBtn, 0);
			this.panelOnline.Controls.SetChildIndex(this.lblMv, 0);
			this.panelOnline.Controls.SetChildIndex(this.lblMwName, 0);


			this.labelInfo.Location = new System.Drawing.Point(8, 56);
			this.labelInfo.Name = "labelInfo";

			this.picNextBtn.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
			this.picNextBtn.Image = ((Image)(resources.GetObject("picNextBtn.Image")));
			this.picNextBtn.Location = new System.Drawing.Point(139, 8);
			this.picNextBtn.Name = "picNextBtn";
			this.picNextBtn.Size = new Size(16, 16);
			this.picNextBtn.TabIndex = 2;
			this.picNextBtn.TabStop = false;
			this.picNextBtn.Click += new System.EventHandler(this.picNextBtn_Click);

			this.lblMwName.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
			this.lblMwName.FlatStyle = FlatStyle.System;
			this.lblMwName.Location = new System.Drawing.Point(8, 8);
			this.lblMwName.Name = "lblMwName";
			this.lblMwName.Size = new Size(129, 16);
			this.lblMwName.TabIndex = 1;
			this.lblMwName.Text = "Distanz";

			this.lblMv.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
			this.lblMv.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((FontStyle.Bold)), GraphicsUnit.Point, ((Byte)(0)));
			this.lblMv.Location = new System.Drawing.Point(1, 32);
			this.lblMv.Name = "lblMv";
			this.lblMv.Size = new Size(158, 24);
			this.lblMv.TabIndex = 0;
			this.lblMv.Text = "---";
			this.lblMv.UseMnemonic = false;
			this.lblMv.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.Name = "compactMsValDisplaySensor";
			this.panelOnline.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	#endregion

	#region Protected functions
	protected override void refreshOnline()
	{
		// An index past the end resets to 0: with 2 items and index 5 the first item is shown. A
		// negative index is not reset and leads to "---".
		base.refreshOnline();
			// Anzeige des eigentlichen Wertes
			// keine gültigen Wert
			if(selectedIndex >= MvList.Items.Count)
				selectedIndex = 0;
			if((selectedIndex < MvList.Items.Count) && (selectedIndex >= 0))
			{
				DtmLibrary.MvItemInfo item = MvList.Items[selectedIndex];
				this.lblMv.Text = item.ValueText+" "+item.UnitText;
				this.lblMwName.Text = item.Label;

				// On a communication error only the value is blanked; the label keeps the item
				// name.
				if(this.commError)
					this.lblMv.Text = "---";

			}
			else
			{
				this.lblMv.Text = "---";
				this.lblMwName.Text = "---";
			}
			if(MvList.Items.Count <= 1)
				this.picNextBtn.Visible = false;
			else
				this.picNextBtn.Visible = true;
	}

	#endregion
	#region Public functions
	private void picNextBtn_Click(object sender, System.EventArgs e)
	{
		if(MvList.Items.Count == 0)
			return;

		// With 3 items, index 2 wraps to 0.
		if(selectedIndex + 1 < MvList.Items.Count)
			selectedIndex++;
		else
			selectedIndex = 0;

		this.Refresh();
	}

	/// <summary>
	/// Setzt Anzeigenformat
	/// </summary>
	/// <param name="backColorOnline">Hintergrundfarbe Online</param>
	/// <param name="borderColor">Rahmenfarbe</param>
	/// <param name="backColorOffline">Hintergrundfarbe Offline</param>
	public override void SetColors(System.Drawing.Color backColorOnline, System.Drawing.Color borderColor, System.Drawing.Color backColorOffline)
	{
		base.SetColors(backColorOnline, borderColor, backColorOffline );
		// The panel inside also takes the online color.
		this.panelOnline.BackColor = backColorOnline;
	}
	#endregion
}
}
