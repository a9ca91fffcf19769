/*
 * Shows a tank's computed results on an editor page: the usable volume and a table with one row
 * per point, converted into the volume unit picked in the combo box. AddInitialization runs the
 * tank calculation, fills the unit list and selects the first unit. Each selection change rebuilds
 * the label and the table through showResults. GetBitmap draws the same Xp and Yp points as a
 * graph. Three public getters expose the current unit, its conversion factor and its number
 * format, so other code can render volumes the way this page does.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Shows the usable volume and the level table (%, lin %, volume) in a volume unit chosen from
	/// lstUnit.
	/// </summary>
	public class TankEditResult : TankEditBase
    {

		/// <summary>
		/// The selected item's text is the unit key. showResults and all three getters pass it to
		/// the unit lookup.
		/// </summary>
		private System.Windows.Forms.ComboBox lstUnit;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblVol;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ListView resultView;
		private System.ComponentModel.Container components = null;

		public TankEditResult()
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

		#region Vom Komponenten-Designer generierter Code
		private void InitializeComponent()
        {
			this.lstUnit = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.lblVol = new System.Windows.Forms.Label();
			this.resultView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lstUnit
			// 
			this.lstUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstUnit.Location = new System.Drawing.Point(150, 42);
			this.lstUnit.Name = "lstUnit";
			this.lstUnit.Size = new System.Drawing.Size(66, 21);
			this.lstUnit.TabIndex = 1;
			this.lstUnit.SelectedIndexChanged += new System.EventHandler(this.lstUnit_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(18, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(142, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Nutzvolumen (0% ... 100%)";
			// 
			// lblVol
			// 
			this.lblVol.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblVol.Location = new System.Drawing.Point(18, 42);
			this.lblVol.Name = "lblVol";
			this.lblVol.Size = new System.Drawing.Size(126, 18);
			this.lblVol.TabIndex = 4;
			this.lblVol.Text = "label3";
			this.lblVol.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// resultView
			// 
			this.resultView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.resultView.BackColor = System.Drawing.SystemColors.Control;
			this.resultView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader1,
																						 this.columnHeader2,
																						 this.columnHeader3,
																						 this.columnHeader4});
			this.resultView.Location = new System.Drawing.Point(240, 12);
			this.resultView.Name = "resultView";
			this.resultView.Size = new System.Drawing.Size(270, 186);
			this.resultView.TabIndex = 7;
			this.resultView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Nr.";
			this.columnHeader1.Width = 30;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "%";
			this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "lin%";
			this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "V []";
			this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader4.Width = 90;
			// 
			// TankEditResult
			// 
			this.Controls.Add(this.resultView);
			this.Controls.Add(this.lblVol);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lstUnit);
			this.Name = "TankEditResult";
			this.Size = new System.Drawing.Size(546, 204);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void AddInitialization()
		{
			label = this.dictionary.Text("author_sId_77");
			this.lblVol.Height = this.lstUnit.Height;
            
			this.label2.Text = this.dictionary.Text("author_sId_84");

			// Must run before showResults, which reads Vol_100, Vol_0, Np, Xp and Yp.
			this.tank.Calculate();

			// m³ is always the first item, so SelectedIndex 0 is always valid. When only SI units
			// are allowed, it is the only item.
			this.lstUnit.Items.Add("m³");
			if (!this.OnlySIUnitsAllowed)
            {
                this.lstUnit.Items.Add("l");
                this.lstUnit.Items.Add("hl");
                this.lstUnit.Items.Add("ft³");
                this.lstUnit.Items.Add("in³");
                this.lstUnit.Items.Add("gal");
                this.lstUnit.Items.Add("yd³");
                this.lstUnit.Items.Add("barrel");
            }
			// Setting the index raises SelectedIndexChanged, which already calls showResults.
			this.lstUnit.SelectedIndex = 0;

			this.showResults();
		}


		public override Bitmap GetBitmap()
		{
			// Plots the same Xp and Yp arrays the table lists, sized to this control, on a
			// near-white background.
			return ZALVAREN.EddDtmSuite.Runtime.GUI.Util.LintabGraph.GetBitmap(this.tank.Xp, this.tank.Yp, this.Width, this.Height, Color.FromArgb(250, 250, 250));
		}

        /// <summary>
        /// Same graph as the overload above, but at a size the caller chooses.
        /// </summary>
        public override Bitmap GetBitmap(int width, int height)
        {
            return ZALVAREN.EddDtmSuite.Runtime.GUI.Util.LintabGraph.GetBitmap(this.tank.Xp, this.tank.Yp, width, height, Color.FromArgb(250, 250, 250));
        }


		void showResults()
		{
			// fakt converts from tank.Unit cubed to the selected unit. unitFormat picks the
			// decimal count from the converted total, and every row uses it.
			double fakt = unit.VolumeFakt(this.tank.Unit, (string)this.lstUnit.SelectedItem);
			string unitFormat = unit.format(this.tank.Vol_100, this.tank.Unit, (string)this.lstUnit.SelectedItem);
			// The label shows Vol_100 alone, without Vol_0.
			lblVol.Text = string.Format("{0:" + unitFormat + "}", this.tank.Vol_100 * fakt);

			// Widths and header texts are reset on every call, so the volume header follows the
			// current unit, for example "Vol. [l]" after picking litres.
			this.resultView.Columns[0].Width = 30;
			this.resultView.Columns[1].Width = 60;
			this.resultView.Columns[2].Width = 60;
			this.resultView.Columns[3].Width = 90;

			this.resultView.Columns[0].Text = "Nr.";
			this.resultView.Columns[1].Text = "%";
			this.resultView.Columns[2].Text = "lin %";
			this.resultView.Columns[3].Text = "Vol. ["+ this.lstUnit.SelectedItem.ToString() + "]";

			// Clearing first means repeated calls, such as one per unit change, leave exactly Np
			// rows instead of appending.
			this.resultView.Items.Clear();

			// Xp and Yp must hold at least Np entries.
			for (int i = 0; i < this.tank.Np; i++)
			{
				// Row numbers are one-based: point i = 0 shows as "1".
				ListViewItem item = new ListViewItem((i+1).ToString());
				item.Text = (i+1).ToString();
				this.resultView.Items.Add(item);
				// Percent columns are shown unconverted with three decimals. Only the volume
				// column uses fakt and unitFormat.
				item.SubItems.Add(string.Format("{0:0.000}", this.tank.Xp[i]));
				item.SubItems.Add(string.Format("{0:0.000}", this.tank.Yp[i]));
				// Row volume is (Vol_100 * lin% / 100 + Vol_0) * fakt. For example, Vol_100 = 2.0,
				// lin% = 25 and Vol_0 = 0.5 give 1.0 before conversion.
				item.SubItems.Add(string.Format("{0:" + unitFormat + "}", (tank.Vol_100 * this.tank.Yp[i]/100.0 + tank.Vol_0) * fakt));
			}

		}

		/// <summary>
		/// Fires on every index change, including the one set in AddInitialization.
		/// </summary>
		private void lstUnit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.showResults();
		}


		/// <summary>
		/// If the lookup throws, these getters fall back to "" here, to a factor of 1.0 and to the
		/// format "0".
		/// </summary>
		public string VolumnUnit
		{
			get
			{
				try
				{
					// Casting a null SelectedItem to string yields null without throwing, so with
					// nothing selected this returns null rather than the fallback.
					return (string)this.lstUnit.SelectedItem;
				}
				catch
				{
					return "";
				}
			}
		}

        public double VolumnFactor
        {
            get
            {
                try
                {
                    // Same factor showResults uses, so a caller multiplying a tank volume by it
                    // reproduces the table's converted values.
                    return unit.VolumeFakt(this.tank.Unit, (string)this.lstUnit.SelectedItem);
                }
                catch
                {
                    return 1.0;
                }
            }
        }

		
		public string VolumnFormat
		{
			get
			{
				try
				{
					// Based on Vol_100, like the label and every row, so values formatted with it
					// match the displayed ones.
					return unit.format(this.tank.Vol_100, this.tank.Unit, (string)this.lstUnit.SelectedItem);
				}
				catch
				{
					return "0";
				}
			}
		}


	}
}
