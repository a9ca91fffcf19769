using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using System.Reflection;

namespace ZALVAREN.EddDtmSuite.sgControls
{
	//
	/// <summary>
	/// Summary description for sgBaseControl.
	/// </summary>
	public class sgBaseControl : System.Windows.Forms.UserControl
	{
		protected System.ComponentModel.IContainer components;

		#region Property definitions

		private float originalFontSize;

		/// <summary>
		/// Label that contains the parameter name
		/// </summary>
		protected Label label;
		/// <summary>
		/// Only shown if a help link is assigned to this control
		/// </summary>
		protected PictureBox helpPicture;
		/// <summary>
		/// Status image that is shown if this control is <I>read only</I>
		/// </summary>
		protected PictureBox statePicture = null;

		/// <summary>
		/// Holds the value of the parameter name that is shown in the control
		/// </summary>
		protected string slabel;

		private Indent indent;
		private string helpLink;

		/// <summary>
		/// The control used for ToolTips
		/// </summary>
		protected System.Windows.Forms.ToolTip toolTipControl;
		private string toolTip;
		private string toolTipStatus;
		private State state;

		private string measValueStatusSymbolInfo = "";
		private MeasValueStatusSymbol measValueStatus = MeasValueStatusSymbol.NoSymbol;

		#endregion

		/// <summary>
		/// positions of the tabs
		/// </summary>
		private int[] tabPositions;

		#region Tab Positions

		/// <summary>
		/// Index 0 and index 15 are never assigned and stay 0, so tab 0 is the left edge. Example
		/// for width 192, height 24: tab 3 = 96-16-5 = 75, tab 4 = 91, tab 12 = 168, tab 13 = 176.
		/// </summary>
		public static int[] GetTabPositions(int width, int height)
		{
			int[] _tabPositions = new int [21];
			_tabPositions[1] = width/20;
			_tabPositions[2] = width/10;
			// Leaves a square of two thirds of the height, plus a 5 pixel gap, before the centre
			// for the state icon placed between tabs 3 and 4.
			_tabPositions[3] = width/2 - 2*height/3 - 5;
			_tabPositions[4] = width/2 - 5;
			_tabPositions[5] = width/2;
			_tabPositions[6] = width/2 + 5*width/64;
			_tabPositions[7] = width/2 + 6*width/64;
			_tabPositions[8] = width/2 + 10*width/64;
			_tabPositions[9] = width/2 + 12*width/64;
			_tabPositions[10] = 5*width/8;
			_tabPositions[11] = 13*width/16;
			_tabPositions[12] = width - height;
			_tabPositions[13] = width - 2*height/3;
			_tabPositions[14] = width;
			_tabPositions[16] = 5*width/8 + 2;
			_tabPositions[17] = 13*width/16 + 2;
			_tabPositions[18] = width - height + 2;
			_tabPositions[19] = 12*width/16;
			_tabPositions[20] = 12*width/16 + 2;
			return _tabPositions;
		}
		#endregion

		#region Construction and destruction

		/// <summary>
		/// Child controls must exist before RecalcLayout, which positions them; derived
		/// constructors run their own InitializeComponent only after this one has already laid out
		/// the row.
		/// </summary>
		public	sgBaseControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// create controls
			CreateAdditionalControls();
			
			// Recalculate the Layout
			RecalcLayout();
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
		/// creates all controls
		/// </summary>
		protected virtual void CreateAdditionalControls()
		{
			// The label is created before the help icon so derived overrides can call the base
			// first and then rely on both existing.
			label = new Label();
			label.Location = new System.Drawing.Point(0, 3);
			label.BackColor = Color.Transparent;
			Controls.Add(label);

			helpPicture = new PictureBox();
			helpPicture.Cursor = System.Windows.Forms.Cursors.Default;
			helpPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			helpPicture.Click += new System.EventHandler(helpPicture_Click);
			Controls.Add(helpPicture);
		}

