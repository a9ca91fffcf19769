/*
 * A page that builds one row control per MvItemInfo entry and stacks them vertically. Label
 * entries become read-only text boxes, button entries become buttons, and any other type becomes
 * an sgLabel. The index-based setters then update rows by position and silently skip invalid
 * indexes or rows of the wrong control type. A button click raises OnAction with this page's Name
 * and the button's Name.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	/// <summary>
	/// Page showing a table of value rows and action buttons.
	/// </summary>

	public class DiagPageTableSg2 : ExListPageBase
	{
		// EventHandlerDeclaration für OnAction-Event---------------------------

		public delegate void OnActionEvent(string tableId,string actionId);
		public event OnActionEvent OnAction;

		private System.ComponentModel.Container components = null;		

		ZALVAREN.EddDtmSuite.sgControls.sgBaseControl[] rows;


		public DiagPageTableSg2()
		{
			InitializeComponent();
			// An empty array keeps RowCount at 0 and makes every setter a no-op before InitTable
			// runs.
			rows=new ZALVAREN.EddDtmSuite.sgControls.sgTextBox[0];
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.components = new System.ComponentModel.Container();
		}

        /// <summary>
        /// Each label becomes an entry named by its index ("0", "1", …). That index then becomes
        /// the control Name and the actionId passed to OnAction for buttons.
        /// </summary>
        public void InitTable(MvItemInfo.ContolTypeSelection controlType, bool online, params string[] labels)
		{
			MvItemInfoList list=new MvItemInfoList();
			for(int i=0;i<labels.Length;i++)
				list.Items.Add(new MvItemInfo(i.ToString(),labels[i],controlType));
			this.InitTable( list , online);
		}


		/// <summary>
		/// creates the controls dynamically and adds it to the control
		/// </summary>
		public void InitTable(MvItemInfoList infoList, bool online)
		{
			this.rows=new ZALVAREN.EddDtmSuite.sgControls.sgBaseControl[infoList.Items.Count];
			const int top_start=8;
			const int left_start=4;

			int top=top_start;
			int left=left_start;

			// Rows start at y=8 and each one advances by its height plus 3. For example, two rows
			// of height 20 give tops 8 and 31, and a final top of 54.
			for(int i=0;i<this.rows.Length;i++)
			{
				MvItemInfo info=infoList.Items[i];
				ZALVAREN.EddDtmSuite.sgControls.sgBaseControl control;
				switch(info.ControlType)
				{
					case MvItemInfo.ContolTypeSelection.label:
						sgTextBox label=new sgTextBox(ZALVAREN.EddDtmSuite.sgControls.Format.String, 1000);
						label.Format=ZALVAREN.EddDtmSuite.sgControls.Format.None;
						label.CurrentValue="---";
						label.EditSize=ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
						label.Readonly=true;
						control=label;
						break;
					case MvItemInfo.ContolTypeSelection.button:
						sgButton button=new sgButton();
						control=button;
						button.ButtonText=info.ValueText;
						button.EditSize=ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
						button.Click+=new EventHandler(rowBt_Click);
						// Buttons are clickable only in online mode; SetEnabledBt can change this
						// later.
						button.Enabled=online;
						break;
					default:
						control=new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
						break;
				}

				this.Controls.Add(control);
				control.Name=info.Name;
				control.Left=left;
				control.Top=top;
				// The width leaves the left margin on both sides, and the right anchor keeps the
				// row stretching when the page is resized.
				control.Width=this.Width-2*left;
				control.Anchor=AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
				control.Label=info.Label;
				control.BackColor=Color.FromArgb(230, 230, 230);
				control.Indent=Indent.Left;
				control.RecalcLayout();
				rows[i]=control;
				top+=control.Height+3;
			}
			// The bottom of the row stack becomes the page's minimal height, which the list
			// control compares against the space it has available.
			minimalHeight=top;
		}

		

		/// <summary>
		/// Only text-box rows accept a value; buttons and sgLabel rows are left unchanged.
		/// </summary>
		public void SetValue(int row, string data)
		{
			if(row>=0 && row<this.rows.Length)
				if(this.rows[row] is sgTextBox)
					(this.rows[row] as sgTextBox).CurrentValue=data;
		}

		public void SetValue(int row, string label, string data)
		{
			if(row>=0 && row<this.rows.Length)
			{
				// The label is set for any row type, while the value is written only to text
				// boxes.
				rows[row].Label=label;
				if(this.rows[row] is sgTextBox)
					(this.rows[row] as sgTextBox).CurrentValue=data;
			}
		}

		public void SetToolTip(int row, string text)
		{
			if(row>=0 && row<this.rows.Length)
				this.rows[row].ToolTip=text;
		}

		public void SetForeColor(int row, Color color)
		{
			if(row>=0 && row<this.rows.Length)
				if(this.rows[row] is sgTextBox)
					(this.rows[row] as sgTextBox).ValueForeColor=color;
		}

		public void SetEnabledBt(int row, bool en)
		{
			if(row>=0 && row<this.rows.Length)
				if(this.rows[row] is sgButton)
					(this.rows[row] as sgButton).Enabled=en;
		}

		public int RowCount
		{
			get {return this.rows.Length;
			}
		}


		private void rowBt_Click(object sender, EventArgs e)
		{
			sgButton bt=sender as sgButton;
			// The table ID is this page's Name and the action ID is the button's Name, taken from
			// the entry's Name in InitTable.
			if(bt!=null && this.OnAction!=null)
				this.OnAction(this.Name,bt.Name);
		}
	}
}
