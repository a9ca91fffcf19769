/*
 * A WinForms user control that frames a device view with a header, a scrollable application area
 * holding a parameter panel, a close-button bar and a status bar with progress. Derived controls
 * call initDevData to load device data from the DTM, then setInfo to fill the header.
 * showCommunication and hideCommunication toggle a centered busy overlay. Resizing stretches the
 * parameter panel but never below the size captured at construction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

using ProgressIndictor;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// Summary description for FdtControlSimpleSg.
	/// </summary>
	public class FdtControlSimpleSg : FdtControlBase
	{
    protected InstanceVariables devData;
		/// <summary>
		/// Floor for the parameter panel's size in resizeApplPanel.
		/// </summary>
		protected System.Drawing.Size MinimalSize;

    protected System.Windows.Forms.Panel panelAction;
    protected System.Windows.Forms.Button buttonClose;
    protected System.Windows.Forms.Panel panelParameter;
    private System.Windows.Forms.Panel panelCommunication;
    private System.Windows.Forms.Label labelCommunication;
    private ProgressIndictor.ProgressIndicator progressIndicatorCommunication;
    private sgHeader panelHeader;
    private System.Windows.Forms.Panel panelAppl;
    protected StatusBarDb statusBar1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FdtControlSimpleSg()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			panelHeader.Height	= 96;
			// Captures the designer size of 664 by 528, so the parameter panel is never made
			// smaller than that.
			MinimalSize			= this.Size;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.panelAction = new System.Windows.Forms.Panel();
      this.buttonClose = new System.Windows.Forms.Button();
      this.statusBar1 = new StatusBarDb();
      this.panelParameter = new System.Windows.Forms.Panel();
      this.panelCommunication = new System.Windows.Forms.Panel();
      this.labelCommunication = new System.Windows.Forms.Label();
      this.progressIndicatorCommunication = new ProgressIndictor.ProgressIndicator();
      this.panelHeader = new ZALVAREN.EddDtmSuite.Runtime.GUI.sgHeader();
      this.panelAppl = new System.Windows.Forms.Panel();
      this.panelAction.SuspendLayout();
      this.panelCommunication.SuspendLayout();
      this.panelAppl.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelAction
      // 
      this.panelAction.Controls.Add(this.buttonClose);
      this.panelAction.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelAction.Location = new System.Drawing.Point(0, 464);
      this.panelAction.Name = "panelAction";
      this.panelAction.Size = new System.Drawing.Size(664, 40);
      this.panelAction.TabIndex = 1;
      // 
      // buttonClose
      // 
      this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonClose.Location = new System.Drawing.Point(546, 8);
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Size = new System.Drawing.Size(104, 24);
      this.buttonClose.TabIndex = 0;
      this.buttonClose.Text = "Beenden";
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // statusBar1
      // 
      this.statusBar1.Location = new System.Drawing.Point(0, 504);
      this.statusBar1.Name = "statusBar1";
      this.statusBar1.Progress = 0;
      this.statusBar1.ProgressBarColor = System.Drawing.Color.Yellow;
      this.statusBar1.ProgressText = "";
      this.statusBar1.ProgressTextColor = System.Drawing.Color.Black;
      this.statusBar1.ShowPanels = true;
      this.statusBar1.Size = new System.Drawing.Size(664, 24);
      this.statusBar1.SizingGrip = false;
      this.statusBar1.TabIndex = 1;
      this.statusBar1.Text = "statusBar1";
      this.statusBar1.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.statusBar1_DrawItem);
      // 
      // panelParameter
      // 
      this.panelParameter.Location = new System.Drawing.Point(0, 0);
      this.panelParameter.Name = "panelParameter";
      this.panelParameter.Size = new System.Drawing.Size(632, 360);
      this.panelParameter.TabIndex = 2;
      // 
      // panelCommunication
      // 
      this.panelCommunication.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
      this.panelCommunication.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelCommunication.Controls.Add(this.labelCommunication);
      this.panelCommunication.Controls.Add(this.progressIndicatorCommunication);
      this.panelCommunication.Location = new System.Drawing.Point(228, 180);
      this.panelCommunication.Name = "panelCommunication";
      this.panelCommunication.Size = new System.Drawing.Size(288, 96);
      this.panelCommunication.TabIndex = 3;
      this.panelCommunication.Visible = false;
      // 
      // labelCommunication
      // 
      this.labelCommunication.Location = new System.Drawing.Point(104, 8);
      this.labelCommunication.Name = "labelCommunication";
      this.labelCommunication.Size = new System.Drawing.Size(168, 80);
      this.labelCommunication.TabIndex = 1;
      this.labelCommunication.Text = "---";
      this.labelCommunication.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // progressIndicatorCommunication
      // 
      this.progressIndicatorCommunication.CircleColor = System.Drawing.Color.DarkGreen;
      this.progressIndicatorCommunication.Location = new System.Drawing.Point(24, 24);
      this.progressIndicatorCommunication.Name = "progressIndicatorCommunication";
      this.progressIndicatorCommunication.Size = new System.Drawing.Size(48, 48);
      this.progressIndicatorCommunication.TabIndex = 0;
      this.progressIndicatorCommunication.Text = "progressIndicator1";
      // 
      // panelHeader
      // 
      this.panelHeader.BackColor = System.Drawing.Color.White;
      this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
      this.panelHeader.InfoRow1 = "Device Name";
      this.panelHeader.InfoRow2 = "Info...";
      this.panelHeader.InfoRow3 = "LT 1023";
      this.panelHeader.InfoRow3_1 = "";
      this.panelHeader.Location = new System.Drawing.Point(0, 0);
      this.panelHeader.Name = "panelHeader";
      this.panelHeader.Size = new System.Drawing.Size(664, 96);
      this.panelHeader.TabIndex = 4;
      // 
      // panelAppl
      // 
      this.panelAppl.AutoScroll = true;
      this.panelAppl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panelAppl.Controls.Add(this.panelParameter);
      this.panelAppl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelAppl.Location = new System.Drawing.Point(0, 96);
      this.panelAppl.Name = "panelAppl";
      this.panelAppl.Size = new System.Drawing.Size(664, 368);
      this.panelAppl.TabIndex = 5;
      this.panelAppl.Resize += new System.EventHandler(this.panelAppl_Resize);
      // 
      // FdtControlSimpleSg
      // 
      this.Controls.Add(this.panelCommunication);
      this.Controls.Add(this.panelAppl);
      this.Controls.Add(this.panelHeader);
      this.Controls.Add(this.panelAction);
      this.Controls.Add(this.statusBar1);
      this.Name = "FdtControlSimpleSg";
      this.Size = new System.Drawing.Size(664, 528);
      this.panelAction.ResumeLayout(false);
      this.panelCommunication.ResumeLayout(false);
      this.panelAppl.ResumeLayout(false);
      this.ResumeLayout(false);

    }
		#endregion

    protected void initStatusBar()
    {
      this.statusBar1.Initialize(context);
    }
    
    /// <summary>
    /// Requests the offline data as a string from dtmCore and deserializes it into devData. It
    /// always returns true, and it must run before setInfo, which passes devData on.
    /// </summary>
    protected bool initDevData()
    {
      string offlineData = this.dtmCore.SendPrivateMessage("GetOfflineData", "");
      devData = InstanceVariables.DeSerialize(offlineData);
      return true;
    }


    private void buttonClose_Click(object sender, System.EventArgs e)
    {
      this.closeUIRequest();
    }
    
    //---------------------------------------------------------------
    // Communication & Progress Bar
    //---------------------------------------------------------------
    
    protected void showCommunication(string label)
    {
      // Centers the overlay on the whole control with integer division, for example (664 / 2) -
      // (288 / 2) = 188.
      this.panelCommunication.Left = this.Width/2-this.panelCommunication.Width/2;
      this.panelCommunication.Top = this.Height/2-this.panelCommunication.Height/2;
      this.panelCommunication.Visible = true;
      this.panelCommunication.Refresh();
      // View settings override the designer colors only when they are present.
      if(viewSettings != null)
      {
        panelCommunication.BackColor = viewSettings.TreeColor;
        statusBar1.ProgressBarColor = viewSettings.ProgressBarColor;
      }
      this.progressIndicatorCommunication.CircleColor = Color.Green;
      this.progressIndicatorCommunication.Start();
      this.labelCommunication.Text = label;
    }

    protected void setCommunicationLabel(string label)
    {
      this.labelCommunication.Text = label;
    }

    protected void hideCommunication()
    {
      this.panelCommunication.Visible = false;
      // Stops the indicator animation started by showCommunication.
      this.progressIndicatorCommunication.Stop();
    }
    
		protected void setInfo()
		{	
			this.panelHeader.Initialize(dictionary, context, devData);
			 //     hier die Params einfüllen u. aufs Panel stellen
			DtmMethodArgument arg		= new DtmMethodArgument(devData, context, dictionary);

			// The header texts come from the function set selected by the context's namespace.
			// Rows 1 to 3 are requested by index, and row 3_1 is cleared.
			DtmMethodsBase functions	= DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			this.panelHeader.InfoRow1	= functions.SgHeaderTextCol1(1, arg);
			this.panelHeader.InfoRow2	= functions.SgHeaderTextCol1(2, arg);
			this.panelHeader.InfoRow3	= functions.SgHeaderTextCol1(3, arg);
			this.panelHeader.InfoRow3_1	= "";
		}

    private void panelAppl_Resize(object sender, System.EventArgs e)
    {
      // Exceptions are only written to debug output, so a layout failure does not escape the
      // Resize event.
      try
      {
        resizeApplPanel();
      }
      catch(Exception ex)
      {
        Debug.WriteLine("Error in FdtControlSimpleSg.Resize:" + ex.Message);
      }
    }

    protected void resizeApplPanel()
    {
      // Set when either dimension falls below MinimalSize, and then it enables AutoScroll. At the
      // designer size the area's client height (under 368) is below 528, so the panel stays 528
      // tall and scrolling is on.
      bool vert_resize = false;

      if(this.panelAppl.ClientSize.Height >= MinimalSize.Height)
      {
        this.panelParameter.Height = this.panelAppl.ClientSize.Height;
      }
      else
      {
        vert_resize = true;
        this.panelParameter.Height = MinimalSize.Height;		
      }
      if(this.panelAppl.ClientSize.Width >= MinimalSize.Width)
      {
        this.panelParameter.Width = this.panelAppl.ClientSize.Width;		
      }
      else
      {
        vert_resize = true;
        this.panelParameter.Width = MinimalSize.Width;		
      }

      // Re-centers the overlay so it stays in the middle after a resize.
      this.panelCommunication.Left = this.Width/2-this.panelCommunication.Width/2;
      this.panelCommunication.Top = this.Height/2-this.panelCommunication.Height/2;
      this.panelAppl.AutoScroll = vert_resize;
    }

    protected override bool addFdtAxInit()
    {  
      return true;
    }

    protected override int addFdtAxPrepareToRelease()
    {  
      // Releases status bar resources and header pictures before the control is released, and
      // reports 1.
      this.statusBar1.Release();
			panelHeader.CleanupPictures();
      return 1; 
    }

    /// <summary>
    /// Refresh repaints the status bar at once, so the text and percentage show during long
    /// operations.
    /// </summary>
    protected void setProgressBar(string message, int percent)
    {
      statusBar1.ProgressText = message;
      statusBar1.Progress		= percent;
      statusBar1.Refresh();
    }

    private void statusBar1_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
    {
      // The status bar's owner-drawn panels are painted by its own Draw method.
      if (this.statusBar1!=null) this.statusBar1.Draw(sbdevent);
    }
  }
}
