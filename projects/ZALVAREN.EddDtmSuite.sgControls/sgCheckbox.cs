/*
 * Presents a boolean parameter as a CheckBox beside the base label, with a state icon and a
 * gradient help line painted under the label. CurrentValue mirrors the box: user clicks update it
 * and raise ValueChanged, while assigning it from code changes the box silently.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.sgControls
{
	/// <summary>
	/// Summary description for sgCheckbox.
	/// </summary>
	public class sgCheckbox : ZALVAREN.EddDtmSuite.sgControls.sgBaseControl
	{
		private bool currentValue;

		private System.Windows.Forms.CheckBox checkBox;
		private System.EventHandler CheckboxValueChanged;

		#region Construction and destruction

		public sgCheckbox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
		#endregion

		public bool CurrentValue
		{
			get
			{
				return currentValue;
			}
			set
			{	
				currentValue = value;

				// deactivate delegate before checkbox
				checkBox.CheckedChanged -= new EventHandler(MyValueChanged);
				// The handler is unhooked around this assignment so a value set from code does not
				// raise ValueChanged; removing a new delegate for the same method works because
				// delegates compare by target and method.
				checkBox.Checked = value;
				// activate delegate
				checkBox.CheckedChanged += new EventHandler(MyValueChanged);
			}
		}


		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.Name = "sgCheckbox";
			this.Size = new System.Drawing.Size(150, 24);
		}

		protected override void CreateAdditionalControls()
		{
			base.CreateAdditionalControls();

			checkBox = new CheckBox();
			checkBox.FlatStyle = FlatStyle.Standard;
			checkBox.CheckedChanged += new EventHandler(MyValueChanged);
			Controls.Add(checkBox);

			// Creating statePicture lets the base State setter show its icon and lets the base
			// layout place it between tabs 3 and 4.
			statePicture = new PictureBox();
			statePicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			statePicture.BackColor = Color.Transparent;
			Controls.Add(statePicture);

			Name = "sgButton";
			Paint += new System.Windows.Forms.PaintEventHandler(this.DrawHorizontalHelpLine);

		}
		#endregion

		public override void RecalcLayout()
		{
			base.RecalcLayout();
			
			// SetControlPosition makes a CheckBox square, so the box sits at the half-width tab
			// and is as wide as the control is high, e.g. 24 pixels.
			SetControlPosition(checkBox, 5, 11);
			this.Refresh();
		}
		#region IME handling
		
		/// <summary>
		/// returns the checked state of the checkbox
		/// </summary>
		/// <returns></returns>
		private bool ValueFromControl()
		{
			return checkBox.Checked;
		}

		private void ValueToControl()
		{
			checkBox.Checked = currentValue;
		}

		#endregion

		/// <summary>
		/// Reads the box back before notifying, so handlers already see the new value in
		/// CurrentValue.
		/// </summary>
		private void MyValueChanged(object sender, EventArgs e)
		{
			// back-up input value;
			currentValue = ValueFromControl();

			// call delegate for value-changed-event
			if(CheckboxValueChanged != null)
				CheckboxValueChanged(this, e);
		}

		/// <summary>
		/// checkbox value changed
		/// </summary>
		public event System.EventHandler ValueChanged
		{
			add
			{
				CheckboxValueChanged += value;
			}
			remove
			{
				CheckboxValueChanged -= value;
			}
		}
	}
}
