/*
 * Lets the user review and edit a device's parameters, held in a ServiceDTM3 XML document, as one
 * page of a hardware-exchange assistant, and then sends the edited document on. initPage loads the
 * navigator's online XML twice: domOld stays as loaded and feeds the old-value column, while
 * domNew takes every edit. showPanels then shows either the expert grid, with old and new values
 * per parameter, or a short form with serial number, name and device type. Edits in either view
 * set value, state="2" and source="user" on domNew elements, and the first edit asks once whether
 * to clear the order text. StartAsynchronousAction sends domNew's XML, and CallbackMessage
 * finishes the page when the matching job result reports success.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using static ZALVAREN.EddDtmSuite.Runtime.CsrHwExchange;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class ManualPageP3 : ZALVAREN.EddDtmSuite.Runtime.GUI.AssistentPageBase
	{
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgSnr;
		/// <summary>
		/// Reference copy of the loaded XML; it is only read, for the old-value column and the
		/// combo lists.
		/// </summary>
		private	XmlDocument	domOld;
		/// <summary>
		/// Working copy: every edit, import and export goes through this document.
		/// </summary>
		private XmlDocument domNew;
		/// <summary>
		/// Name of the attribute that holds display texts on Parameter and ListItem elements.
		/// </summary>
		private string txtId;
		private int colValueOld;
		private int colValueNew;
		/// <summary>
		/// Row-aligned with gridPar: index 0 holds null for the header row, so rowCombo[row] is the
		/// rowInfo of grid row `row`.
		/// </summary>
		private ArrayList rowCombo;
		private ZALVAREN.EddDtmSuite.Runtime.CsrHwExchange.DeviceIdentData deviceIdent;
		/// <summary>
		/// Set after the first order-text question, whatever the answer; nothing resets it, so the
		/// question appears at most once per page instance.
		/// </summary>
		private bool orderTextQuestionAsked;
		internal static int marginLeft = 30;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgType;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgName;
		private System.Windows.Forms.Panel panelManu;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelTab;
		private C1.Win.C1FlexGrid.C1FlexGrid gridPar;
		private C1.Win.C1FlexGrid.C1FlexGrid gridTxt;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuImport;
		private System.Windows.Forms.MenuItem menuExport;
		private System.Windows.Forms.Label labelManu;
		private System.ComponentModel.Container components = null;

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

		public ManualPageP3()
		{
			InitializeComponent();
			// German texts unless initPage picks English; grid columns: name, old value, new value.
			domOld = new XmlDocument();
			domNew = new XmlDocument();
			rowCombo = new ArrayList();
			txtId = "textDE";
			colValueOld = 1;
			colValueNew = 2;
		}

		private void InitializeComponent()
		{
			this.sgSnr = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgType = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgName = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.panelManu = new System.Windows.Forms.Panel();
			this.panelTab = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.gridPar = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.gridTxt = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuImport = new System.Windows.Forms.MenuItem();
			this.menuExport = new System.Windows.Forms.MenuItem();
			this.labelManu = new System.Windows.Forms.Label();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.panelManu.SuspendLayout();
			this.panelTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridPar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridTxt)).BeginInit();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(592, 32);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.panelManu);
			this.panelEdit.Controls.Add(this.pictureBox1);
			this.panelEdit.Controls.Add(this.panelTab);
			this.panelEdit.Location = new System.Drawing.Point(0, 64);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 320);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// sgSnr
			// 
			this.sgSnr.CurrentUnit = "";
			this.sgSnr.CurrentValue = null;
			this.sgSnr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgSnr.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
			this.sgSnr.FormatInfo = 0;
			this.sgSnr.HelpLink = null;
			this.sgSnr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgSnr.Label = "Seriennummer";
			this.sgSnr.Location = new System.Drawing.Point(0, 128);
			this.sgSnr.Name = "sgSnr";
			this.sgSnr.Readonly = false;
			this.sgSnr.Size = new System.Drawing.Size(552, 24);
			this.sgSnr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgSnr.TabIndex = 0;
			this.sgSnr.ToolTip = null;
			this.sgSnr.ToolTipStatus = null;
			this.sgSnr.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgSnr.ValueChanged += new System.EventHandler(this.sgSnr_ValueChanged);
			// 
			// sgType
			// 
			this.sgType.CurrentValue = null;
			this.sgType.CurrentValueId = -1;
			this.sgType.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgType.HelpLink = null;
			this.sgType.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgType.Label = "Gerätetyp";
			this.sgType.Location = new System.Drawing.Point(0, 96);
			this.sgType.Name = "sgType";
			this.sgType.Size = new System.Drawing.Size(552, 24);
			this.sgType.Sorted = false;
			this.sgType.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgType.TabIndex = 1;
			this.sgType.ToolTip = null;
			this.sgType.ToolTipStatus = null;
			this.sgType.ValueChanged += new System.EventHandler(this.sgType_ValueChanged);
			// 
			// sgName
			// 
			this.sgName.CurrentUnit = "";
			this.sgName.CurrentValue = null;
			this.sgName.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgName.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgName.FormatInfo = 21;
			this.sgName.HelpLink = null;
			this.sgName.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgName.Label = "Name";
			this.sgName.Location = new System.Drawing.Point(0, 160);
			this.sgName.Name = "sgName";
			this.sgName.Readonly = false;
			this.sgName.Size = new System.Drawing.Size(552, 24);
			this.sgName.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgName.TabIndex = 2;
			this.sgName.ToolTip = null;
			this.sgName.ToolTipStatus = null;
			this.sgName.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgName.ValueChanged += new System.EventHandler(this.sgName_ValueChanged);
			// 
			// panelManu
			// 
			this.panelManu.Controls.Add(this.labelManu);
			this.panelManu.Controls.Add(this.sgName);
			this.panelManu.Controls.Add(this.sgSnr);
			this.panelManu.Controls.Add(this.sgType);
			this.panelManu.Location = new System.Drawing.Point(0, 56);
			this.panelManu.Name = "panelManu";
			this.panelManu.Size = new System.Drawing.Size(584, 192);
			this.panelManu.TabIndex = 3;
			// 
			// labelManu
			// 
			this.labelManu.Location = new System.Drawing.Point(16, 16);
			this.labelManu.Name = "labelManu";
			this.labelManu.Size = new System.Drawing.Size(432, 72);
			this.labelManu.TabIndex = 3;
			this.labelManu.Text = "label1";
			// 
			// panelTab
			// 
			this.panelTab.Controls.Add(this.splitter1);
			this.panelTab.Controls.Add(this.gridPar);
			this.panelTab.Controls.Add(this.gridTxt);
			this.panelTab.Location = new System.Drawing.Point(0, 0);
			this.panelTab.Name = "panelTab";
			this.panelTab.Size = new System.Drawing.Size(568, 296);
			this.panelTab.TabIndex = 4;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 212);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(568, 4);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// gridPar
			// 
			this.gridPar.ColumnInfo = "10,1,0,0,0,85,Columns:";
			this.gridPar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridPar.DrawMode = C1.Win.C1FlexGrid.DrawModeEnum.OwnerDraw;
			this.gridPar.Location = new System.Drawing.Point(0, 0);
			this.gridPar.Name = "gridPar";
			this.gridPar.Rows.DefaultSize = 17;
			this.gridPar.Size = new System.Drawing.Size(568, 216);
			this.gridPar.TabIndex = 0;
			this.gridPar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridPar_MouseDown);
			this.gridPar.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridPar_AfterEdit);
			this.gridPar.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridPar_BeforeEdit);
			this.gridPar.OwnerDrawCell += new C1.Win.C1FlexGrid.OwnerDrawCellEventHandler(this.gridPar_OwnerDrawCell);
			// 
			// gridTxt
			// 
			this.gridTxt.ColumnInfo = "10,1,0,0,0,85,Columns:";
			this.gridTxt.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gridTxt.Location = new System.Drawing.Point(0, 216);
			this.gridTxt.Name = "gridTxt";
			this.gridTxt.Rows.DefaultSize = 17;
			this.gridTxt.Size = new System.Drawing.Size(568, 80);
			this.gridTxt.TabIndex = 2;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(512, 304);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
				{
					this.menuImport,
					this.menuExport
				});
			// 
			// menuImport
			// 
			this.menuImport.Index = 0;
			this.menuImport.Text = "Datei Import";
			this.menuImport.Click += new System.EventHandler(this.menuImport_Click);
			// 
			// menuExport
			// 
			this.menuExport.Index = 1;
			this.menuExport.Text = "Datei Export";
			this.menuExport.Click += new System.EventHandler(this.menuExport_Click);
			// 
			// ManualPageP3
			// 
			this.Name = "ManualPageP3";
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.panelManu.ResumeLayout(false);
			this.panelTab.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridPar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridTxt)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Asks for confirmation before leaving the page; answering No keeps the user here, and the
		/// message text depends on whether the device label is visible.
		/// </summary>
		public override bool ValidatePage()
		{
			string message = arg.Dictionary.Text("devA_sId_346");
			if (((HwExNavigator)navigator).IsDeviceLabelVisible())
				message = arg.Dictionary.Text("devB_sId_140428_100747");
			if (arg.Context.SpecificFunctionContext.FdtQuestionBox(message, MessageBoxButtons.YesNo) == DialogResult.No)
				return false;
			return readData();
		}

		protected override bool initPage()
		{
			panelHeader.Visible = true;
			panelPicture.Visible = false;
			panelHeader.BackColor = SystemColors.Control;
			if (((HwExNavigator)navigator).IsDeviceLabelVisible())
			{
				labelHeader.Text = arg.Dictionary.Text("devB_sId_140428_093929");
				labelManu.Text = arg.Dictionary.Text("devB_sId_140428_100421");
			}
			else
			{
				labelHeader.Text = arg.Dictionary.Text("devA_sId_302");
				labelManu.Text = arg.Dictionary.Text("devA_sId_369");
			}
			sgSnr.Label = arg.Dictionary.Text("1099");
			sgName.Label = arg.Dictionary.Text("28");
			sgType.Label = arg.Dictionary.Text("31360");
			menuImport.Text = arg.Dictionary.Text("devA_sId_90");
			menuExport.Text = arg.Dictionary.Text("devA_sId_91");

			// Any locale id other than 1031 switches the texts to the textEN attribute.
			if (arg.Dictionary.CurrentLanguage.LocaleId != 1031)
				txtId = "textEN";
			
			deviceIdent = ((HwExNavigator) navigator).IdentData;

			try
			{
				// Both documents load the same string, so domOld keeps the original values while
				// domNew diverges through edits.
				domOld.LoadXml(((HwExNavigator)navigator).OnlineXmlData);
				domNew.LoadXml(((HwExNavigator)navigator).OnlineXmlData);
			}
			catch (XmlException)
			{
				// Clearing domNew leaves it without a document element, which routes a parse
				// failure into the disabled-page branch below.
				domNew.RemoveAll();
			}
			// Without a root element nothing can be shown: the panels are disabled, the grids
			// hidden, a message shown, and the page reports failure.
			if (domNew.DocumentElement == null)
			{
				panelHeader.Enabled = false;
				panelEdit.Enabled = false;
				gridPar.Visible = false;
				gridTxt.Visible = false;
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("8031"));
				return false;
			}

			// Prefill from the session variable; fillSgControls overwrites it from the XML when
			// the serial-number parameter exists.
			sgSnr.CurrentValue = arg.Variables.GetVariable("Serialnumber").ValueStr;
			// Reset to the header row only; columns 1 and 2 match colValueOld and colValueNew.
			gridPar.Rows.Count = 1;
			gridPar.Cols.Count = 3;
			gridPar.Cols[0].Width = 200;
			gridPar.Cols[1].Width = 150;
			gridPar.Cols[2].Width = 150;
			gridPar.Cols[1].TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
			gridPar.Cols[2].TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;

			gridPar[0,0] = arg.Dictionary.Text("4208");
			gridPar[0,1] = arg.Dictionary.Text("devA_sId_312");
			gridPar[0,2] = arg.Dictionary.Text("devA_sId_313");
			gridPar.ExtendLastCol = true;

			// Column 0 receives the V96 order-text lines and column 1 the V97 lines, both from
			// showOrderText.
			gridTxt.Rows.Count = 1;
			gridTxt.Cols.Count = 2;
			gridTxt.Cols[0].Width = 200;
			gridTxt.Cols[1].Width = 200;
			gridTxt[0,0] = arg.Dictionary.Text("4755");
			gridTxt[0,1] = arg.Dictionary.Text("4756");
			gridTxt.ExtendLastCol = true;

			showPanels();
			return true;
		}

		public override bool StartAsynchronousAction()
		{
			string returnStr = "";
			// The action string "1" means the exchange was started; any other return leaves the
			// page waiting.
			base.onAction("HwExchange", domNew.OuterXml, ref returnStr);
			return returnStr == "1";
		}

		public override string CallbackMessage(string messageType, object messageData)
		{
			// Only results of the hardwareExchangeP3 job are handled; success 1 re-enables
			// stepping back and completes the page, anything else shows an error.
			if (messageData is CommServiceResult)
			{
				CommServiceResult res = messageData as CommServiceResult;
				if (res.JobType == CommJob.JobTypes
					.hardwareExchangeP3.ToString())
					if (res.Success == 1)
					{
						navigator.BlockStepBack = false;
						onAsyncActionFinished(true);
					}
					else
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("devA_sId_248"));
			}
			// "1" is returned for every message, handled or not.
			return "1";
		}

		private void showPanels()
		{
			if (domNew.DocumentElement == null)
				return;
			// Expert mode shows the full parameter grid filling the page; every other mode shows
			// only the three-field form.
			if (((HwExNavigator)navigator).Mode == HwExNavigator.Modes.expert)
			{
				if (((HwExNavigator)navigator).IsDeviceLabelVisible())
					labelHeader.Text = arg.Dictionary.Text("devB_sId_140428_095824");
				else
					labelHeader.Text = arg.Dictionary.Text("devA_sId_370");
				fillGrid();
				panelManu.Visible = false;
				panelTab.Dock = DockStyle.Fill;
				panelTab.Visible = true;
			}
			else
			{
				if (((HwExNavigator)navigator).IsDeviceLabelVisible())
					labelHeader.Text = arg.Dictionary.Text("devB_sId_140428_093929");
				else
					labelHeader.Text = arg.Dictionary.Text("devA_sId_302");
				fillSgControls();

				panelTab.Visible = false;
				panelTab.Dock = DockStyle.None;
				panelManu.Visible = true;
			}
		}

		private bool readData()
		{
			return true;
		}

		private void orderTextQuestion()
		{
			if (!orderTextQuestionAsked)
			{
				string message = arg.Dictionary.Text("devA_sId_350");
				if (((HwExNavigator)navigator).IsDeviceLabelVisible())
					message = arg.Dictionary.Text("devB_sId_140428_102713");
				// Yes removes the order text from domNew through the navigator and refreshes
				// gridTxt from the emptied tables.
				if (arg.Context.SpecificFunctionContext.FdtQuestionBox(message, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					((HwExNavigator)navigator).DeleteOrderText(domNew);
					showOrderText(domNew, ((HwExNavigator) navigator).MeasType);
				}
				orderTextQuestionAsked = true;
			}
		}

		private void fillSgControls()
		{
			// Index of the V04 structure for the current measuring type; serial number is subindex
			// 4 and device type subindex 2 of it.
			string i04 = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.V04,
				((HwExNavigator) navigator).MeasType).ToString();
			XmlElement devnew = domNew.SelectSingleNode(@"ServiceDTM3/Devices/Device") as XmlElement;

			// A missing parameter hides its control, and its Tag stays unset.
			XmlElement xePar = findSpecParameter(i04, "4", devnew);
			rowInfo rifoi;
			if (xePar != null)
			{
				rifoi = new rowInfo(xePar, txtId);
				sgSnr.Enabled = rifoi.Enabled;
				sgSnr.CurrentValue = xePar.GetAttribute("value");
				sgSnr.Tag = rifoi;
			}
			else
				sgSnr.Visible = false;

			xePar = findSpecParameter("2", "1", devnew);
			rowInfo rifnn;
			if (xePar != null)
			{
				rifnn = new rowInfo(xePar, txtId);
				sgName.Enabled = rifnn.Enabled;
				sgName.CurrentValue = xePar.GetAttribute("value");
				sgName.Tag = rifnn;
			}
			else
				sgName.Visible = false;

			xePar = findSpecParameter(i04, "2", devnew);
			sgType.Clear();
			rowInfo rifst;
			if (xePar != null)
			{
				rifst = new rowInfo(xePar, txtId);
				sgType.Enabled = rifst.Enabled;
				// Each list item becomes an entry with id listData and the text "id - text", so
				// the dropdown ids match the XML values.
				foreach (XmlElement xeItem in xePar.SelectNodes(@"List/ListItem"))
					sgType.Add(DtmMethodsBase.IntParse(xeItem.GetAttribute("listData")),
						getListText(xePar, xeItem.GetAttribute("listData")));
				int val = DtmMethodsBase.IntParse(xePar.GetAttribute("value"));
				sgType.CurrentValueId = val;
				sgType.Tag = rifst;
			}
			else
				sgType.Visible = false;
		}

		/// <summary>
		/// Returns the first direct Parameter child whose index and subIndex attributes match
		/// exactly as strings, or null; for example ("2","1") matches index="2" subIndex="1" but
		/// not subIndex="01".
		/// </summary>
		private XmlElement findSpecParameter(string index, string subindex, XmlElement xeDevice)
		{
			foreach(XmlElement parnew in xeDevice.SelectNodes(@"Parameter"))
			{
				if (parnew.GetAttribute("index")== index &&
					parnew.GetAttribute("subIndex")== subindex)
					return parnew;
			}
			return null;
		}

		private void fillGrid()
		{
			// Re-seeds rowCombo with the header placeholder so its indices stay aligned with
			// gridPar rows.
			rowCombo.Clear();
			rowCombo.Add(null);
			int rowIndex = 0;
			XmlElement devold = domOld.SelectSingleNode(@"ServiceDTM3/Devices/Device") as XmlElement;
			gridPar.Rows.Count = 1;
			foreach(XmlElement parold in devold.SelectNodes(@"Parameter"))
			{
				string parName = getText(parold, txtId);
				string parId = parold.GetAttribute("id");
				string parHidden = parold.GetAttribute("hidden");
				// Parameters whose id contains ".E116." or that are marked hidden="1" get no row.
				if (parId.IndexOf(".E116.") < 0 && parHidden != "1")
				{
					rowInfo ri = new rowInfo(parold, txtId);
					gridPar.Rows.Count++;
					rowIndex++;
					// A "* " prefix marks parameters whose value came from a default rather than
					// from the device or user.
					if (parold.GetAttribute("source") == "default")
						gridPar[rowIndex,0] = "* " + parName;
					else
						gridPar[rowIndex,0] = parName;
					// Types outside these four leave the value cell empty.
					switch (ri.InputType)
					{
						case "ascii":
						case "integer":
						case "float":
							gridPar[rowIndex, colValueOld] = parold.GetAttribute("value");
							break;
						case "list":
							gridPar[rowIndex, colValueOld] = getListText(parold, parold.GetAttribute("value"));
							break;
					}
					// Matches the edited element by id; if none is found, the row keeps the
					// rowInfo of the old element.
					XmlElement parnew = domNew.SelectSingleNode(@"ServiceDTM3/Devices/Device/Parameter[@id=""" + parId + @"""]") as XmlElement;
					if (parnew != null)
					{
						ri = new rowInfo(parnew, txtId);
						if (ri.ComboList != "")
						{
							// Each parameter gets its own named style so its combo list applies
							// only to its new-value cell.
							C1.Win.C1FlexGrid.CellStyle cs = gridPar.Styles.Add(parId);
							cs.ComboList = getComboListText(parold, txtId);
							C1.Win.C1FlexGrid.CellRange r = gridPar.GetCellRange(rowIndex, colValueNew, rowIndex, colValueNew);
							r.Style = gridPar.Styles[parId];
						}
						switch (ri.InputType)
						{
							case "ascii":
							case "integer":
							case "float":
								gridPar[rowIndex, colValueNew] = parnew.GetAttribute("value");
								break;
							case "list":
								gridPar[rowIndex, colValueNew] = getListText(parnew, parnew.GetAttribute("value"));
								break;
						}
					}
					rowCombo.Add(ri);
				}
				showOrderText(domNew, ((HwExNavigator) navigator).MeasType);
			}
		}

		/// <summary>
		/// Builds a C1FlexGrid combo list: items as "listData - text" joined by "|", for example "0
		/// - Off|1 - On"; empty when the element has no list items.
		/// </summary>
		private static string getComboListText(XmlElement xe, string txtId)
		{
			string text = "";
			foreach(XmlElement xeItem in xe.SelectNodes(@"List/ListItem"))
				text += (text == "" ? "" : "|") +
					xeItem.GetAttribute("listData") + " - " + getText(xeItem, txtId);
			return text;
		}

		/// <summary>
		/// Returns "val - text" for the list item whose listData equals val, or val itself when no
		/// item matches, so an unlisted "7" shows as "7".
		/// </summary>
		private string getListText(XmlElement xe, string val)
		{
			string text = "";
			XmlElement li = xe.SelectSingleNode(string.Format(@"List/ListItem[@listData=""{0}""]", val)) as XmlElement;
			if (li != null)
				text = li.GetAttribute("listData") + " - " + getText(li, txtId);
			else
				text = val;
			return text; 
		}

		private static string getText(XmlElement xe, string txtId)
		{
			// A missing attribute yields "" rather than null.
			if (xe.Attributes.GetNamedItem(txtId) != null)
				return xe.GetAttribute(txtId);
			return "";
		}

		private void gridPar_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			// Editing is refused by default and allowed only in the new-value column of rows that
			// are not read-only.
			e.Cancel = true;
			if (e.Col == colValueNew)
			{
				rowInfo ri = rowCombo[e.Row] as rowInfo;
				if (ri.Enabled)
					e.Cancel = false;
			}
		}

		private void gridPar_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			// Normalizes the entered text per type before comparing: integers and floats are
			// parsed and written back to the cell.
			string text = gridPar[e.Row, e.Col].ToString().Trim();
			rowInfo ri = rowCombo[e.Row] as rowInfo;
			switch (ri.InputType)
			{
				case "ascii":
					break;
				case "integer":
					text = DtmMethodsBase.IntParse(text).ToString();
					gridPar[e.Row,e.Col] = text;
					break;
				case "float":
					text = DtmMethodsBase.DoubleParse(text).ToString();
					gridPar[e.Row,e.Col] = text;
					break;
				case "list":
					// A list entry "3 - Medium" is cut to "3" for the XML while the cell keeps the
					// full text; f > 0 leaves text that starts with "-" untouched.
					int f = text.IndexOf("-");
					if (f > 0)
						text = text.Substring(0, f).Trim();
					break;
			}
			// Only a real change, compared after trimming, marks the element as user-edited and
			// can trigger the order-text question.
			if (ri.XeNew.GetAttribute("value").Trim() != text)
			{
				ri.XeNew.SetAttribute("value", text);
				ri.XeNew.SetAttribute("state", "2");
				ri.XeNew.SetAttribute("source", "user");
				ri.Changed = true;
				orderTextQuestion();
			}
		}

		/// <summary>
		/// Wraps one Parameter element with the edit rules derived from its attributes.
		/// </summary>
		private class rowInfo
		{
			public string InputType;
			public XmlElement XeNew = null;
			public bool Enabled = true;
			public string ComboList = "";
			public bool Changed = false;

			public rowInfo(XmlElement xePar, string txtId)
			{
				XeNew = xePar;
				ComboList = getComboListText(xePar, txtId);
				// Without a readOnly attribute the row stays editable; with one, only "0" allows
				// editing.
				if (xePar.Attributes.GetNamedItem("readOnly") != null)
					Enabled = (xePar.GetAttribute("readOnly") == "0");
				// A state of "2" from an earlier edit shows the row as changed right away.
				if (xePar.Attributes.GetNamedItem("state") != null)
					Changed = (xePar.GetAttribute("state") == "2");
				string dtype = xePar.GetAttribute("dataType");
				// VCHAR types are text; listed integer types and VFLT32 get parsing; any List
				// child overrides to list; other types leave InputType null.
				if (dtype.StartsWith("VCHAR"))
					InputType = "ascii";
				else
				{
					switch (dtype)
					{
						case "VS8": case "VU8": case "VS16": case "VU16":
						case "VS32": case "VU32":
							InputType = "integer";
							break;
						case "VFLT32":
							InputType = "float";
							break;
					}
					if (xePar.SelectNodes(@"List/*").Count > 0)
						InputType = "list"; 
				}
			}
		}

		private void gridPar_OwnerDrawCell(object sender, C1.Win.C1FlexGrid.OwnerDrawCellEventArgs e)
		{
			if (e.Row == 0)
				return;
			if (e.Col == colValueNew)
			{
				// Guards against drawing rows that have no rowInfo entry yet.
				if (e.Row >= rowCombo.Count)
					return;
				rowInfo ri = rowCombo[e.Row] as rowInfo;
				// Changed rows show the hidden pictureBox1's image as a marker in the new-value
				// cell.
				if (ri.Changed)
					e.Image = pictureBox1.Image;
				else
					e.Image = null;
			}
		}

		private void sgName_ValueChanged(object sender, System.EventArgs e)
		{
			rowInfo ri = sgName.Tag as rowInfo;
			XmlElement parnew = ri.XeNew;
			if (parnew != null)
			{
				string val = sgName.CurrentValue.Trim();
				parnew.SetAttribute("value", val);
				sgName.State = ZALVAREN.EddDtmSuite.sgControls.State.ValidModified;
				ri.Changed = true;
				ri.XeNew.SetAttribute("state", "2");
				ri.XeNew.SetAttribute("source", "user");
				orderTextQuestion();
			}
		}

		private void sgSnr_ValueChanged(object sender, System.EventArgs e)
		{
			rowInfo ri = sgSnr.Tag as rowInfo;
			XmlElement parnew = ri.XeNew;
			if (parnew != null)
			{
				// Parsing normalizes the serial number to integer text before it is stored.
				int val = DtmMethodsBase.IntParse(sgSnr.CurrentValue);
				parnew.SetAttribute("value", val.ToString());
				sgSnr.State = ZALVAREN.EddDtmSuite.sgControls.State.ValidModified;
				ri.Changed = true;
				ri.XeNew.SetAttribute("state", "2");
				ri.XeNew.SetAttribute("source", "user");
				orderTextQuestion();
			}
		}

		private void sgType_ValueChanged(object sender, System.EventArgs e)
		{
			rowInfo ri = sgType.Tag as rowInfo;
			XmlElement parnew = ri.XeNew;
			if (parnew != null)
			{
				int val = sgType.CurrentValueId;
				parnew.SetAttribute("value", val.ToString());
				sgType.State = ZALVAREN.EddDtmSuite.sgControls.State.ValidModified;
				ri.Changed = true;
				ri.XeNew.SetAttribute("state", "2");
				ri.XeNew.SetAttribute("source", "user");
				XmlElement devnew = domNew.SelectSingleNode(@"ServiceDTM3/Devices/Device") as XmlElement;
				// A device-type change also updates parameter 248/5 with the sub-device id the
				// navigator maps from the selected type; the order-text question is asked only
				// when that parameter exists.
				XmlElement parnew248 = findSpecParameter("248", "5", devnew);
				if (parnew248 != null)
				{
					parnew248.SetAttribute("value", ((HwExNavigator) navigator).GetSubDeviceIdForP3DeviceType(val).ToString());
					parnew248.SetAttribute("state", "2");
					parnew248.SetAttribute("source", "user");
					orderTextQuestion();
				}
			}
		}

		private void gridPar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Right-click opens the import/export menu, positioned relative to the page.
			if (e.Button == MouseButtons.Right)
				contextMenu1.Show(this, new Point(e.X, e.Y));
		}

		private void menuImport_Click(object sender, System.EventArgs e)
		{
			// File dialogs are allowed only when private dialogs are enabled in the context.
			if (!arg.Context.PrivateDialogEnabled)
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
			else
			{
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched while loading.
				xmlDoc.XmlResolver = null;
				OpenFileDialog fileDialog = new OpenFileDialog();
				fileDialog.DefaultExt = ".xml";
				fileDialog.Filter = "ZALVAREN Service|*.xml";
				fileDialog.FileName = "*.xml";
				DialogResult result = fileDialog.ShowDialog();
				if (result == DialogResult.Cancel)
					return;
				if (fileDialog.FileName != "")
				{
					try
					{
						xmlDoc.Load(fileDialog.FileName);
					}
					catch
					{
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("111", fileDialog.FileName));
						return;
					}
					if (xmlDoc.DocumentElement == null)
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("111", fileDialog.FileName));
					else if (xmlDoc.DocumentElement.Name != @"ServiceDTM3")
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("5302"));
					else
					{
						P3Functions x = (P3Functions) DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
						// Selects the device node matching the current identification data and
						// device version; false aborts the import and leaves the page unchanged.
						if (!x.SelectServiceDtm3DeviceNode(
							deviceIdent.measTypeId, deviceIdent.busType,
							deviceIdent.electronicsVariant, deviceIdent.measTypeId == "FLEX",
							xmlDoc, ((HwExNavigator) navigator).DeviceVersion, arg.Context, arg.Dictionary))
							return;
						((HwExNavigator) navigator).OnlineXmlData = xmlDoc.OuterXml;
						// Reloading makes the imported file both the old and the new baseline, so
						// earlier edits in domNew are replaced.
						initPage();
					}
				}
			}
		}


		private void menuExport_Click(object sender, System.EventArgs e)
		{
			if (!arg.Context.PrivateDialogEnabled)
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
			else
			{
				SaveFileDialog fileDialog = new SaveFileDialog();
				fileDialog.DefaultExt = ".xml";
				fileDialog.Filter = "ZALVAREN Service|*.xml";
				DialogResult result = fileDialog.ShowDialog();
				if (result == DialogResult.Cancel)
					return;
				if (fileDialog.FileName != "")
				{
					try
					{
						// Exports the working copy, including all edits made on this page.
						domNew.Save(fileDialog.FileName);
					}
					catch
					{
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("118", fileDialog.FileName));
					}
				}
			}
		}

		private void showOrderText(XmlDocument domNew, ZalvarenSubDeviceId.MeasuringTypes measType)
		{
			string[] textPlus =  getOrderTextTable(domNew.SelectSingleNode("ServiceDTM3/Devices/Device"),
				P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.V96, measType));
			string[] textMinus = getOrderTextTable(domNew.SelectSingleNode("ServiceDTM3/Devices/Device"),
				P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.V97, measType));
			// Row count follows the V96 table; V97 lines beyond that count are not shown.
			gridTxt.Rows.Count = textPlus.Length + 1;
			for (int i=0; i < textPlus.Length; i++)
			{
				gridTxt[i + 1, 0] = textPlus[i];
				if (i < textMinus.Length)
					gridTxt[i + 1, 1] = textMinus[i];
			}
		}

		/// <summary>
		/// Joins consecutive OrderText values at the given index into lines: a chunk of 18 or more
		/// characters continues into the next one, and a shorter chunk ends the line, so
		/// "ABCDEFGHIJKLMNOPQR" followed by "ST" gives one line, "ABCDEFGHIJKLMNOPQRST". A last
		/// chunk of 18 or more characters with no shorter chunk after it is not added.
		/// </summary>
		private string[] getOrderTextTable(XmlNode dev, int index) 
		{
			int maxChars = 18;
			string item = "";
			ArrayList list = new ArrayList();
			foreach (XmlElement xe in dev.SelectNodes("OrderText[@index=\"" + index + "\"]"))
			{
				item += xe.GetAttribute("value");
				if (xe.GetAttribute("value").Length < maxChars)
				{
					list.Add(item);
					item = "";
				}
			}
			string[] result = new string[list.Count];
			list.CopyTo(result);
			return result;
		}
	}
}
