/*
 * Edits the ordered segment list of a segmented tank in a segEditTab table, keeping the table rows
 * and the tank's Items list aligned by index. AddInitialization fills the table from Items.
 * EditAction applies each add, delete or move to both lists at the same index, then resizes and
 * reselects the table, stores the selection as highlight, raises a change and sends the tank's
 * validation result. Cell edits in the table raise the same change and validation, and selection
 * changes request a picture redraw.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	public class TankEditSeg : TankEditBase
    {
        #region edit actions for attaching eventhandlers

        public enum EditActions
		{
			add,
			delete,
			moveUp,
			moveDown
		}
        #endregion

		private segEditTab table;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;

		public TankEditSeg()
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
			this.table = new ZALVAREN.EddDtmSuite.Runtime.Tank.segEditTab(this.dictionary);
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.table.AutoScroll = true;
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.Location = new System.Drawing.Point(6, 30);
			this.table.Name = "table";
			this.table.Size = new System.Drawing.Size(606, 162);
			this.table.TabIndex = 0;
			table.OnSelectionChanged += new ZALVAREN.EddDtmSuite.Runtime.Tank.segEditTab.OnSelectionChangedEvent(this.table_OnSelectionChanged);
			table.OnChanged += new ZALVAREN.EddDtmSuite.Runtime.Tank.segEditTab.OnChangedEvent(this.table_OnChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Segmente";
			// 
			// TankEditSeg
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.table);
			this.Name = "TankEditSeg";
			this.ResumeLayout(false);

		}
		#endregion

		protected override void AddInitialization()
		{
			// Assumes the edited tank is a TankDefinitionSegment; the as-cast yields null
			// otherwise.
			TankDefinitionSegment tanksSeg = this.tank as TankDefinitionSegment;
			label = dictionary.Text("104950000");

			this.label1.Text = this.dictionary.Text("author_sId_85");
			this.table.SetDictionary(this.dictionary);

			foreach (TankSegment s in tanksSeg.Items)
				this.table.Add(s);

			this.table.ResizeTab();
			
			this.SetMenu();
		}

		protected override void SetMenu()
		{
			this.SendOnAction(this, "SegEditMenu");
		}

		public override Bitmap GetBitmap()
		{
			string picName="";
			// With no selected item picName stays empty, so the combined path is just picturePath.
			if (this.table.GetItem(this.table.SelectedIndex) != null)
			{
				switch(this.table.GetItem(this.table.SelectedIndex).Shape)
				{
					case Runtime.Tank.TankSegment.TankSegmentType.box:
						picName="segBox.png";
						break;
					case Runtime.Tank.TankSegment.TankSegmentType.cone:
						// A cone wider at the bottom than at the top uses segCone.png; an equal or
						// larger top diameter uses segCone2.png. Pyramids choose the same way by
						// XWidth.
						if ((this.table.GetItem(this.table.SelectedIndex) as TankSegmentCone).DiameterBottom > (this.table.GetItem(this.table.SelectedIndex) as TankSegmentCone).DiameterTop)
							picName="segCone.png";
						else
							picName="segCone2.png";
						break;
					case Runtime.Tank.TankSegment.TankSegmentType.cylinder:
						picName = "segCyl.png";
						break;
					case Runtime.Tank.TankSegment.TankSegmentType.pyramid:
						if ((this.table.GetItem(this.table.SelectedIndex) as TankSegmentPyramid).XWidthBottom > (this.table.GetItem(this.table.SelectedIndex) as TankSegmentPyramid).XWidthTop)
							picName="segPyr.png";
						else
							picName="segPyr2.png";
						break;
				}
			}

			picName = System.IO.Path.Combine(picturePath, picName);
			Bitmap picture;
            // Any load failure is written to the debugger log and a blank 10×10 bitmap is returned
            // instead of throwing.
            try
            {
                picture = new Bitmap(picName);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Log(0, "err", picName + " error" + e.Message + e.StackTrace );
                return new Bitmap(10,10);
            }

			return picture;
		}


		public void EditAction(EditActions action)
		{
			// The segment type only matters for add, so the other actions pass box as a default.
			this.EditAction(action, TankSegment.TankSegmentType.box);
		}


		public void EditAction(EditActions action, TankSegment.TankSegmentType type)
		{
			TankDefinitionSegment tanksSeg = this.tank as TankDefinitionSegment;
			int index;
			switch (action)
			{
				case EditActions.add:
					// Refuses only once more than 16 segments exist, so a 17th can still be added;
					// the early return also skips the refresh and notifications at the end.
					if (tanksSeg.Items.Count > 16) return;

					// Box stays the fallback if type matches none of the cases.
					TankSegment tankIns = new TankSegmentBox();
					switch (type)
					{
						case TankSegment.TankSegmentType.box:
							tankIns = new TankSegmentBox();
							break;
						case TankSegment.TankSegmentType.cylinder:
							tankIns = new TankSegmentCylinder();
							break;
						case TankSegment.TankSegmentType.cone:
							tankIns = new TankSegmentCone();
							break;
						case TankSegment.TankSegmentType.pyramid:
							tankIns = new TankSegmentPyramid();
							break;
					}

					// The new segment goes directly after the selected row, at the same index in
					// Items and in the table.
					index = this.table.SelectedIndex + 1;
					tanksSeg.InsertSegment(tankIns, index, true);
					this.table.Insert(tankIns, index);


					break;

				case EditActions.delete:
					// Deletion is skipped when one row remains, so this action never empties the
					// table.
					if (this.table.Count > 1)
					{
						index = this.table.SelectedIndex;
						tanksSeg.Items.Remove(this.table.GetItem(index));
						this.table.Remove(index);
						this.table.ResizeTab();
					}

					break;

				case EditActions.moveDown:
					// The index is read before either list moves, so Items and the table move the
					// same entry whichever of the two calls runs first.
					index = this.table.SelectedIndex;
					tanksSeg.Items.MoveDown(index);
					this.table.MoveDown(index);
					break;

				case EditActions.moveUp:
					index = this.table.SelectedIndex;
					this.table.MoveUp(index);
					tanksSeg.Items.MoveUp(index);
					break;
			}
			this.table.ResizeTab();
			this.table.SelectCurrentControl();
			// Stores the selected row index as text, as table_OnSelectionChanged also does.
			this.highlight = this.table.SelectedIndex.ToString();
			this.SendOnChanged();

			sendOnValidation(tanksSeg.Validate());

		}

		private void cmdInsert_Click(object sender, System.EventArgs e)
		{
			this.EditAction(EditActions.add);
		}

		private void cmdDelete_Click(object sender, System.EventArgs e)
		{
			this.EditAction(EditActions.delete);
		}

		private void cmdUp_Click(object sender, System.EventArgs e)
		{
			this.EditAction(EditActions.moveUp);
		}

		private void cmdDown_Click(object sender, System.EventArgs e)
		{
			this.EditAction(EditActions.moveDown);
		}

		private void table_OnChanged(int index)
		{
			this.SendOnChanged();
			TankDefinitionSegment tanksSeg = this.tank as TankDefinitionSegment;
			sendOnValidation(tanksSeg.Validate());

		}

		private void table_OnSelectionChanged(int index)
		{
			// Stores the selection for highlighting and asks the host to redraw the picture.
			this.highlight = index.ToString();
			this.SendOnAction(this, "RedrawPicture");
		}

	}
}