		/// <summary>
		/// recalculates all layout of the sub-controls
		/// </summary>
		public virtual void RecalcLayout()
		{
			// Tab positions are recomputed from the current size each time, so every resize moves
			// all child controls proportionally.
			tabPositions = sgBaseControl.GetTabPositions(this.Width, this.Height);

			switch(this.Indent)
			{
				case Indent.Left :
					SetControlPosition(label, 0, 3);
					break;
				case Indent.Normal :
					SetControlPosition(label, 1, 3);
					break;
				case Indent.Right :
					SetControlPosition(label, 2, 3);
					break;
			}
			
			if (helpPicture != null)
				SetControlPosition(helpPicture, 13, 14, 2*this.Height/3);

			if (statePicture != null)
				SetControlPosition(statePicture, 3, 4, 2*this.Height/3);

			// Truncation depends on the label width just set, so it must come after positioning.
			TruncateLabel(label, slabel);
		}
		
		/// <summary>
		/// controls the value to check if entered data has a valid format
		/// This function may be overriden by derived classes.
		/// </summary>
		public virtual bool ValidateInputFormat()
		{
			return true;
		}

		/// <summary>
		/// validates the input value within <I>testValue</I> related to the <I>Format</I> property 
		/// </summary>
		protected virtual bool DoInputCheck(Format format, int formatInfo, string testValue)
		{
			return true;
		}

		#region Font Handling

		/// <summary>
		/// Sets the font of all controls and childs
		/// </summary>
		/// <param name="font">Current font of all controls</param>
		protected virtual void SetFont( Font font )
		{
			try
			{
				// A failure while setting one child's font is only logged, and any remaining
				// children keep their old font.
				foreach(System.Windows.Forms.Control a in this.Controls)
				{
					a.Font = font;
				}
			}
			catch(Exception)
			{
				System.Diagnostics.Debug.WriteLine("SetFont::Exception: " +
					"Font = " + (font != null?font.Name:"NULL"));
			}
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			// A change of system colours also resets every child to the system menu font.
			SetFont(System.Windows.Forms.SystemInformation.MenuFont);
			Invalidate(true);
			base.OnSystemColorsChanged (e);
		}

		#endregion

		#region Access modifiers

		/// <summary>
		/// Value of the parameter name
		/// </summary>
		public string Label
		{
			get
			{
				return slabel;
			}
			set
			{
				slabel = value;
				TruncateLabel(label, slabel);
			}
		}

		/// <summary>
		/// Sets the maximal label size with <I>...</I> if necessary
		/// </summary>
		/// <param name="ctrl">control who owns the label</param>
		/// <param name="label">the full size label</param>
		protected virtual void TruncateLabel(Control ctrl, string label)
		{
			// The text is measured with the control's own font, so bold and regular fonts truncate
			// at different lengths.
			Font fo = ctrl.Font;
			Graphics gr = ctrl.CreateGraphics();

			// Check control size and set tooltip if necessary
			if(gr.MeasureString(label, fo).Width > ctrl.Width)
			{
				// Drops one character at a time until the text plus an ellipsis fits; costs one
				// measurement per removed character.
				string truncatedString = label.Substring(0, label.Length - 1);

				while(truncatedString.Length > 0)
				{
					if(gr.MeasureString(truncatedString + "...", fo).Width > ctrl.Width)
					{
						truncatedString = truncatedString.Substring(0, truncatedString.Length - 1);
					}
					else
					{
						ctrl.Text = truncatedString + "...";
						break;
					}
				}

				// If we couldn't fit the label with the elipsis, then go with no elipsis
				if (truncatedString.Length == 0)
					ctrl.Text = "...";
			}
			else
				ctrl.Text = label;

			// Called after every truncation because the label tooltip depends on whether the shown
			// text differs from the full label.
			SetTooltips();
		}

		/// <summary>
		/// Controls the indent of the label
		/// </summary>
		public Indent Indent
		{
			get
			{
				return indent;
			}
			set
			{
				indent = value; 
				this.RecalcLayout(); 
			}
		}

		/// <summary>
		/// Help topic of this control
		/// </summary>
		public string HelpLink
		{
			get
			{
				return helpLink;
			}
			set
			{
				helpLink = value;

				if (helpPicture != null)
				{
					if (helpLink != null && helpLink.Length > 0)
					{
						// The help icon is loaded from an embedded resource each time a non-empty
						// link is set.
						helpPicture.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.helpdoc.ico"));
						helpPicture.Cursor = System.Windows.Forms.Cursors.Help;
					}
					else
					{
						helpPicture.Image = null;
						helpPicture.Cursor = System.Windows.Forms.Cursors.Default;
					}
					helpPicture.Refresh();
				}

			}
		}

