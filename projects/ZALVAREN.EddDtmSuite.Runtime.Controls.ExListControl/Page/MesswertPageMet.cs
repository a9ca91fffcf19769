/*
 * Shows measured values as a stacked horizontal bar graph and, for two device type ids, also shows
 * input-state text fields below the graph. The constructor chooses the mode through the PRadT62 or
 * PRadC62 setter, which sets field visibility and the graph's anchoring and height. Init and
 * SetPercentBarValues then split their arrays the same way: the leading entries go to the graph
 * and the trailing entries go to the input fields. Text comes from the TextProvider passed in, so
 * Init should run before values arrive.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	public class MesswertPageMet : ExListPageBase
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The constructor sets at most one of these flags, but both setters are public; Init and
		/// SetPercentBarValues test pRadT62 first, so it wins if both are true.
		/// </summary>
		private bool pRadT62;
		private bool pRadC62;
		private TextProvider dictionary;
		private System.Windows.Forms.Label label1;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphHStack bargraphHStack1;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextE4;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextE5;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextE6;

		/// <summary>
		/// Setting the PRadT62 and PRadC62 properties here, not the fields, also applies their
		/// input-field visibility and bar-graph layout; the later assignment fixes sgTextE6
		/// visibility.
		/// </summary>
		public MesswertPageMet(string devTypeId, TextProvider dictionary)
		{
			InitializeComponent();
			this.minimalHeight=272;
			this.PRadT62= devTypeId == "170620";
			// PRadC62 is set only when the type is not T62, because its false branch would hide
			// sgTextE4 and sgTextE5 and re-anchor the graph to the bottom, undoing the T62 layout.
			if(!this.pRadT62)
				this.PRadC62 = devTypeId == "160662";
			this.dictionary=dictionary;

			// For PRadC62 pages, Init later replaces these labels with labels[3] to labels[5].
			this.sgTextE4.Label=dictionary.Text("4342")+" 4";
			this.sgTextE5.Label=dictionary.Text("4342")+" 5";
			this.sgTextE6.Label=dictionary.Text("4342")+" 6";

			// label1 is created hidden in InitializeComponent, so this text appears only if
			// something later makes it visible.
			if(devTypeId=="170620" || devTypeId=="170610" || devTypeId=="170611")
				this.label1.Text=dictionary.Text("4342");
			else
				this.label1.Text=dictionary.Text("6123");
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

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.bargraphHStack1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphHStack();
            this.sgTextE4 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgTextE5 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgTextE6 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(6, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Messstelle";
            this.label1.Visible = false;
            // 
            // bargraphHStack1
            // 
            this.bargraphHStack1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bargraphHStack1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(230)), ((System.Byte)(230)));
            this.bargraphHStack1.BarHeight = 25;
            this.bargraphHStack1.DifferenceView = false;
            this.bargraphHStack1.Location = new System.Drawing.Point(6, 6);
            this.bargraphHStack1.Name = "bargraphHStack1";
            this.bargraphHStack1.ShowLabel = true;
            this.bargraphHStack1.Size = new System.Drawing.Size(270, 270);
            this.bargraphHStack1.SpaceHeight = 6;
            this.bargraphHStack1.TabIndex = 2;
            this.bargraphHStack1.TopOffset = 24;
            // 
            // sgTextE4
            // 
            this.sgTextE4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgTextE4.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(230)), ((System.Byte)(230)));
            this.sgTextE4.CurrentUnit = "";
            this.sgTextE4.CurrentValue = null;
            this.sgTextE4.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextE4.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextE4.FormatInfo = 0;
            this.sgTextE4.HelpLink = null;
            this.sgTextE4.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgTextE4.Label = "Eingang 4";
            this.sgTextE4.Location = new System.Drawing.Point(6, 120);
            this.sgTextE4.Name = "sgTextE4";
            this.sgTextE4.Readonly = false;
            this.sgTextE4.Size = new System.Drawing.Size(270, 24);
            this.sgTextE4.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextE4.TabIndex = 3;
            this.sgTextE4.ToolTip = null;
            this.sgTextE4.ToolTipStatus = null;
            this.sgTextE4.Visible = false;
            // 
            // sgTextE5
            // 
            this.sgTextE5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgTextE5.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(230)), ((System.Byte)(230)));
            this.sgTextE5.CurrentUnit = "";
            this.sgTextE5.CurrentValue = null;
            this.sgTextE5.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextE5.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextE5.FormatInfo = 0;
            this.sgTextE5.HelpLink = null;
            this.sgTextE5.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgTextE5.Label = "Eingang 5";
            this.sgTextE5.Location = new System.Drawing.Point(6, 150);
            this.sgTextE5.Name = "sgTextE5";
            this.sgTextE5.Readonly = false;
            this.sgTextE5.Size = new System.Drawing.Size(270, 24);
            this.sgTextE5.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextE5.TabIndex = 4;
            this.sgTextE5.ToolTip = null;
            this.sgTextE5.ToolTipStatus = null;
            this.sgTextE5.Visible = false;
            // 
            // sgTextE6
            // 
            this.sgTextE6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgTextE6.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(230)), ((System.Byte)(230)));
            this.sgTextE6.CurrentUnit = "";
            this.sgTextE6.CurrentValue = null;
            this.sgTextE6.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextE6.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextE6.FormatInfo = 0;
            this.sgTextE6.HelpLink = null;
            this.sgTextE6.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgTextE6.Label = "Eingang 6";
            this.sgTextE6.Location = new System.Drawing.Point(6, 180);
            this.sgTextE6.Name = "sgTextE6";
            this.sgTextE6.Readonly = false;
            this.sgTextE6.Size = new System.Drawing.Size(270, 24);
            this.sgTextE6.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextE6.TabIndex = 5;
            this.sgTextE6.ToolTip = null;
            this.sgTextE6.ToolTipStatus = null;
            this.sgTextE6.Visible = false;
            // 
            // MesswertPageMet
            // 
            this.Controls.Add(this.sgTextE6);
            this.Controls.Add(this.sgTextE5);
            this.Controls.Add(this.sgTextE4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bargraphHStack1);
            this.DockPadding.All = 10;
            this.Name = "MesswertPageMet";
            this.Size = new System.Drawing.Size(288, 282);
            this.ResumeLayout(false);

        }
		#endregion

		public bool PRadT62
		{
			get
			{
				return pRadT62;
			}
			set
			{
				pRadT62=value;
				this.sgTextE4.Visible=value;
				this.sgTextE5.Visible=value;
				// The T62 type has two inputs, so field 6 stays hidden whatever the value.
				this.sgTextE6.Visible=false;

				if(value)
				{
					this.bargraphHStack1.Anchor=(AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right);
					// Shrinks the bar graph to make room for the input fields below it; with
					// TopOffset 24 and SpaceHeight 6 the height is 90+24-3=111.
					this.bargraphHStack1.Height=90+bargraphHStack1.TopOffset-bargraphHStack1.SpaceHeight/2;
				}
				else
				{
					// Without the input fields the graph stretches with the page again.
					this.bargraphHStack1.Anchor=(AnchorStyles.Bottom|AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right);
				}
				// Redraws the graph after the anchor and height changes.
				this.bargraphHStack1.Refresh();
			}
		}

		public bool PRadC62
		{
			get
			{
				return pRadC62;
			}
			set
			{
				pRadC62=value;
				this.sgTextE4.Visible=value;
				this.sgTextE5.Visible=value;
				// All three fields start visible; Init can hide any of them whose label is empty.
				this.sgTextE6.Visible=value;

				if(value)
				{
					this.bargraphHStack1.Anchor=(AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right);
					// Same height as the T62 layout, 111 with the designer's offsets.
					this.bargraphHStack1.Height=90+bargraphHStack1.TopOffset-bargraphHStack1.SpaceHeight/2;
				}
				else
				{
					this.bargraphHStack1.Anchor=(AnchorStyles.Bottom|AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right);
				}
				this.bargraphHStack1.Refresh();
			}
		}

		/// <summary>
		/// Labels from index 3 onward belong to input fields for the two special types; the array
		/// must be at least 3 (PRadT62) or 6 (PRadC62) long.
		/// </summary>
		public void Init(string[] labels)
		{
			if(this.pRadT62)
			{
				// The T62 type drops the last two labels from the graph; with 5 labels the graph
				// gets the first 3.
				string[] newLabels=new string[labels.Length-2];
				for(int i=0; i<newLabels.Length;i++)
					newLabels[i]=labels[i];
				this.bargraphHStack1.Init(newLabels);
			}
			else if(this.pRadC62)
			{
				// An empty label hides that input field.
				this.sgTextE4.Visible=(labels[3]!="");
				this.sgTextE5.Visible=(labels[4]!="");
				this.sgTextE6.Visible=(labels[5]!="");
				this.sgTextE4.Label=labels[3];
				this.sgTextE5.Label=labels[4];
				this.sgTextE6.Label=labels[5];

				// The C62 type keeps all but the last three labels for the graph; with 6 labels
				// the graph gets indexes 0 to 2, and labels shorter than 3 would make the size
				// negative.
				string[] newLabels=new string[labels.Length-3];
				for(int i=0; i<newLabels.Length;i++)
					newLabels[i]=labels[i];
				this.bargraphHStack1.Init(newLabels);
			}
			else
			{
				this.bargraphHStack1.Init(labels);
			}
			// Turns off the graph labels in every mode, overriding the designer's ShowLabel =
			// true.
			this.bargraphHStack1.ShowLabel=false;
		}

		/// <summary>
		/// Values must match the Init layout: the trailing entries are input states, where 0 means
		/// active and anything else inactive.
		/// </summary>
		public void SetPercentBarValues(double[] values)
		{
			if(this.pRadT62)
			{
				// With 5 values the graph gets indexes 0 to 2, while values[3] and values[4] drive
				// inputs 4 and 5.
				double[] newValues=new double[values.Length-2];
				for(int i=0; i<newValues.Length;i++)
					newValues[i]=values[i];
				this.bargraphHStack1.SetValues(newValues);
				
				// The stat variable is reused: input 4 starts as inactive and switches to active
				// on 0, while input 5 sets both cases explicitly, so the previous value never
				// carries over.
				string stat=dictionary.Text("7338"); //inactive
				if(values[3]==0)
					stat=dictionary.Text("7337"); //active
				this.sgTextE4.CurrentValue=stat;
				if(values[4]==0)
					stat=dictionary.Text("7337"); //active
				else
					stat=dictionary.Text("7338"); //inactive
				this.sgTextE5.CurrentValue=stat;
			}
			else if(this.pRadC62)
			{
				// With 6 values the graph gets indexes 0 to 2, while values[3], values[4] and
				// values[5] drive inputs 4, 5 and 6.
				double[] newValues=new double[values.Length-3];
				for(int i=0; i<newValues.Length;i++)
					newValues[i]=values[i];
				this.bargraphHStack1.SetValues(newValues);
				
				string stat=dictionary.Text("7338"); //inactive
				if(values[3]==0)
					stat=dictionary.Text("7337"); //active
				this.sgTextE4.CurrentValue=stat;
				if(values[4]==0)
					stat=dictionary.Text("7337"); //active
				else
					stat=dictionary.Text("7338"); //inactive
				this.sgTextE5.CurrentValue=stat;
				if(values[5]==0)
					stat=dictionary.Text("7337"); //active
				else
					stat=dictionary.Text("7338"); //inactive
				this.sgTextE6.CurrentValue=stat;
			}
			else
			{
				// In the plain mode the whole array goes to the graph and no input fields are
				// touched.
				this.bargraphHStack1.SetValues(values);		
			}
		}

		public void SetPercentBarStatus(bool[] status)
		{
		}
	}
}
