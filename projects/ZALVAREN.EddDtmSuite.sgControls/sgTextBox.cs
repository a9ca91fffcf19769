using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.sgControls
{
	/// <summary>
	/// Edit row: label, state icon, text box for the value and the unit behind it.
	/// </summary>
	public class sgTextBox : ZALVAREN.EddDtmSuite.sgControls.sgBaseControl
	{
		private string currentValue = "";
		private string currentUnit = "";
		private Format format = Format.None;
		private int formatInfo = 0;

		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Label unitLabel;
		private EditSize editSize;
		private System.EventHandler textValueChanged;

		#region Construction and destruction

		public sgTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// default
			this.EditSize = EditSize.Normal;
		}

		public sgTextBox(Format format, int formatInfo) : this()
		{
			this.format = format;
			this.formatInfo = formatInfo;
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

		/// <summary>
		/// Value shown in the text box; setting it raises no ValueChanged
		/// </summary>
		public string CurrentValue
		{
			get
			{
				return currentValue;
			}
			set
			{
				currentValue = (value == null) ? "" : value;
				// deactivate delegate before textbox
				textBox.TextChanged -= new EventHandler(MyValueChanged);
				textBox.Text = currentValue;
				// activate delegate
				textBox.TextChanged += new EventHandler(MyValueChanged);
			}
		}

		/// <summary>
		/// Unit text behind the value
		/// </summary>
		public string CurrentUnit
		{
			get
			{
				return currentUnit;
			}
			set
			{
				currentUnit = (value == null) ? "" : value;
				unitLabel.Text = currentUnit;
			}
		}

		/// <summary>
		/// Input format checked by ValidateInputFormat
		/// </summary>
		public Format Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
			}
		}

		/// <summary>
		/// Maximal length (String, Integer, Hex) or decimals (Float); 0 means no limit
		/// </summary>
		public int FormatInfo
		{
			get
			{
				return formatInfo;
			}
			set
			{
				formatInfo = value;
			}
		}

		public EditSize EditSize
		{
			set
			{
				editSize = value;
				RecalcLayout();
			}
			get
			{
				return editSize;
			}
		}

		public bool Readonly
		{
			get
			{
				return textBox.ReadOnly;
			}
			set
			{
				textBox.ReadOnly = value;
			}
		}

		/// <summary>
		/// Colour of the value text
		/// </summary>
		public Color ValueForeColor
		{
			get
			{
				return textBox.ForeColor;
			}
			set
			{
				textBox.ForeColor = value;
			}
		}

		public override bool ValidateInputFormat()
		{
			return DoInputCheck(format, formatInfo, currentValue);
		}

		/// <summary>
		/// Numbers may use '.' or ',' as decimal separator, as DoubleParse reads both.
		/// </summary>
		protected override bool DoInputCheck(Format format, int formatInfo, string testValue)
		{
			if (testValue == null)
				testValue = "";

			switch(format)
			{
				case Format.String:
					return formatInfo <= 0 || testValue.Length <= formatInfo;
				case Format.Integer:
					return Regex.IsMatch(testValue, @"^[+-]?\d+$") && (formatInfo <= 0 || testValue.Length <= formatInfo);
				case Format.Hex:
					return Regex.IsMatch(testValue, @"^[0-9A-Fa-f]+$") && (formatInfo <= 0 || testValue.Length <= formatInfo);
				case Format.Float:
					return Regex.IsMatch(testValue.Trim(), @"^[+-]?(\d+([.,]\d*)?|[.,]\d+)$");
				case Format.Exp:
					return Regex.IsMatch(testValue.Trim(), @"^[+-]?(\d+([.,]\d*)?|[.,]\d+)([eE][+-]?\d+)?$");
				default:
					return true;
			}
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.Name = "sgTextBox";
			this.Size = new System.Drawing.Size(192, 24);
		}

		protected override void CreateAdditionalControls()
		{
			base.CreateAdditionalControls();

			textBox = new TextBox();
			textBox.TextChanged += new EventHandler(MyValueChanged);
			textBox.KeyDown += new KeyEventHandler(MyKeyDown);
			Controls.Add(textBox);

			unitLabel = new Label();
			unitLabel.BackColor = Color.Transparent;
			Controls.Add(unitLabel);

			statePicture = new PictureBox();
			statePicture.SizeMode = PictureBoxSizeMode.StretchImage;
			statePicture.BackColor = Color.Transparent;
			Controls.Add(statePicture);

			Name = "sgTextBox";
			Paint += new System.Windows.Forms.PaintEventHandler(this.DrawHorizontalHelpLine);
		}
		#endregion

		public override void RecalcLayout()
		{
			base.RecalcLayout();

			// the unit starts 2 pixels behind the text box (tabs 16 to 18) and ends at the help icon
			switch(this.EditSize)
			{
				case EditSize.Small:
					SetControlPosition(textBox, 5, 10);
					SetControlPosition(unitLabel, 16, 13);
					break;
				case EditSize.Normal:
					SetControlPosition(textBox, 5, 11);
					SetControlPosition(unitLabel, 17, 13);
					break;
				case EditSize.Large:
					SetControlPosition(textBox, 5, 12);
					SetControlPosition(unitLabel, 18, 13);
					break;
			}

			this.Refresh();
		}

		private void MyValueChanged(object sender, EventArgs e)
		{
			// back-up input value;
			currentValue = textBox.Text;

			// call delegate for value-changed-event
			if(textValueChanged != null)
				textValueChanged(this, e);
		}

		private void MyKeyDown(object sender, KeyEventArgs e)
		{
			// keys typed into the text box count as keys of this control
			OnKeyDown(e);
		}

		/// <summary>
		/// text box value changed by the user
		/// </summary>
		public event System.EventHandler ValueChanged
		{
			add
			{
				textValueChanged += value;
			}
			remove
			{
				textValueChanged -= value;
			}
		}
	}
}