		public MeasValueStatusSymbol MeasValueStatus
		{
			get
			{
				return measValueStatus;
			}
			set
			{
				measValueStatus = value;

				// The help picture is shared with the help icon, so setting a status replaces
				// whatever image the help link put there.
				if (helpPicture != null)
				{
					if(measValueStatus == MeasValueStatusSymbol.Ok)
						helpPicture.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.device ok.ico"));
					else if(measValueStatus == MeasValueStatusSymbol.Warning)
						helpPicture.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.warning.ico"));
					else
						helpPicture.Image = null;

					helpPicture.Refresh();
				}
			}
		}

		public string MeasValueStatusSymbolInfo
		{
			get
			{
				return measValueStatusSymbolInfo;
			}
			set
			{
				measValueStatusSymbolInfo = value;
				// The status text becomes the tooltip of the help picture, not the label.
				toolTipControl.SetToolTip(helpPicture, measValueStatusSymbolInfo);
			}
		}

		protected virtual void SetTooltips()
		{
			// An explicit tooltip wins; otherwise the full label is shown only when the visible
			// text was truncated.
			if(ToolTip != null && ToolTip != String.Empty)
				toolTipControl.SetToolTip(label, ToolTip); 
			else if(label.Text != slabel)
				toolTipControl.SetToolTip(label, slabel);
			else
				toolTipControl.SetToolTip(label, null);

			if(statePicture != null)
				toolTipControl.SetToolTip(statePicture, ToolTipStatus);
		}

		/// <summary>
		/// ToolTip of the control
		/// </summary>
		public string ToolTip
		{
			get
			{
				return toolTip;
			}
			set
			{
				toolTip = value;
				SetTooltips();
			}
		}

		public string ToolTipStatus
		{
			get
			{
				return toolTipStatus;
			}
			set
			{
				toolTipStatus = value;
				SetTooltips();
			}
		}

		/// <summary>
		/// state of the control (N/A)
		/// </summary>
		public State State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;

