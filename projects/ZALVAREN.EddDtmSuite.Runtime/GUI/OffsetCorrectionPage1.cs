/*
 * First page of the offset-correction assistant: it shows an icon and an instruction label. When
 * initialized, it replaces the header and label texts with dictionary entries, shows the header
 * and blocks stepping back. ValidatePage always returns true.
 */
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
  /// <summary>
  /// Summary description for OffsetCorrectionPage1.
  /// </summary>
  public class OffsetCorrectionPage1 : AssistentPageBase
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.ComponentModel.Container components = null;

    public OffsetCorrectionPage1()
    {
      InitializeComponent();
    }

    #region "Windows Form Desinger generierter Code "
    /// <summary>
    /// Disposes the designer's component container, if one was created, before the base class
    /// cleans up.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
          if(components != null)
            components.Dispose();
      }

      base.Dispose( disposing );
    }
    #endregion

    #region "Component Designer-generierter Code "
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = 
        new System.Resources.ResourceManager(typeof(OffsetCorrectionPage1));
      this.label1 = new System.Windows.Forms.Label();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.panelPicture.SuspendLayout();
      this.panelHeader.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelPicture
      // 
      this.panelPicture.Controls.Add(this.pictureBox1);
      this.panelPicture.Controls.Add(this.label1);
      this.panelPicture.Name = "panelPicture";
      // 
      // panelEdit
      // 
      this.panelEdit.Name = "panelEdit";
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
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(80, 24);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(496, 168);
      this.label1.TabIndex = 2;
      this.label1.Text = "Zur Durchführung der Offsetkorrektur muss der Sensor auf einen Reflektor mit bek" +
    "annter Distanz (mindestens 1.50m) ausgerichtet sein.";
      // 
      // pictureBox1
      // 
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(24, 24);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(32, 32);
      this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pictureBox1.TabIndex = 3;
      this.pictureBox1.TabStop = false;
      // 
      // OffsetCorrectionPage1
      // 
      this.Name = "OffsetCorrectionPage1";
      this.panelPicture.ResumeLayout(false);
      this.panelHeader.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    #region AssistentPageBase Members

    internal static int marginLeft = 30;

    public override bool ValidatePage()
    {
      return true;
    }

    protected override bool initPage()
    {
      // The dictionary texts replace the label text set in InitializeComponent, so the designer
      // text only shows if initPage does not run.
      this.labelHeader.Text = arg.Dictionary.Text("editorA_sId_417");
      this.panelHeader.Visible = true;
      this.label1.Text = arg.Dictionary.Text("editorB_sId_286");
      // Sets the block on the navigator shared by the assistant's pages, so Back is unavailable
      // from this page.
      navigator.BlockStepBack = true;
      return true;
    }
    #endregion
  }
}
