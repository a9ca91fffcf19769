/*
 * A dialog where the user ticks sections and enters note text. A fixed cover checkbox sits first
 * in the selection group. AddCheckbox stacks more checkboxes below it, one row apart, and each
 * visible one grows the group and the form and shrinks the notes box by one row height.
 * SetCoverCheckboxText with empty text hides the cover row and shifts the layout back up. After
 * OK, callers read the choices through CheckboxChecked, GetSelectedSections and GetNoteText.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ViewAndPrint
{
	public class PageSelect : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.GroupBox gbNotes;
		private System.Windows.Forms.CheckBox cbCover;
		private System.Windows.Forms.GroupBox gbSelect;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components;
		/// <summary>
		/// Row index for the next added checkbox; it starts at 1 because the cover checkbox takes
		/// row 0, and drops to 0 when the cover is hidden.
		/// </summary>
		private int iNrOfCheckboxes = 1;
			
		public PageSelect()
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
			cbCover = new System.Windows.Forms.CheckBox();
			button1 = new System.Windows.Forms.Button();
			gbNotes = new System.Windows.Forms.GroupBox();
			richTextBox1 = new System.Windows.Forms.RichTextBox();
			gbSelect = new System.Windows.Forms.GroupBox();
			gbNotes.SuspendLayout();
			gbSelect.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbCover
			// 
			cbCover.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			cbCover.Checked = true;
			cbCover.CheckState = System.Windows.Forms.CheckState.Checked;
			cbCover.FlatStyle = System.Windows.Forms.FlatStyle.System;
			cbCover.Location = new System.Drawing.Point(8, 16);
			cbCover.Name = "cbCover";
			cbCover.Size = new System.Drawing.Size(544, 24);
			cbCover.TabIndex = 0;
			cbCover.Text = "Deckblatt";
			// 
			// button1
			// 
			button1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			button1.Location = new System.Drawing.Point(8, 272);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(560, 23);
			button1.TabIndex = 4;
			button1.Text = "OK";
			button1.Click += new System.EventHandler(button1_Click);
			// 
			// gbNotes
			// 
			gbNotes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			gbNotes.Controls.Add(richTextBox1);
			gbNotes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			gbNotes.Location = new System.Drawing.Point(8, 64);
			gbNotes.Name = "gbNotes";
			gbNotes.Size = new System.Drawing.Size(560, 200);
			gbNotes.TabIndex = 6;
			gbNotes.TabStop = false;
			gbNotes.Text = "Notes";
			// 
			// richTextBox1
			// 
			richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			richTextBox1.Location = new System.Drawing.Point(8, 24);
			richTextBox1.Name = "richTextBox1";
			richTextBox1.Size = new System.Drawing.Size(544, 168);
			richTextBox1.TabIndex = 0;
			richTextBox1.Text = "";
			// 
			// gbSelect
			// 
			gbSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			gbSelect.Controls.Add(cbCover);
			gbSelect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			gbSelect.Location = new System.Drawing.Point(8, 8);
			gbSelect.Name = "gbSelect";
			gbSelect.Size = new System.Drawing.Size(560, 48);
			gbSelect.TabIndex = 7;
			gbSelect.TabStop = false;
			gbSelect.Text = "Sensor Documentation";
			// 
			// PageSelect
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(576, 302);
			ControlBox = false;
			Controls.Add(gbSelect);
			Controls.Add(gbNotes);
			Controls.Add(button1);
			Name = "PageSelect";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Druckauswahl";
			gbNotes.ResumeLayout(false);
			gbSelect.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		
		#region Internal events
		private void button1_Click(object sender, System.EventArgs e)
		{
			// ControlBox is off, so this button is the visible way to close the form, and it
			// reports OK to the caller.
			DialogResult = DialogResult.OK;
			Close();
		}
		#endregion
		#region Set and Get methods
		public void AddCheckbox(string name, string text)
		{
			AddCheckbox(name, text, false);
		}

		public void AddCheckbox(string name, string text, bool bChecked)
		{
			AddCheckbox(name, text, bChecked, true);
		}

		public void AddCheckbox(string name, string text, bool bChecked, bool bVisible)
		{
			int iCheckBoxHeight;
			System.Windows.Forms.CheckBox cb;
		
			// Empty text adds nothing and changes no layout.
			if(text != "")
			{
				iCheckBoxHeight = cbCover.Height;
				//add to dynamic checkboxes items
				cb = new System.Windows.Forms.CheckBox();
				cb.Left = cbCover.Left;
				// Example: with the cover at Top 16 and height 24, the first added box goes to 16
				// + 1*24 = 40 and the second to 64.
				cb.Top = cbCover.Top + (iNrOfCheckboxes*iCheckBoxHeight);
				cb.Width = cbCover.Width;
				cb.Anchor = cbCover.Anchor;
				cb.FlatStyle = cbCover.FlatStyle;
				cb.Text = text;
				cb.Name = name;
				cb.Visible = bVisible;
				cb.Checked = bChecked;
			
				gbSelect.Controls.Add(cb);
				// Hidden boxes are still added to the group and found by name lookups, but they
				// take no row, so the next visible box reuses their position.
				if(bVisible)
				{
					gbSelect.Height = gbSelect.Height + iCheckBoxHeight;
					gbNotes.Top = gbNotes.Top + iCheckBoxHeight;
					gbNotes.Height = gbNotes.Height - iCheckBoxHeight;
					Height = Height + iCheckBoxHeight;
					iNrOfCheckboxes += 1;
				}
			}
		}

		public void SetCoverCheckboxChecked(bool bChecked)
		{
			cbCover.Checked = bChecked;
		}

		/// <summary>
		/// Matches by control name, including the cover; returns false when no checkbox has this
		/// name.
		/// </summary>
		public bool CheckboxChecked(string name)
		{
			bool bReturn = false;
					
			foreach (Control item in gbSelect.Controls)
			{
				if (item.GetType() == typeof(CheckBox))
				{
					CheckBox ch = item as CheckBox;
					if (ch != null)
					{
						if (name == ch.Name)
						{
							bReturn |= ch.Checked;
						}
					}
				}
			}
			return bReturn;
		}

		public string GetSelectedSections()
		{
			string sReturn = "";

			foreach (Control item in gbSelect.Controls)
			{
				// The cover is skipped, so only added sections are listed, each preceded by a line
				// break and "- "; the result is empty when none are checked.
				if (item.GetType() == typeof(CheckBox) && item != cbCover)
				{
					CheckBox ch = item as CheckBox;
					if (ch != null)
					{
						if (ch.Checked)
						{
							sReturn += "\r\n- ";
							sReturn += ch.Text;
						}
					}
				}
			}
			return sReturn;
		}

		public string GetNoteText()
		{
			return richTextBox1.Text;
		}

		public void SetNoteText(string text)
		{
			richTextBox1.Text = text;
		}

		public void SetNoteHeadline(string text)
		{
			gbNotes.Text = text;
		}

		public void SetSelectHeadline(string text)
		{
			gbSelect.Text = text;
		}

		public void SetHeadline(string text)
		{
			this.Text = text;
		}

		/// <summary>
		/// Added checkboxes are not moved here, so an empty text should come before AddCheckbox to
		/// keep their rows inside the shrunken group.
		/// </summary>
		public void SetCoverCheckboxText(string text)
		{
			//if cover checkbox text is empty : hide element
			if(text == "")
			{
				//no cover checkbox
				iNrOfCheckboxes -= 1;
				//hide
				cbCover.Visible = false;
				// Unchecking keeps CheckboxChecked false for the hidden cover.
				cbCover.Checked = false;
				//resize
				{
					int iCheckBoxHeight = cbCover.Height;
					gbSelect.Height -= iCheckBoxHeight;
					gbNotes.Top -= iCheckBoxHeight;
					gbNotes.Height += iCheckBoxHeight;
					Height -= iCheckBoxHeight;
				}
			}
			cbCover.Text = text;
		}
		#endregion
	}
}