				if (statePicture != null)
				{
					switch(state)
					{
						case State.ValidModified:
							statePicture.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.valid modified.ico"));
							break;
						case State.InvalidModified:
							statePicture.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.invalid modified.ico"));
							break;
						case State.Protected:
							statePicture.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.protected.ico"));
							break;
						case State.Insecure:
							statePicture.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.insecure value.ico"));
							break;
						default:
							statePicture.Image = null;
							break;
					}
					// Any state, including one without an icon, makes the state picture visible
					// and triggers a full relayout.
					statePicture.Visible = true;
					RecalcLayout();
					statePicture.Refresh();
				}
			}
		}

		#endregion

		/// <summary>
		/// Help Modifiers
		/// </summary>
		public delegate void HelpEventDelegate(object sender, string topic);
		public event HelpEventDelegate HelpEvent;

		private int TabPosition(int tab)
		{
			// Valid tabs are 0 to 20; a tab past that throws.
			if (tab < 0 || tab >= tabPositions.Length)
				throw new System.ArgumentOutOfRangeException("tab");
			return tabPositions[tab];
		}

		protected void SetControlPosition(Control control, int from, int to)
		{
			SetControlPosition(control, from, to, Height);
		}


		protected void SetControlPosition(Control control, int from, int to, int heigth)
		{
			// RecalcLayout must have run first to fill tabPositions.
			if (tabPositions == null)
				throw new ArgumentNullException("tabPositions", "Call SetControlTabPositions first!");

			control.Visible = true;
			// Width is the distance between the two tabs; for a checkbox it is then replaced by
			// the height to keep the box square.
			control.Width = TabPosition(to) - TabPosition(from);
			control.Height = heigth;

			if(control is Label)
				control.Location = new Point(this.TabPosition(from), 4);
			else if(control is CheckBox)
			{
				control.Location = new Point(this.TabPosition(from), 0);
				control.Width = control.Height;
			}
			else if(control is PictureBox)
				control.Location = new Point(this.TabPosition(from), (this.Height - control.Height)/2);
			else if(control is TextBox)
				control.Location = new Point(this.TabPosition(from), 1);
			else
				control.Location = new Point(this.TabPosition(from), 0);
		}

		private bool IsEditCtrl(Control ctrl)
		{
			bool bIsEdit = false;

			if (ctrl is TextBox)
				bIsEdit = true;

			if (ctrl is ComboBox)
				bIsEdit = true;

			if (ctrl is CheckBox)
				bIsEdit = true;

			return bIsEdit;
		}



		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTipControl = new ToolTip(this.components);
			this.Name = "sgBaseControl";
			this.Size = new System.Drawing.Size(192, 24);
			this.Resize += new System.EventHandler(this.sgBaseControl_Resize);
			this.Enter += new System.EventHandler(this.sgBaseControl_Enter);
			this.Leave += new System.EventHandler(this.sgBaseControl_Leave);
		}
		#endregion


		private void sgBaseControl_Resize(object sender, EventArgs e)
		{
			RecalcLayout();
		}


		protected void helpPicture_Click(object sender, EventArgs e)
		{
			if(HelpEvent != null)
				HelpEvent(this, this.HelpLink);
		}

		private void sgBaseControl_Enter(object sender, EventArgs e)
		{
			// change font to bold
			String fontName = label.Font.Name;
			// The point size is stored so Leave can restore the same size with a regular style.
			originalFontSize = label.Font.SizeInPoints;
			label.Font = new Font(fontName, originalFontSize, FontStyle.Bold);

			TruncateLabel(label, slabel);
		}

		private void sgBaseControl_Leave(object sender, EventArgs e)
		{
			// change font back to regular font
			String fontName = label.Font.Name;

			label.Font = new Font(fontName, originalFontSize, FontStyle.Regular);

			TruncateLabel(label, slabel);
		}

		private byte ChangeColorChannel(byte channelValue)
		{
			int iVal = channelValue;
			// decrement the color channel by 20
			iVal -= 20;

			if (iVal > 255)
				iVal = 255;
			if (iVal < 0)
				iVal = 0;

			return (byte)iVal;
		}

		/// <summary>
		/// Draws a horizontal line at the bottom of the control
		/// </summary>
		/// <param name="sender">control</param>
		/// <param name="e">parameters</param>
		protected void DrawHorizontalHelpLine(object sender, PaintEventArgs e)
		{
			double angle = 0.0;
			// calculate length of label
			float	txtlength = e.Graphics.MeasureString(label.Text, label.Font).Width;
			
			// The line starts just after the label text and runs to the end of the label plus one
			// height, one pixel high, two pixels above the label's bottom.
			Rectangle r = new Rectangle(label.Left + (int)(txtlength), label.Height - 2, 
									    label.Width + label.Height - (int)txtlength, 1);

			float	length = 40.0f;
			// The fade at each end covers 40 pixels as a fraction of the line width, e.g. 40/200 =
			// 0.2.
			float	ratio = length / r.Width;
			System.Drawing.Color backColor2 = this.BackColor;
			int newColorChannel = 15;
			
			// calculate new background color
			int light = backColor2.R + newColorChannel;
			// Each channel is lightened by 15 and clamped to 255.
			int g = backColor2.G + newColorChannel;
			int b = backColor2.B + newColorChannel;
			light = (light < 256)?light:255;
			g = (g < 256)?g:255;
			b = (b < 256)?b:255;
			backColor2 = Color.FromArgb(light, g, b);
			
			LinearGradientBrush br = new LinearGradientBrush(r, Color.Transparent, 
															backColor2, (LinearGradientMode)((int)angle));
			
			// Intensity goes up from 0 at the start, holds 1 between the two fade zones, and drops
			// back to 0 at the end.
			float[] relativeIntensities = {
											  0.0f,       //  < 0%    25%
											  1.0f,   //  = 0%    35%
											  1.0f,       //  = 25%   50%
											  0.0f        //  > 25%   65%
										  };
			float[] relativePositions =   {
											  0.0f,       //  =  0%   0
											  ratio,  //  = 35%   35
											  1.0f - ratio,  //  = 65%   65
											  1.0f        //  =100%   100
										  };
			
			Blend blend = new Blend();
			
			blend.Factors = relativeIntensities;
			blend.Positions = relativePositions;
			
			br.Blend = blend;
			
			e.Graphics.FillRectangle(br, r);
		}
		
	}
}
