/*
 * Shows a sensor's measured values as a level-percent bar graph, an optional interface-percent bar
 * graph, and a list of blocks, each backed by a table page of values. AddInitialisation sets the
 * label texts from the sub-device type and calls initialisation, which fetches the block list into
 * mwList and builds one list item and one table page per block. ServiceCallback passes
 * dynamic-value results to updateValues, which parses the XML, fills the bar graphs and table rows
 * by name, and shows the simulation flag and timestamp. updateValues relies on mwList and the
 * table pages, so initialisation must run before the first dynamic values arrive.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.sgControls;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Zusammenfassung für MesswertPage.
	/// </summary>
	public class MesswertPageSensorP3 : ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.SpecialPage
	{
		#region Windows.Forms Controls
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.ExList exList1;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphH bargraphPercent;
		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.Label lblSimu;
		private UserContols.DynValuesStatusInfo dynValuesStatusInfo1;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphH bargraphInterfacePercent;
		private System.Windows.Forms.Label labelLevelPercent;
		private System.Windows.Forms.Label labelInterfacePercent;
		#endregion // Windows.Forms Controls

		private MvItemInfoList mwList = null;
		/// <summary>
		/// Layout state last applied by showInterfaceBargraph: 1 means the interface bar graph is
		/// shown, 0 means it is hidden.
		/// </summary>
		private int interfacePercentBargraph;

		#region private members
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
 
		#endregion // private members


		#region Initialisation

		public MesswertPageSensorP3()
		{
			// Der Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
			// Starting at -1 matches neither 0 nor 1, so the first showInterfaceBargraph call
			// always repositions the controls.
			interfacePercentBargraph = -1;
		}


		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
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


		#endregion Initialisation

		#region Component Designer generated code


		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblHeader = new System.Windows.Forms.Label();
			this.exList1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.ExList();
			this.bargraphPercent = new ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphH();
			this.lblSimu = new System.Windows.Forms.Label();
			this.dynValuesStatusInfo1 = new UserContols.DynValuesStatusInfo();
			this.bargraphInterfacePercent = new ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphH();
			this.labelLevelPercent = new System.Windows.Forms.Label();
			this.labelInterfacePercent = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblHeader
			// 
			this.lblHeader.AutoSize = true;
			this.lblHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHeader.Location = new System.Drawing.Point(8, 8);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(70, 18);
			this.lblHeader.TabIndex = 21;
			this.lblHeader.Text = "Messwerte";
			// 
			// exList1
			// 
			this.exList1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.exList1.DynamicListWidth = false;
			this.exList1.ListWidth = 300;
			this.exList1.Location = new System.Drawing.Point(16, 144);
			this.exList1.Name = "exList1";
			this.exList1.ShowPageLeft = false;
			this.exList1.Size = new System.Drawing.Size(432, 224);
			this.exList1.TabIndex = 22;
			// 
			// bargraphPercent
			// 
			this.bargraphPercent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.bargraphPercent.BackColor = System.Drawing.Color.White;
			this.bargraphPercent.BarGraphColor = System.Drawing.Color.Empty;
			this.bargraphPercent.CurrentValue = 0;
			this.bargraphPercent.DifferenceView = false;
			this.bargraphPercent.Location = new System.Drawing.Point(120, 40);
			this.bargraphPercent.Name = "bargraphPercent";
			this.bargraphPercent.Size = new System.Drawing.Size(328, 48);
			this.bargraphPercent.TabIndex = 28;
			this.bargraphPercent.UnitStr = "%";
			// 
			// lblSimu
			// 
			this.lblSimu.ForeColor = System.Drawing.Color.Red;
			this.lblSimu.Location = new System.Drawing.Point(16, 120);
			this.lblSimu.Name = "lblSimu";
			this.lblSimu.Size = new System.Drawing.Size(112, 16);
			this.lblSimu.TabIndex = 29;
			this.lblSimu.Text = "Simulation aktiv";
			this.lblSimu.Visible = false;
			// 
			// dynValuesStatusInfo1
			// 
			this.dynValuesStatusInfo1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.dynValuesStatusInfo1.Location = new System.Drawing.Point(24, 312);
			this.dynValuesStatusInfo1.Name = "dynValuesStatusInfo1";
			this.dynValuesStatusInfo1.Size = new System.Drawing.Size(424, 24);
			this.dynValuesStatusInfo1.TabIndex = 30;
			this.dynValuesStatusInfo1.ManualActualize += new System.EventHandler(this.dynValuesStatusInfo1_ManualActualize);
			// 
			// bargraphInterfacePercent
			// 
			this.bargraphInterfacePercent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.bargraphInterfacePercent.BackColor = System.Drawing.Color.White;
			this.bargraphInterfacePercent.BarGraphColor = System.Drawing.Color.Empty;
			this.bargraphInterfacePercent.CurrentValue = 0;
			this.bargraphInterfacePercent.DifferenceView = false;
			this.bargraphInterfacePercent.Location = new System.Drawing.Point(120, 88);
			this.bargraphInterfacePercent.Name = "bargraphInterfacePercent";
			this.bargraphInterfacePercent.Size = new System.Drawing.Size(328, 48);
			this.bargraphInterfacePercent.TabIndex = 31;
			this.bargraphInterfacePercent.UnitStr = "%";
			this.bargraphInterfacePercent.Visible = false;
			// 
			// labelLevelPercent
			// 
			this.labelLevelPercent.Location = new System.Drawing.Point(16, 36);
			this.labelLevelPercent.Name = "labelLevelPercent";
			this.labelLevelPercent.Size = new System.Drawing.Size(104, 32);
			this.labelLevelPercent.TabIndex = 32;
			this.labelLevelPercent.Text = "Lin.-Prozent Füllstand";
			this.labelLevelPercent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInterfacePercent
			// 
			this.labelInterfacePercent.Location = new System.Drawing.Point(16, 84);
			this.labelInterfacePercent.Name = "labelInterfacePercent";
			this.labelInterfacePercent.Size = new System.Drawing.Size(104, 32);
			this.labelInterfacePercent.TabIndex = 33;
			this.labelInterfacePercent.Text = "Lin.-Prozent Trennschicht";
			this.labelInterfacePercent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelInterfacePercent.Visible = false;
			// 
			// MesswertPageSensorP3
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.labelInterfacePercent);
			this.Controls.Add(this.labelLevelPercent);
			this.Controls.Add(this.bargraphInterfacePercent);
			this.Controls.Add(this.dynValuesStatusInfo1);
			this.Controls.Add(this.lblSimu);
			this.Controls.Add(this.bargraphPercent);
			this.Controls.Add(this.exList1);
			this.Controls.Add(this.lblHeader);
			this.Name = "MesswertPageSensorP3";
			this.Size = new System.Drawing.Size(472, 376);
			this.ResumeLayout(false);

		}
		#endregion // Component Designer generated code

		#region User-Aktions


		/// <summary>
		/// Rebuilds the whole page, so it is also rerun on language, parameter and online-state
		/// changes. It hides the status strip in synchronized mode, when communication is not
		/// possible, or when FdtAppId returns 1. Flex sub-devices set texts for both bar-graph
		/// labels, while other sub-devices set only the level label.
		/// </summary>
		protected override bool AddInitialisation()
		{
			this.setHelpId(Controls);
			dynValuesStatusInfo1.Init(dictionary, context);
			if (context.SynchronizedModeActive || !context.CommunicationPossible || host.FdtAppId() == 1)
				dynValuesStatusInfo1.Visible = false;
			else
				dynValuesStatusInfo1.Visible = true;

			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
			
			if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
			{
				labelLevelPercent.Text = dictionary.Text("alex_sId_120313_080132");
				labelInterfacePercent.Text = dictionary.Text("alex_sId_120312_175718");
				initialisation();
			}
			else
			{
				labelLevelPercent.Text = dictionary.Text("11");
				initialisation();
			}
			
			// This runs after initialisation, because showInterfaceBargraph may have moved
			// exList1. For example, with Top 144 and MinimalHeight 200, the minimal height becomes
			// 368.
			Size minimalSize = MinimalSize;
			minimalSize.Height = exList1.Top + exList1.MinimalHeight + 24;
			MinimalSize = minimalSize;
			dynValuesStatusInfo1.Top = exList1.Top + exList1.MinimalHeight + 24;

			return true;
		}
		/// <summary>
		/// Clears and refills the list, so repeated calls replace the blocks rather than add to
		/// them.
		/// </summary>
		private void initialisation()
		{
			
			DtmMethodsBase dtmMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			DtmMethodArgument funcArg = new DtmMethodArgument(devData, context, dictionary, 0, paramList);
			MesswertPageTableSg2 pageTab = new MesswertPageTableSg2();

			exList1.ListWidth = 340;

			MesswertSensorListItem newItem = new MesswertSensorListItem();

			// The result is cast to MvItemInfoList. Each entry in its Blocks becomes one list item
			// and one table page, both keyed by the block's Name.
			mwList = (MvItemInfoList)dtmMethods.InvokeFunction("MeasValueWindowList", funcArg, "");
			bargraphPercent.DifferenceView = dtmMethods.IsDifferenceMeasurement(funcArg);
			bargraphPercent.BarGraphColor = viewSettings.MeasValueBarGraphColor;
			bargraphPercent.Refresh();
			
			exList1.ClearItems();

			// The value is set to 1 only for flex devices whose IsInterfaceApp returns true.
			// Otherwise 0 hides the interface bar graph from the start.
			int interfaceBargraphIndex = 0;
			if (P3Functions.IsFlex(context.DeviceTypeId))
			{
				P3Functions flexFuncs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
				if (flexFuncs.IsInterfaceApp(funcArg))
					interfaceBargraphIndex = 1;
			}

			//show or hide interface bargraph value 
			showInterfaceBargraph(interfaceBargraphIndex);

			for (int item=0; item < mwList.Blocks.Count; item++)
			{
				newItem = new MesswertSensorListItem();
				// The block Name is the key shared with AddPage and with the GetItemByID lookup in
				// updateValues, so these must stay identical.
				exList1.AddItem(newItem, mwList.Blocks[item].Name);
				newItem.LabelText = mwList.Blocks[item].Label;
				newItem.Unit = "";
				newItem.CurrentValue = "";
				newItem.Width = 10;
					
				MvItemInfoList mwInfo = mwList.Blocks[item];
				newItem.Symbol = 0;

				pageTab = new MesswertPageTableSg2();
				exList1.AddPage(pageTab, mwList.Blocks[item].Name);
				pageTab.InitTable(mwList.Blocks[item], context.CommunicationPossible);
				pageTab.OnAction += new MesswertPageTableSg2.OnActionEvent(this.pageTab_OnAction);

				for (int row=0; row < mwInfo.Items.Count; row++)
				{
					// Rows whose name is found in paramList get their label and a "---"
					// placeholder until the first dynamic values arrive. Other rows keep what
					// InitTable wrote.
					Parameter sensParm = paramList.Items.GetItemByName(mwInfo.Items[row].Name);

					if (sensParm!=null)
					{
						string newLabel = mwInfo.Items[row].Label;
						pageTab.SetValue(row, newLabel, "---");
					}
				}
			}
			exList1.ShowItems();
			exList1.SelectItem(0);
			
			bargraphPercent.UnitStr ="%";

			lblHeader.Text = dictionary.Text("2001");
			lblSimu.Text = dictionary.Text("27118");
		}

		#endregion // User-Aktions

		#region private Methoden
 
		
		/// <summary>
		/// Updates every block whenever a dynamic-values result arrives. Values are matched by the
		/// DynVal name attribute against each row's item name.
		/// </summary>
		private void updateValues(string messageType, CommServiceResult messageData)
		{
			XmlElement dynNode = ((CsrDynValues)messageData.SpecificData).GetDynValues();
			bargraphPercent.Visible = true;
			double percent = 0d;
			string percentStr = "---";
			
			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
			XmlElement dynElem;

			// The DynVal that carries the level percent depends on the device family: flex and
			// FMCW use the Level_ name, bar devices use the unprefixed name, and all others use
			// LinPercent.
			if (P3Functions.IsFlex(context.DeviceTypeId))
				dynElem  = (XmlElement)dynNode.SelectSingleNode("DynVal[@name=\"Level_ProportionalValueAndLinValues_Value2\"]");
			else if (P3Functions.IsBar(context.DeviceTypeId))
				dynElem  = (XmlElement)dynNode.SelectSingleNode("DynVal[@name=\"ProportionalValueAndLinValues_Value2\"]");
			else if(P3Functions.IsFmcw(context.DeviceTypeId))
				dynElem  = (XmlElement)dynNode.SelectSingleNode("DynVal[@name=\"Level_ProportionalValueAndLinValues_Value2\"]");
			else
				dynElem  = (XmlElement)dynNode.SelectSingleNode("DynVal[@name=\"LinPercent\"]");

			if (dynElem != null)
			{
				percent = DtmMethodsBase.DoubleParse(dynElem.GetAttribute("valueStr"));
				percentStr = dynElem.GetAttribute("valueStrFm");
			}
			// The bar graph is changed only when a formatted value exists. A missing element
			// leaves percentStr at "---", so the previous value stays displayed.
			if (percentStr != "---")
				bargraphPercent.CurrentValue = percent;

			// The interface bar graph's visibility follows each message: it is shown only when
			// this DynVal is present, and hidden otherwise.
			dynElem  = (XmlElement)dynNode.SelectSingleNode("DynVal[@name=\"Interface_ProportionalValueAndLinValues_Value2\"]");

			if (dynElem != null)
			{
				showInterfaceBargraph(1);

				percent = DtmMethodsBase.DoubleParse(dynElem.GetAttribute("valueStr"));
				percentStr = dynElem.GetAttribute("valueStrFm");
				if (percentStr != "---")
					bargraphInterfacePercent.CurrentValue = percent;
			}
			else
				showInterfaceBargraph(0);

			for (int item=0; item < mwList.Blocks.Count; item++)
			{
				MvItemInfoList mwInfo = mwList.Blocks[item];
				// This cast assumes that initialisation added a MesswertPageTableSg2 page for
				// every block in mwList.
				MesswertPageTableSg2 pageTab = (MesswertPageTableSg2)exList1.pageItems.GetItemByID(mwInfo.Name);

				for (int row=0; row < mwInfo.Items.Count; row++)
				{
					XmlElement dynElem1 = (XmlElement)dynNode.SelectSingleNode("DynVal[@name=\"" + mwInfo.Items[row].Name + "\"]");

					if (dynElem1 != null)
					{
						// Status "1" shows "?" with no tooltip.
						if (dynElem1.GetAttribute("status") == "1")
						{
							pageTab.SetValue(row, "?" );
							pageTab.SetToolTip(row, "");
						}
						else
						{
							string valueStr = dynElem1.GetAttribute("valueStr");
							// An empty valueStr shows only the formatted value and unit, with no
							// symbol and no tooltip.
							if (valueStr == "")
								pageTab.SetValue(row, mwInfo.Items[row].Label, dynElem1.GetAttribute("valueStrFm"),  
									dynElem1.GetAttribute("unitStr"),ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol, "");

							else
							{

								DtmMethodArgument funcArg = new DtmMethodArgument(devData, context, dictionary, 0);  
								DtmMethodsBase dtmMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
								
								string valueStatus = dynElem1.GetAttribute("valueStatus");

								if (valueStatus == null ) valueStatus = "";

								// An empty valueStatus shows no symbol. A nonzero status, for
								// example "3", shows the Warning symbol. Zero shows no symbol. In
								// both non-empty cases the tooltip is the status text.
								if (valueStatus == "")
									pageTab.SetValue(row, mwInfo.Items[row].Label, dynElem1.GetAttribute("valueStrFm"),  
										dynElem1.GetAttribute("unitStr"),ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol, "");
								else
								{
									int status = DtmMethodsBase.IntParse(valueStatus);
									if ( status != 0 )
										pageTab.SetValue(row, mwInfo.Items[row].Label,  
											dynElem1.GetAttribute("valueStrFm"), dynElem1.GetAttribute("unitStr"),ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.Warning, dtmMethods.GetMvalStatusText(funcArg, valueStatus));
									else
										pageTab.SetValue(row, mwInfo.Items[row].Label,  
											dynElem1.GetAttribute("valueStrFm"), dynElem1.GetAttribute("unitStr"),ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol, dtmMethods.GetMvalStatusText(funcArg, valueStatus));
								}
							}
						}
		
					}
					else
					{
						// A row absent from this message falls back to "---" with no tooltip.
						pageTab.SetValue(row, "---");
						pageTab.SetToolTip(row, "");
					}
					// Each row's button follows DeviceUnLocked on every update, so locking the
					// device disables the buttons at the next refresh.
					pageTab.SetEnabledBt(row, context.DeviceUnLocked);
				}
			}
		
			// Simulation anzeigen??
			string simulation = dynNode.Attributes.GetNamedItem("simulation").Value;
			// Any simulation value other than "0" shows the red simulation label. The root node
			// must carry this attribute.
			if (simulation != "0")
				lblSimu.Visible = true;
			else
				lblSimu.Visible = false;

			// The time attribute is parsed as a tick count for DateTime, so it must be a valid
			// integer.
			long lTime = long.Parse(dynNode.GetAttribute("time"));
			dynValuesStatusInfo1.Update(new DateTime(lTime));
		}


		/// <summary>
		/// Visibility is set on every call. The layout moves only when the state changes: any value
		/// other than 1 uses the hidden layout, which places lblSimu and exList1 32 pixels higher
		/// (88/112 instead of 120/144). The minimal height and the status strip are then
		/// recalculated.
		/// </summary>
		private void showInterfaceBargraph(int newValue)
		{
			bargraphInterfacePercent.Visible = (newValue == 1);
			labelInterfacePercent.Visible = (newValue == 1);

			if (interfacePercentBargraph != newValue)
			{
				if (newValue == 1)
				{
					lblSimu.Top = 120;
					exList1.Top = 144;
				}
				else
				{
					lblSimu.Top = 88;
					exList1.Top = 112;
				}

				Size minimalSize = MinimalSize;
				minimalSize.Height = exList1.Top + exList1.MinimalHeight + 24;
				MinimalSize = minimalSize;
				dynValuesStatusInfo1.Top = exList1.Top + exList1.MinimalHeight + 24;
				
				interfacePercentBargraph = newValue;
				// The color is refreshed only on a state change, together with the layout.
				bargraphInterfacePercent.BarGraphColor = viewSettings.MeasValueBarGraphColor;
			}
		}

		/// <summary>
		/// The status strip is prepared before the base release runs.
		/// </summary>
		public override void Release()
		{
			dynValuesStatusInfo1.PrepareToRelease();
			base.Release ();
		}

		/// <summary>
		/// Forwards the job number so the status strip can show communication activity.
		/// </summary>
		public override void OnCommunicationActive(int commJob)
		{
			dynValuesStatusInfo1.Communication(commJob);
		}

		protected override void onViewSettingsChanged()
		{
			base.onViewSettingsChanged();
		}

		#endregion // private Methoden

		#region DTM callbacks

		/// <summary>
		/// Only dynamic-values jobs update the page. All other jobs are ignored, and both paths
		/// return "1".
		/// </summary>
		public override string ServiceCallback(string messageType, CommServiceResult messageData)
		{

			if (messageData.JobType != CommJob.JobTypes.dynamicValues.ToString()) 
				return "1";

			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);

			updateValues(messageType, messageData);

			return "1";

		}
		
		
		/// <summary>
		/// The base is updated first so that AddInitialisation reads the new dictionary texts.
		/// </summary>
		public override void OnLanguageChanged(TextProvider dictionary)
		{
			base.OnLanguageChanged (dictionary);
			AddInitialisation();
		}

		public override void OnParameterChanged()
		{
			AddInitialisation ();
		}

		public override void OnOnlineStateChanged()
		{
			AddInitialisation ();
		}

		#endregion // DTM callbacks

		/// <summary>
		/// The manual-refresh button starts a dynamic-values job. Its result returns through
		/// ServiceCallback.
		/// </summary>
		private void dynValuesStatusInfo1_ManualActualize(object sender, EventArgs e)
		{
			base.StartCommJob(JobRequestData.CreateJobRequestDataDynValues());
		}

		/// <summary>
		/// Handles only ResetTotalizer1 and ResetTotalizer2, which pass 5008 and 5009 respectively
		/// as strings. An empty reset group aborts the action. Otherwise the user is asked a yes/no
		/// question, and DoActions("Reset", group) runs only on Yes.
		/// </summary>
		private void pageTab_OnAction(string tableId, string actionId)
		{

			P3Functions info = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

			switch (actionId)
			{
				case "ResetTotalizer1":
				case "ResetTotalizer2":
					string group ="";
					if (actionId == "ResetTotalizer1")
						group = info.ResetInformationXml(5008.ToString(), context);
					if (actionId == "ResetTotalizer2")
						group = info.ResetInformationXml(5009.ToString(), context);
				
					if (group =="")
						return;

					string text = info.ResetQuestionText(group, devData, dictionary, context);
					DialogResult dlg = context.SpecificFunctionContext.FdtQuestionBox(text, MessageBoxButtons.YesNo);
					if (dlg == DialogResult.Yes)
						DoActions("Reset", group);
					break;
			}
		}

	}
}
