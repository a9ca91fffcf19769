/*
 * Lists the child DTMs attached to one fixed communication channel of the current DTM, one row per
 * child with address, device name, device tag and serial number, and copies the address of a
 * selected row into an editable address box. addFdtAxInit prepares device data and the status bar,
 * then fills the list through UpdateDtmTable, which reads the shared context.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
  /// <summary>
  /// UserControl zur Anzeige der DTMs eines Kanals und ihrer Adressen.
  /// </summary>
  public class FdtControlChangeDtmAddress : ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.FdtControlSimpleSg
  {
    /// <summary>
    /// Channel whose children UpdateDtmTable queries; set once in the constructor.
    /// </summary>
    private string channelId;
    private System.Windows.Forms.ListView listViewDtms;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    private System.Windows.Forms.Label label1;
    private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxAddress;
    private System.Windows.Forms.Button buttonSave;
    /// <summary> 
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.Container components = null;

 
    public FdtControlChangeDtmAddress() 
    {

      // This call is required by the Windows Forms Designer.
      InitializeComponent();
      channelId = "VVOCommunication";
    }

    /// <summary> 
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Designer components are released only on explicit disposal, not from the finalizer path;
      // the base class is cleaned up in both cases.
      if( disposing )
      {
        if(components != null) 
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Vom Komponenten-Designer generierter Code
    private void InitializeComponent()
    {
      this.listViewDtms = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
      this.label1 = new System.Windows.Forms.Label();
      this.sgTextBoxAddress = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
      this.buttonSave = new System.Windows.Forms.Button();
      this.panelParameter.SuspendLayout();
      // 
      // panelAction
      // 
      this.panelAction.Name = "panelAction";
      // 
      // buttonClose
      // 
      this.buttonClose.Name = "buttonClose";
      // 
      // panelParameter
      // 
      this.panelParameter.Controls.Add(this.buttonSave);
      this.panelParameter.Controls.Add(this.sgTextBoxAddress);
      this.panelParameter.Controls.Add(this.label1);
      this.panelParameter.Controls.Add(this.listViewDtms);
      this.panelParameter.Name = "panelParameter";
      // 
      // statusBar1
      // 
      this.statusBar1.Name = "statusBar1";
      // 
      // listViewDtms
      // 
      this.listViewDtms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
      this.listViewDtms.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.listViewDtms.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                    this.columnHeader1,
                                                                                    this.columnHeader2,
                                                                                    this.columnHeader3,
                                                                                    this.columnHeader4});
      this.listViewDtms.FullRowSelect = true;
      this.listViewDtms.GridLines = true;
      this.listViewDtms.Location = new System.Drawing.Point(8, 32);
      this.listViewDtms.Name = "listViewDtms";
      this.listViewDtms.Size = new System.Drawing.Size(616, 272);
      this.listViewDtms.TabIndex = 0;
      this.listViewDtms.View = System.Windows.Forms.View.Details;
      this.listViewDtms.SelectedIndexChanged += new System.EventHandler(this.listViewDtms_SelectedIndexChanged);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Adresse";
      this.columnHeader1.Width = 84;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Gerät";
      this.columnHeader2.Width = 128;
      // 
      // columnHeader3
      // 
      this.columnHeader3.Text = "Geräte-TAG";
      this.columnHeader3.Width = 192;
      // 
      // columnHeader4
      // 
      this.columnHeader4.Text = "Seriennummer";
      this.columnHeader4.Width = 115;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(112, 16);
      this.label1.TabIndex = 1;
      this.label1.Text = "DTM Informationen";
      // 
      // sgTextBoxAddress
      // 
      this.sgTextBoxAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.sgTextBoxAddress.CurrentUnit = null;
      this.sgTextBoxAddress.CurrentValue = null;
      this.sgTextBoxAddress.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
      this.sgTextBoxAddress.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
      this.sgTextBoxAddress.FormatInfo = 0;
      this.sgTextBoxAddress.HelpLink = null;
      this.sgTextBoxAddress.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
      this.sgTextBoxAddress.Label = "Adresse";
      this.sgTextBoxAddress.Location = new System.Drawing.Point(8, 320);
      this.sgTextBoxAddress.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgTextBoxAddress.MeasValueStatusSymbolInfo = "";
      this.sgTextBoxAddress.Name = "sgTextBoxAddress";
      this.sgTextBoxAddress.Readonly = false;
      this.sgTextBoxAddress.Size = new System.Drawing.Size(312, 24);
      this.sgTextBoxAddress.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgTextBoxAddress.TabIndex = 2;
      this.sgTextBoxAddress.ToolTip = null;
      this.sgTextBoxAddress.ToolTipStatus = null;
      this.sgTextBoxAddress.ValueForeColor = System.Drawing.SystemColors.ControlText;
      // 
      // buttonSave
      // 
      this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonSave.Location = new System.Drawing.Point(344, 320);
      this.buttonSave.Name = "buttonSave";
      this.buttonSave.Size = new System.Drawing.Size(96, 24);
      this.buttonSave.TabIndex = 3;
      this.buttonSave.Text = "Übernehmen";
      // 
      // FdtControlChangeDtmAddress
      // 
      this.Name = "FdtControlChangeDtmAddress";
      this.panelParameter.ResumeLayout(false);

    }
    #endregion


    ///<summary>
    /// Initialisierung des FdtControls.
    ///</summary>
    protected override bool addFdtAxInit()
    {
      //Initialisierung der Devicedaten
      initDevData();

      setInfo();

      // Init der Buttons und Icons an der Statusleiste.
      initStatusBar();
      // The status bar is set to fixed "ok" and "no data source" states here, not derived from a
      // live connection check.
      statusBar1.SetDtmState(context, dictionary, ConnectionStates.ok);
      statusBar1.SetNamurIcon(DtmMethodsBase.StatusIconId.ok, dictionary);
      statusBar1.SetUserIcon(context, dictionary);
      statusBar1.SetDatasetStateIcon(devData, dictionary);
      statusBar1.SetDataSource(context, dictionary, StatusBarDb.DataSource.None, false, false);

      //Schließen
      buttonClose.Text = dictionary.Text("13");

      DtmMethodArgument dtmMethodArgument = new DtmMethodArgument(devData, context,
                                                                  dictionary);
      DtmMethodsBase dtm = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

      UpdateDtmTable();
      return true;
    }

    private void UpdateDtmTable()
    {
      // Clearing first keeps repeated calls from adding duplicate rows.
      listViewDtms.Items.Clear();
      FdtChildList children = new FdtChildList(context.DtmSystemTag, channelId, context);
      // With no children the table stays empty.
      if( children.ChildList.Length == 0)
        return;
      ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML.FdtXmlDocument tmp;
      foreach( string tag in children.ChildList)
      {
        tmp = new FdtXmlDocument();
        ZALVAREN.EddDtmSuite.Runtime.FdtInterface.ChildDtm childDtm = new ChildDtm(tag,context,false,false);
        // Children whose data is not valid are left out, so the table can have fewer rows than
        // ChildList.
        if( !childDtm.DataValid)
          continue;
        tmp = childDtm.ChildDtmParameter;
   // Write the data values into the dialog
        System.Windows.Forms.ListViewItem item = listViewDtms.Items.Add( childDtm.Address);
        // The row shows the address as its text, while Tag keeps the system tag that identifies
        // the child DTM behind the row.
        item.Tag = childDtm.SystemTag;
        item.SubItems.Add( childDtm.Name);
        item.SubItems.Add ( childDtm.DeviceTag);
        item.SubItems.Add( childDtm.SerialNumber);
      }
    }


    private void listViewDtms_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // The event also fires when the selection is cleared; then the address box keeps its
      // previous value.
      if( listViewDtms.SelectedItems.Count > 0)
      {
        // If several rows are selected, only the first one is used.
        ListViewItem item = listViewDtms.SelectedItems[0];
        sgTextBoxAddress.CurrentValue = item.Text;
      }
    }

  }
}
