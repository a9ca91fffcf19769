/*
 * Draws a device identification banner with a device picture, a vendor logo, two approval icons
 * and label/value rows for device, description and tag. Initialize must run first, because it
 * stores the context that each picture setter reads. It also picks the label texts, loads the
 * pictures and may hide the banner. Callers fill the values through the InfoRow properties, the
 * Resize handler keeps them clear of the vendor logo, and CleanupPictures releases the loaded
 * images.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class sgHeader : System.Windows.Forms.UserControl
	{
		private DtmContext context;
		private System.Windows.Forms.PictureBox pictureDevice;
		private System.Windows.Forms.Label lblHdrDev;
		private System.Windows.Forms.Label lblHdrDescr;
		private System.Windows.Forms.Label lblHdrTag;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel infoTyp;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel infoDescr;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel infoTag;
		private System.Windows.Forms.PictureBox pictureVendor;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel infoApp;
		private System.Windows.Forms.PictureBox pictureSil;
		private System.Windows.Forms.PictureBox pictureWhg;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public sgHeader()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
			// Double buffering, with all painting done in WM_PAINT, keeps the row-by-row gradient
			// in OnPaint from flickering.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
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

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(sgHeader));
			this.pictureDevice = new System.Windows.Forms.PictureBox();
			this.pictureVendor = new System.Windows.Forms.PictureBox();
			this.lblHdrDev = new System.Windows.Forms.Label();
			this.lblHdrDescr = new System.Windows.Forms.Label();
			this.lblHdrTag = new System.Windows.Forms.Label();
			this.infoTyp = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.infoDescr = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.infoTag = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.infoApp = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.pictureSil = new System.Windows.Forms.PictureBox();
			this.pictureWhg = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureDevice
			// 
			this.pictureDevice.BackColor = System.Drawing.Color.Transparent;
			this.pictureDevice.Dock = System.Windows.Forms.DockStyle.Left;
			this.pictureDevice.Image = ((System.Drawing.Image)(resources.GetObject("pictureDevice.Image")));
			this.pictureDevice.Location = new System.Drawing.Point(0, 0);
			this.pictureDevice.Name = "pictureDevice";
			this.pictureDevice.Size = new System.Drawing.Size(72, 96);
			this.pictureDevice.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureDevice.TabIndex = 1;
			this.pictureDevice.TabStop = false;
			// 
			// pictureVendor
			// 
			this.pictureVendor.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.pictureVendor.Image = ((System.Drawing.Image)(resources.GetObject("pictureVendor.Image")));
			this.pictureVendor.Location = new System.Drawing.Point(606, 30);
			this.pictureVendor.Name = "pictureVendor";
			this.pictureVendor.Size = new System.Drawing.Size(107, 30);
			this.pictureVendor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureVendor.TabIndex = 4;
			this.pictureVendor.TabStop = false;
			// 
			// lblHdrDev
			// 
			this.lblHdrDev.AutoSize = true;
			this.lblHdrDev.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHdrDev.Location = new System.Drawing.Point(78, 30);
			this.lblHdrDev.Name = "lblHdrDev";
			this.lblHdrDev.Size = new System.Drawing.Size(36, 16);
			this.lblHdrDev.TabIndex = 7;
			this.lblHdrDev.Text = "Gerät:";
			// 
			// lblHdrDescr
			// 
			this.lblHdrDescr.AutoSize = true;
			this.lblHdrDescr.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHdrDescr.Location = new System.Drawing.Point(78, 48);
			this.lblHdrDescr.Name = "lblHdrDescr";
			this.lblHdrDescr.Size = new System.Drawing.Size(77, 16);
			this.lblHdrDescr.TabIndex = 6;
			this.lblHdrDescr.Text = "Beschreibung:";
			// 
			// lblHdrTag
			// 
			this.lblHdrTag.AutoSize = true;
			this.lblHdrTag.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHdrTag.Location = new System.Drawing.Point(78, 66);
			this.lblHdrTag.Name = "lblHdrTag";
			this.lblHdrTag.Size = new System.Drawing.Size(102, 16);
			this.lblHdrTag.TabIndex = 5;
			this.lblHdrTag.Text = "XXXXXXXXXXXXX";
			// 
			// infoTyp
			// 
			this.infoTyp.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.infoTyp.BackColor = System.Drawing.Color.White;
			this.infoTyp.Location = new System.Drawing.Point(225, 30);
			this.infoTyp.Name = "infoTyp";
			this.infoTyp.Size = new System.Drawing.Size(375, 16);
			this.infoTyp.TabIndex = 8;
			this.infoTyp.Text = "Device Name";
			this.infoTyp.UseMnemonic = false;
			// 
			// infoDescr
			// 
			this.infoDescr.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.infoDescr.BackColor = System.Drawing.Color.White;
			this.infoDescr.Location = new System.Drawing.Point(225, 48);
			this.infoDescr.Name = "infoDescr";
			this.infoDescr.Size = new System.Drawing.Size(375, 16);
			this.infoDescr.TabIndex = 9;
			this.infoDescr.Text = "Radar-Sensor zur kontinuierlichen Füllstandmessung";
			this.infoDescr.UseMnemonic = false;
			// 
			// infoTag
			// 
			this.infoTag.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.infoTag.BackColor = System.Drawing.Color.White;
			this.infoTag.Location = new System.Drawing.Point(225, 66);
			this.infoTag.Name = "infoTag";
			this.infoTag.Size = new System.Drawing.Size(216, 16);
			this.infoTag.TabIndex = 10;
			this.infoTag.Text = "LT 1023";
			this.infoTag.UseMnemonic = false;
			// 
			// infoApp
			// 
			this.infoApp.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.infoApp.BackColor = System.Drawing.Color.White;
			this.infoApp.Location = new System.Drawing.Point(426, 66);
			this.infoApp.Name = "infoApp";
			this.infoApp.Size = new System.Drawing.Size(170, 16);
			this.infoApp.TabIndex = 11;
			// 
			// pictureSil
			// 
			this.pictureSil.BackColor = System.Drawing.Color.Transparent;
			this.pictureSil.Image = ((System.Drawing.Image)(resources.GetObject("pictureSil.Image")));
			this.pictureSil.Location = new System.Drawing.Point(42, 72);
			this.pictureSil.Name = "pictureSil";
			this.pictureSil.Size = new System.Drawing.Size(27, 16);
			this.pictureSil.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureSil.TabIndex = 12;
			this.pictureSil.TabStop = false;
			this.pictureSil.Visible = false;
			// 
			// pictureWhg
			// 
			this.pictureWhg.BackColor = System.Drawing.Color.Transparent;
			this.pictureWhg.Image = ((System.Drawing.Image)(resources.GetObject("pictureWhg.Image")));
			this.pictureWhg.Location = new System.Drawing.Point(5, 72);
			this.pictureWhg.Name = "pictureWhg";
			this.pictureWhg.Size = new System.Drawing.Size(27, 16);
			this.pictureWhg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureWhg.TabIndex = 13;
			this.pictureWhg.TabStop = false;
			this.pictureWhg.Visible = false;
			// 
			// sgHeader
			// 
			this.BackColor = System.Drawing.Color.White;
			
			this.Controls.Add(this.pictureVendor);
			this.Controls.Add(this.pictureWhg);
			this.Controls.Add(this.pictureSil);
			this.Controls.Add(this.infoApp);
			this.Controls.Add(this.infoTag);
			this.Controls.Add(this.infoDescr);
			this.Controls.Add(this.infoTyp);
			this.Controls.Add(this.lblHdrDev);
			this.Controls.Add(this.lblHdrDescr);
			this.Controls.Add(this.lblHdrTag);
			this.Controls.Add(this.pictureDevice);
			this.Name = "sgHeader";
			this.Size = new System.Drawing.Size(728, 96);
			this.Resize += new System.EventHandler(this.sgHeader_Resize);
			this.ResumeLayout(false);
		}
		#endregion

		public void Initialize(TextProvider dictionary, DtmContext context, InstanceVariables devData)
		{
			this.context = context;

			// The P3 platform and the Dis function namespace always get the tag label text,
			// whatever the device type id is.
			if (context.Plattform == "P3" || context.FunctionNameSpace == "Dis")
			{
				lblHdrTag.Text = dictionary.Text("user_sId_235") + ":";	// "Tag:";
			}
			else
			{
				ZalvarenSubDeviceId zalvarenSubDeviceId =new ZalvarenSubDeviceId(context.DeviceTypeId);

				// The measuring type decoded from the device type id picks the text key. The
				// listed types use 2902, proTrac uses user_sId_235, and any other type uses 6052.
				switch (zalvarenSubDeviceId.MeasType)	// Label nach Messprinzip unterscheiden
				{
					case ZalvarenSubDeviceId.MeasuringTypes.flex:		// VEGAFLEX I
					case ZalvarenSubDeviceId.MeasuringTypes.VL:		// VEGALOG
					case ZalvarenSubDeviceId.MeasuringTypes.VM:		// VEGAMIP
					case ZalvarenSubDeviceId.MeasuringTypes.VT:		// VEGATOR
					case ZalvarenSubDeviceId.MeasuringTypes.cap:		// VEGACAP
					case ZalvarenSubDeviceId.MeasuringTypes.VV:		// VEGAVIB
					case ZalvarenSubDeviceId.MeasuringTypes.puls:	// VEGAPOINT_RADAR
					{
						lblHdrTag.Text = dictionary.Text("2902") + ":";	// "Messstelle:"
						break;
					}
					case ZalvarenSubDeviceId.MeasuringTypes.proTrac:		// VEGARAY
					{
						lblHdrTag.Text = dictionary.Text("user_sId_235") + ":";	// "Tag:"
						break;
					}
					default:
					{
						lblHdrTag.Text = dictionary.Text("6052") + ":";	// "Messstelle:"
						break;
					}
				}				
			}

			
			lblHdrDescr.Text = dictionary.Text("1570") + ":";	// "Descr:",
			lblHdrDev.Text = dictionary.Text("28") + ":";	// "Device:",

			// The context field is assigned above before these calls because each picture setter
			// reads context.DtmPath. The device bitmap name comes from the DeviceBmp variable.
			SetDevicePicture(Path.Combine(context.DtmPath, @"bitmaps\device\" + devData.GetVariable("DeviceBmp").ValueStr));
			SetVendorPicture(Path.Combine(context.DtmPath, @"bitmaps\" + context.DtmVendor.Bitmap));
			// Both approval icons are always loaded. Below, each is shown only when its
			// ApprovalSil or ApprovalWhg variable exists and is non-zero, so a missing variable
			// hides it just as 0 does.
			SetSilPicture(Path.Combine(context.DtmPath, @"bitmaps\misc\SilSmall.png"));
			SetWhgPicture(Path.Combine(context.DtmPath, @"bitmaps\misc\WhgSmall.png"));

			// Abfrage ob Sicherheitsgerät verbaut ist
			if (devData.GetVariable("ApprovalSil") != null)
				SetSilPictureVisible(devData.GetVariable("ApprovalSil").ValueInt);
			else SetSilPictureVisible(0);

			// Abfrage ob wasserrechtliche Zulassung möglich ist
			if (devData.GetVariable("ApprovalWhg") != null)
				SetWhgPictureVisible(devData.GetVariable("ApprovalWhg").ValueInt);
			else SetWhgPictureVisible(0);

			// Visible je nach Device Parameter
			if(!context.SpecificFunctionContext.StartOptions.IdentificationArea)
				Visible = false;
		}
		
		/// <summary>
		/// Disposes the loaded images and clears the boxes, so nothing paints a disposed image and
		/// a second call does nothing. The device and vendor images are released only when both are
		/// present, and any exception from disposal is swallowed.
		/// </summary>
		public void CleanupPictures()
		{
			if ((pictureDevice != null) && (pictureVendor != null) && 
				(pictureDevice.Image != null) && (pictureVendor.Image != null))
			{
				try
				{
					pictureDevice.Image.Dispose();
					pictureVendor.Image.Dispose();
					pictureDevice.Image = null;
					pictureVendor.Image = null;

				}
				catch {}
			}

			if ((pictureSil != null) && (pictureSil.Image != null))
			{
				try
				{
					pictureSil.Image.Dispose();
					pictureSil.Image = null;
				}
				catch {}
			}

			if ((pictureWhg != null) && (pictureWhg.Image != null))
			{
				try
				{
					pictureWhg.Image.Dispose();
					pictureWhg.Image = null;
				}
				catch {}
			}
		}

		public string InfoRow1
		{
			get
			{
				return infoTyp.Text;
			}
			set
			{
				infoTyp.Text = value;
			}
		}

		public string InfoRow2
		{
			get
			{
				return infoDescr.Text;
			}
			set
			{
				infoDescr.Text = value;				
			}
		}

		public string InfoRow3
		{
			get
			{
				return infoTag.Text;
			}
			set
			{
				infoTag.Text = value;
			}
		}

		/// <summary>
		/// This text decides how the tag row is split between tag and application, but only at the
		/// next Resize, because the setter does not re-layout.
		/// </summary>
		public string InfoRow3_1
		{
			get
			{
				return infoApp.Text;
			}
			set
			{
				infoApp.Text = value;
			}
		}

		/// <summary>
		/// Needs Initialize to have stored the context, since context.DtmPath is passed to
		/// LoadPictureFile together with the given file.
		/// </summary>
		public void SetDevicePicture(string pictFile)
		{
			pictureDevice.Image = PictureGenerator.LoadPictureFile(context.DtmPath, pictFile);
		}
		public void SetSilPicture(string pictFile)
		{						 
			pictureSil.Image = PictureGenerator.LoadPictureFile(context.DtmPath, pictFile);
		}
		public void SetWhgPicture(string pictFile)
		{			 
			pictureWhg.Image = PictureGenerator.LoadPictureFile(context.DtmPath, pictFile);					
		}
		public void SetVendorPicture(string pictFile)
		{
			pictureVendor.Image = PictureGenerator.LoadPictureFile(context.DtmPath, pictFile);
		}
		public void SetSilPictureVisible(int silDevice) 
		{
			if (silDevice != 0)
			{
				pictureSil.Visible = true;
			}
			else
			{
				pictureSil.Visible = false;
			}
		}
		public void SetWhgPictureVisible(int whgDevice) 
		{
			if (whgDevice != 0)
			{
				pictureWhg.Visible = true;
			}
			else
			{
				pictureWhg.Visible = false;
			}
		}

		#region free cross section for visualizing the full identification range(via setting)

			protected override void OnPaint(PaintEventArgs e)
			{
			    base.OnPaint(e); 
			    Graphics g = e.Graphics; 
                
			    // Paints a grey-to-white gradient one pixel row at a time across the clip width.
			    // Row i gets level 200 + 1.75*i, so row 0 is 200 and row 31 is 254.25, truncated
			    // to 254. The level then reaches 256, which is over 255, so painting stops and
			    // rows 32 and below are left untouched.
			    double cCol = 200.0; 
			    for (int i = 0; i < 100; i++) 
			    { 
			        Pen p = new Pen(Color.FromArgb((int)cCol, (int)cCol, (int)cCol));
			        g.DrawLine(p, 0, i, e.ClipRectangle.Right, i); 
			        cCol += 1.75; 
			        if (cCol > 255) return; 
			    } 
			}

		#endregion

		#region functions

			/// <summary>
			/// Keeps the vendor logo 16 pixels from the right edge and ends the value labels where
			/// it starts. For a width of 728 and a 107-pixel logo, Left is 605, the type and
			/// description labels become 380 wide, and ii is 380.
			/// </summary>
			private void sgHeader_Resize(object sender, System.EventArgs e)
			{
				//vendor picture
				pictureVendor.Left = this.Width - pictureVendor.Width - 16;
                

				//when vendor picture is moved, change width of the other infos, so that they are not overlapping (e.g. if screen resolution > 1024)
				infoTyp.Width = pictureVendor.Left - infoTyp.Left;
				infoDescr.Width = pictureVendor.Left - infoDescr.Left;
				
				int ii = pictureVendor.Left - infoTag.Left;
				System.Diagnostics.Debug.WriteLine("sgHeader_Resize " + ii.ToString());

				// Without application text, the tag gets 90% of ii and infoApp 10%; otherwise 30%
				// and 70%. For ii 380 that gives 342/38 or 114/266, with infoApp placed right
				// after the tag at 567 or 339.
				if (infoApp.Text == "")
				{
					infoTag.Width = (int)(ii*0.9);
					infoApp.Width = (int)(ii*0.1);
				}
				else
				{
					infoTag.Width = (int)(ii*0.3);
					infoApp.Width = (int)(ii*0.7);
				}
				infoApp.Left = infoTag.Left + infoTag.Width;
			}

		#endregion

}
}
