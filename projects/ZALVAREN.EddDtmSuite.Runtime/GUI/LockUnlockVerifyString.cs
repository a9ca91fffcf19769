/*
 * A wizard page in the lock/unlock flow that shows a verification string sent back after a locking
 * job and asks the user to confirm it with Yes/No radio buttons. CallbackMessage takes
 * communication results for three locking job types, stores the locking data on the
 * LockUnlockNavigator, fills the read-only text box and reports the outcome to the base page. The
 * parameterless StartAsynchronousAction marks the navigator's action as a failed verification when
 * No is chosen. The overload taking a string reports a failed verification when the user goes
 * back, and on cancel only while the navigator is not locked for verify. The code casts navigator
 * to LockUnlockNavigator throughout.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Summary description for LockUnlockVerifyString.
	/// </summary>
	public class LockUnlockVerifyString : ZALVAREN.EddDtmSuite.Runtime.GUI.AssistentPageBase
	{
    private TextBox textVerify;
		private System.Windows.Forms.PictureBox pictureBox1;
    private RadioButton radioNo;
    private RadioButton radioYes;
    private Label lblDeviceString;
    private Label lblCompareString;
    private System.Windows.Forms.PictureBox pictureArea;
    private Label labelRadio;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

    #region Constructor / Dispose
    public LockUnlockVerifyString()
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
        if( components != null )
          components.Dispose();
      }
      base.Dispose( disposing );
		}
    #endregion

    #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( LockUnlockVerifyString ) );
      this.lblDeviceString = new Label();
      this.textVerify = new TextBox();
      this.pictureBox1 = new PictureBox();
      this.lblCompareString = new Label();
      this.radioNo = new RadioButton();
      this.radioYes = new RadioButton();
      this.pictureArea = new PictureBox();
      this.labelRadio = new Label();
      this.panelPicture.SuspendLayout();
      this.panelEdit.SuspendLayout();
      this.panelHeader.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelPicture
      // 
      this.panelPicture.Controls.Add( this.pictureArea );
      this.panelPicture.Name = "panelPicture";
      this.panelPicture.Controls.SetChildIndex( this.pictureArea, 0 );
      this.panelPicture.Controls.SetChildIndex( this.vvoProgressBar1, 0 );
      // 
      // panelEdit
      // 
      this.panelEdit.Controls.Add( this.labelRadio );
      this.panelEdit.Controls.Add( this.radioNo );
      this.panelEdit.Controls.Add( this.radioYes );
      this.panelEdit.Controls.Add( this.lblCompareString );
      this.panelEdit.Controls.Add( this.pictureBox1 );
      this.panelEdit.Controls.Add( this.textVerify );
      this.panelEdit.Controls.Add( this.lblDeviceString );
      this.panelEdit.Location = new System.Drawing.Point( 0, 232 );
      this.panelEdit.Name = "panelEdit";
      this.panelEdit.Size = new System.Drawing.Size( 592, 230 );
      // 
      // panelHeader
      // 
      this.panelHeader.Name = "panelHeader";
      // 
      // labelHeader
      // 
      this.labelHeader.Name = "labelHeader";
      // 
      // lblHdInfo
      // 
      this.lblHdInfo.Name = "lblHdInfo";
      // 
      // vvoProgressBar1
      // 
      this.vvoProgressBar1.Name = "vvoProgressBar1";
      // 
      // lblDeviceString
      // 
      this.lblDeviceString.AutoSize = true;
      this.lblDeviceString.Location = new System.Drawing.Point( 18, 30 );
      this.lblDeviceString.Name = "lblDeviceString";
      this.lblDeviceString.Size = new System.Drawing.Size( 91, 16 );
      this.lblDeviceString.TabIndex = 6;
      this.lblDeviceString.Text = "Verifizierungstext";
      this.lblDeviceString.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // textVerify
      // 
      this.textVerify.Location = new System.Drawing.Point( 234, 30 );
      this.textVerify.Name = "textVerify";
      this.textVerify.ReadOnly = true;
      this.textVerify.Size = new System.Drawing.Size( 102, 20 );
      this.textVerify.TabIndex = 7;
      this.textVerify.Text = "";
      // 
      // pictureBox1
      // 
      this.pictureBox1.Image = ( (System.Drawing.Image)( resources.GetObject( "pictureBox1.Image" ) ) );
      this.pictureBox1.Location = new System.Drawing.Point( 234, 66 );
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size( 102, 24 );
      this.pictureBox1.TabIndex = 9;
      this.pictureBox1.TabStop = false;
      // 
      // lblCompareString
      // 
      this.lblCompareString.AutoSize = true;
      this.lblCompareString.Location = new System.Drawing.Point( 18, 66 );
      this.lblCompareString.Name = "lblCompareString";
      this.lblCompareString.Size = new System.Drawing.Size( 91, 16 );
      this.lblCompareString.TabIndex = 10;
      this.lblCompareString.Text = "Verifizierungstext";
      this.lblCompareString.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // radioNo
      // 
      this.radioNo.Checked = true;
      this.radioNo.Location = new System.Drawing.Point( 24, 162 );
      this.radioNo.Name = "radioNo";
      this.radioNo.Size = new System.Drawing.Size( 522, 18 );
      this.radioNo.TabIndex = 12;
      this.radioNo.TabStop = true;
      this.radioNo.Text = "Nein";
      // 
      // radioYes
      // 
      this.radioYes.Location = new System.Drawing.Point( 24, 138 );
      this.radioYes.Name = "radioYes";
      this.radioYes.Size = new System.Drawing.Size( 516, 18 );
      this.radioYes.TabIndex = 11;
      this.radioYes.Text = "Ja";
      // 
      // pictureArea
      // 
      this.pictureArea.Anchor = ( System.Windows.Forms.AnchorStyles.Top
					| System.Windows.Forms.AnchorStyles.Left
					| System.Windows.Forms.AnchorStyles.Right );
      this.pictureArea.Location = new System.Drawing.Point( 11, 13 );
      this.pictureArea.Name = "pictureArea";
      this.pictureArea.Size = new System.Drawing.Size( 570, 174 );
      this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pictureArea.TabIndex = 3;
      this.pictureArea.TabStop = false;
      // 
      // labelRadio
      // 
      this.labelRadio.AutoSize = true;
      this.labelRadio.Location = new System.Drawing.Point( 18, 114 );
      this.labelRadio.Name = "labelRadio";
      this.labelRadio.Size = new System.Drawing.Size( 55, 16 );
      this.labelRadio.TabIndex = 13;
      this.labelRadio.Text = "Stimmt...?";
      this.labelRadio.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // LockUnlockVerifyString
      // 
      this.Name = "LockUnlockVerifyString";
      this.Size = new System.Drawing.Size( 592, 462 );
      this.Resize += new System.EventHandler( this.LockUnlockVerifyString_Resize );
      this.panelPicture.ResumeLayout( false );
      this.panelEdit.ResumeLayout( false );
      this.panelHeader.ResumeLayout( false );
      this.ResumeLayout( false );

		}
    #endregion

    #region Overrides
    /// <summary>
    /// Hook to navigator to set navigation parameter in ongoing process
    /// </summary>
    /// <returns>navigation result of the specific page</returns>
    public override bool ValidatePage()
    {
      // Re-enables stepping back and accepts the page with no checks.
      navigator.BlockStepBack = false;
      return true;
    }

    /// <summary>
    /// callback function
    /// </summary>
    public override string CallbackMessage(string messageType, object messageData)
    {
      // Data that is not a CommServiceResult, or a result for any job other than the three locking
      // jobs, is ignored, and the method still answers "1".
      if (messageData is CommServiceResult)
      {
        CommServiceResult csr = messageData as CommServiceResult;
        if (csr.JobType == CommJob.JobTypes.lockingP3.ToString() ||
            csr.JobType == CommJob.JobTypes.lockingMET.ToString() ||
            csr.JobType == CommJob.JobTypes.lockingProTrac.ToString())
        {
          // A Success of 1 means the communication worked, and the locking outcome is then read
          // from the CsrLocking data.
          if (csr.Success == 1)
          {
            CsrLocking clr = csr.SpecificData as CsrLocking;
            if (clr.Success)
            {
              // The data is stored and the page enabled only while locked for verify; otherwise
              // the action still finishes as successful but the text box stays unchanged.
              if ((navigator as LockUnlockNavigator).LockedForVerify)
              {
                (navigator as LockUnlockNavigator).verifyData = clr;
                textVerify.Text = clr.VerifySilConstant;
                this.Enabled = true;
              }
              base.onAsyncActionFinished(true);
            }
            else
            {
              arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author1_sId_248"));
              base.onAsyncActionFinished(false);
            }
          }
          else
          {
            // A failed communication result shows an error and finishes the async action as failed.
            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("104"));
            base.onAsyncActionFinished(false);
          }
        }
      }
      return "1";
    }

    /// <summary>
    /// start an action in a page as asynchronous process (start point)
    /// </summary>
    public override bool StartAsynchronousAction()
    {
      // This overload always returns false, and choosing No only changes the navigator's
      // SilAction.
      if (radioNo.Checked)
        (navigator as LockUnlockNavigator).SilAction = SilFunctions.Actions.verificationFailed;
      return false;
    }
    #endregion

    #region Event Handling / Button Click
    private void LockUnlockVerifyString_Resize(object sender, EventArgs e)
    {
      // Labels and inputs use tab positions from a table of 24 computed for the embedded width:
      // labels at tab 1 and the text box and picture at tab 5, each shifted by FieldsMarginLeft.
      int width = SpecialPage.EmbeddedControlWidth(this.Width);
      int[] tabl = sgBaseControl.GetTabPositions(width, 24);

      int lo = tabl[1] + SpecialPage.FieldsMarginLeft;
      lblDeviceString.Left = lo;
      lblCompareString.Left = lo;
      labelRadio.Left = lo;
      radioYes.Left = lo;
      radioNo.Left = lo;

      tabl = sgBaseControl.GetTabPositions(width, 24);
      lo = tabl[5] + SpecialPage.FieldsMarginLeft;
      textVerify.Left = lo;
      pictureBox1.Left = lo;
    }
    #endregion

    #region Validate (Bug466)
    public override bool StartAsynchronousAction(string info)
    {
      // result stays empty unless onAction sets it, so any info other than "cancel" or "back", or
      // a back call that does not return "1", shows text 4218 and returns false.
      string result = "";
      if (info == "cancel")
      {
        // Cancel always returns false, and it sends the failed verification only when the
        // navigator is not locked for verify.
        if (!(navigator as LockUnlockNavigator).LockedForVerify)
        {
          arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author2_sId_590"));
          onAction("LockUnlock", SilFunctions.GetLockActionXml(SilFunctions.Actions.verificationFailed, "0"), ref result);
        }
        return false;
      }
      else if (info == "back")
      {
        onAction("LockUnlock", SilFunctions.GetLockActionXml(SilFunctions.Actions.verificationFailed, "0"), ref result);
      }
      if (result != "1")
      {
        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
        return false;
      }
      return true;
    }
    #endregion

  }//end class LockUnlockVerifyString
}//end namespace
