/*
 * Wraps a standard Button in the labelled row of the base control. The base constructor builds the
 * inner button through the overridden CreateAdditionalControls and places it through RecalcLayout,
 * and both run before this constructor's body. Clicks on the button are re-raised through this
 * control's own Click event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.sgControls
{
	/// <summary>
	/// Summary description for sgButton.
	/// </summary>
	public class sgButton : sgBaseControl
	{
		private EditSize		editSize;
		private string			sbttnText = null;
		private System.Windows.Forms.Button button;
		private System.EventHandler ButtonClicked;
	
		#region Construction and destruction

		public sgButton()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// default
			this.EditSize		 = EditSize.Normal;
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

		public string ButtonText
		{
			get
			{
				return sbttnText;
			}
			set
			{
				sbttnText = value;
				TruncateLabel(button, sbttnText);
			}
		}

		public EditSize EditSize
		{
			// Storing the size does not move the button; the new width takes effect at the next
			// RecalcLayout, such as after a resize.
			set
			{
				editSize = value;
			}
			get
			{
				return editSize;
			}
		}


		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.Name = "sgButton";
			this.Size = new System.Drawing.Size(136, 24);
		}
		#endregion

		protected override void CreateAdditionalControls()
		{
			base.CreateAdditionalControls();

			button = new Button();
			button.Location = new Point(0, 3);
			button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			button.Click += new EventHandler(button_Click);
			Controls.Add(button);		
			
			Name = "sgButton";
		}


		public override void RecalcLayout()
		{
			base.RecalcLayout();
			
			// The button starts at the half-width tab and ends at a tab picked by size; for a
			// 136x24 control that is 68 to 85, 110 or 112 pixels.
			switch(this.EditSize)
			{
				case EditSize.Small:
					SetControlPosition(button, 5, 10);
					break;
				case EditSize.Normal:
					SetControlPosition(button, 5, 11);
					break;
				case EditSize.Large:
					SetControlPosition(button, 5, 12);
					break;
			}

			TruncateLabel(button, sbttnText);
			this.Refresh();
		}


		/// <summary>
		/// Forwards the click with this control, not the inner Button, as sender, and does nothing
		/// when no handler is attached.
		/// </summary>
		private void button_Click(object sender, EventArgs e)
		{
			if (ButtonClicked != null)
				ButtonClicked(this, e);
		}

		/// <summary>
		/// button clicked 
		/// </summary>
		public event System.EventHandler Click
		{
			add
			{
				ButtonClicked += value;
			}
			remove
			{
				ButtonClicked -= value;
			}
		}

	}
}
