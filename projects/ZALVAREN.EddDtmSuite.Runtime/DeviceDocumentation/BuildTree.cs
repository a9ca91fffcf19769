/*
 * Builds a documentation tree of device pages and parameters as an FdtXmlDocument, driven by the
 * navigation and page definitions read from XML files for the current device type. The public
 * static BuildXmlTree overloads only create a BuildTree, and its constructor does all the work. It
 * sets the environment on SpecialPages and VariablesAccess, loads both definition files, and walks
 * the navigation nodes recursively through AddNodes and AddNode. AddParameter emits one Parameter
 * element per printable page element, and a hidden Laborparameter page is appended last. The
 * assembled XML is then parsed, and XmlTree is null when parsing fails.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
	using System;
	using System.IO;
	using System.Diagnostics;
	using System.Xml.Serialization;
	using ZALVAREN.EddDtmSuite.Runtime;
	using ZALVAREN.EddDtmSuite.Runtime.Text;
	using ZALVAREN.EddDtmSuite.Runtime.Variables;
	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
	using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
	using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
    public class BuildTree
	{
		/// <summary>
		/// Uses an empty child list and leaves the context's current user in place.
		/// </summary>
		public static FdtXmlDocument BuildXmlTree(InstanceVariables devData, Parameters paramList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
		{
			return BuildXmlTree(devData, paramList, transactionsList, context, dictionary, "");
		}

		/// <summary>
		/// Uses an empty child list while building for the given user.
		/// </summary>
		public static FdtXmlDocument BuildXmlTree(InstanceVariables devData, Parameters paramList, Transactions transactionsList, DtmContext context, TextProvider dictionary, DtmContext.DtmUsers user)
		{
			return BuildXmlTree(devData, paramList, transactionsList, context, dictionary, user, "");
		}

		/// <summary>
		/// Temporarily switches the context's user so visibility and user-level checks run for the
		/// requested user, then restores the previous one. The restore is in a finally block,
		/// so the previous user is restored even when the build throws.
		/// </summary>
		public static FdtXmlDocument BuildXmlTree(InstanceVariables devData, Parameters paramList, Transactions transactionsList, DtmContext context, TextProvider dictionary, DtmContext.DtmUsers user, string sChildList)
		{
			FdtXmlDocument XmlTree;
			DtmContext.DtmUsers OldUser = context.DtmUser;
			context.DtmUser = user;
			try
			{
				BuildTree bt = new BuildTree(devData, paramList, transactionsList, context, dictionary, sChildList);
				XmlTree = bt.XmlTree;
			}
			finally
			{
				context.DtmUser = OldUser;
			}
			return XmlTree;
		}

		/// <summary>
		/// Builds for whatever user the context currently holds, without switching it.
		/// </summary>
		public static FdtXmlDocument BuildXmlTree(InstanceVariables devData, Parameters paramList, Transactions transactionsList, DtmContext context, TextProvider dictionary, string sChildList)
		{
			BuildTree bt = new BuildTree(devData, paramList, transactionsList, context, dictionary, sChildList);
			return bt.XmlTree;
		}

		/// <summary>
		/// Counter for the suffix on label parameter names, so each gets a unique Name; for
		/// example, ID "Foo" with counter 7 yields "Foo_007". It starts at zero for every build.
		/// </summary>
		private int iLabelIndex;
		private Pages pgs;
		private Treenodes tree;
		private DtmContext context;
		private InstanceVariables devData;
		private TextProvider dictionary;
		private Parameters paramList;
		private Transactions transactionList;
		private FdtXmlDocument xmlDocument;
		private string sChildList;
		/// <summary>
		/// Newline-separated IDs of parameters found unsynchronized, collected during the walk and
		/// written to debug output at the end of the constructor.
		/// </summary>
		private string sNotSyncPara = "";

		public BuildTree(InstanceVariables devData, Parameters paramList, Transactions transactionsList, DtmContext context, TextProvider dictionary, string sChildList)
		{
			this.devData = devData;
			this.context = context;
			this.dictionary = dictionary;
			this.paramList = paramList;
			this.transactionList = transactionsList;
			this.sChildList = sChildList;
			sNotSyncPara = "";

			this.iLabelIndex = 0;

			// The static helpers must have their environment set before the walk, because
			// SpecialPages.BuildSpecialPage and the VariablesAccess visibility and sync checks
			// read it during AddParameter.
			SpecialPages.SetEnv(devData, paramList, transactionsList, context, dictionary);
			VariablesAccess.SetEnv(devData, paramList, context, dictionary);
			loadTreeData(context.DeviceTypeId);
			SXmlElement xmlRoot = new SXmlElement("root");
			// Passing -1 for block, index and parent block means no block context, so top-level
			// pages get no IndexNo or BlockNo attributes.
			AddNodes(tree.Items,xmlRoot,-1,-1,-1);
			// Runs after the navigation walk, so the Laborparameter page, if present, is the
			// root's last child.
			AddLaborparameter(xmlRoot);
			try
			{
				xmlDocument = new FdtXmlDocument();
				// LoadXml reports a parse failure by returning false, so the error is traced and
				// the document is cleared. An exception also leaves the document null, so callers
				// must handle a null XmlTree.
				if (!xmlDocument.LoadXml(xmlRoot.XML))
				{
					Trace.WriteLine(xmlDocument.ParseError);
					xmlDocument = null;
				}
			}
			catch (Exception exc)
			{
				xmlDocument = null;
				string strException = exc.Message;
			}
			// The debug message is written only when at least one parameter was found
			// unsynchronized.
			if (sNotSyncPara != "")
				Debug.WriteLine(sNotSyncPara, "BuildTree: nicht syncroniseirte (generic-) Parameter");
		}

		#region Properties
		public FdtXmlDocument XmlTree
		{
			get
			{
				return xmlDocument;
			}
		}
		#endregion

		/// <summary>
		/// Used as integer property values. When a page or parameter sets no DocumentationException
		/// property, lookups fall back to StandardPrint.
		/// </summary>
		public enum DocumentationException
		{StandardPrint, Print, noPrint, NoDefaultData, next};

		/// <summary>
		/// Reads &lt;DtmPath&gt;\xml\Navigation_&lt;id&gt;.xml into the tree and
		/// &lt;DtmPath&gt;\xml\Pages_&lt;id&gt;.xml into the pages. Both must be loaded before
		/// AddNodes runs. A missing file makes StreamReader throw, and that exception leaves the
		/// constructor, because this call is outside the try block.
		/// </summary>
		private void loadTreeData(string deviceTypeId)
		{
			TextReader tr = new StreamReader(context.DtmPath + "\\xml\\Navigation_" + deviceTypeId + ".xml");
			XmlSerializer xmlSer = new XmlSerializer(typeof(Treenodes));
			tree = (Treenodes)xmlSer.Deserialize(tr);
			tr.Close();

			tr = new StreamReader(context.DtmPath + "\\xml\\Pages_" + deviceTypeId + ".xml");
			xmlSer = new XmlSerializer(typeof(Pages));
			pgs = (Pages)xmlSer.Deserialize(tr);
			tr.Close();
		}

		/// <summary>
		/// Returns the total number of parameters emitted for the collection and its descendants. A
		/// node without an array definition is added once, with the block context inherited from
		/// its parent. A node with an array definition is added once for each block that passes the
		/// filter.
		/// </summary>
		private int AddNodes(TreenodeCollection tnc, SXmlElement parentElement, int blockNo, int indexNo, int parentBlockNo)
		{
			int nodeCounter = 0;
			for (int i=0; i<tnc.Count; i++)
			{
				BlockArrayDef bad = tnc[i].ArrayDef;
				if (bad == null)
				{
					int retVal = AddNode(tnc[i], parentElement, blockNo, indexNo, parentBlockNo);
					if (retVal > 0)
						nodeCounter += retVal;
				}
				else
				{
					// A "$" reference gets its count from the function-namespace method, and the
					// 0-based j is used as both block number and index. Otherwise the count is
					// parsed from the referenced variable's value, and items 1..count are mapped
					// to block numbers; for example, a value of "3" gives items 1, 2 and 3, each
					// mapped through BlockNoFromItemNo. A non-numeric value makes int.Parse throw.
					if (bad.MaxBlockCountRefVariable.StartsWith("$"))
					{
						DtmMethodsBase methods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
						int iCount = methods.BlockArrayNodeCount(bad.MaxBlockCountRefVariable, context, devData);
						for (int j=0; j<iCount; j++)
						{
							int iBlockNo = j;
							// The filter decides per block whether this node appears, and gets the
							// enclosing function-block number as context.
							if (methods.BlockArrayNodeFilter(iBlockNo, bad.BlockType, bad.BlockPhys, devData, parentBlockNo, context))
								nodeCounter += AddNode(tnc[i], parentElement, iBlockNo, j, parentBlockNo);
						}
					}
					else
					{
						int maxCount = int.Parse(devData.GetVariable(bad.MaxBlockCountRefVariable).ValueStr);
						for (int j=1; j<=maxCount; j++)
						{
							DtmMethodsBase methods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							int iBlockNo = methods.BlockNoFromItemNo(j, bad.BlockType, bad.BlockPhys, context.DeviceTypeId);
							if (methods.BlockArrayNodeFilter(iBlockNo, bad.BlockType, bad.BlockPhys, devData, parentBlockNo, context))
								nodeCounter += AddNode(tnc[i], parentElement, iBlockNo, j, parentBlockNo);
						}
					}
				}
			}
			return nodeCounter;
		}

		/// <summary>
		/// Decides whether the node is printed from the user level, its Visible property, and its
		/// online/offline flags weighed against CommunicationPossible. It returns the number of
		/// parameters emitted beneath it, which is 0 when the node is skipped.
		/// </summary>
		private int AddNode(Treenode tn, SXmlElement parentElement, int blockNo, int indexNo, int parentBlockNo)
		{
			int nodeCounter = 0;
			bool toPrint = context.CheckUserLevel(tn.DtmUser);
			ElementProperty propertyVisible=tn.PropertyList.GetItemByName("Visible");
			if(propertyVisible!=null) 
			{
				// The Visible property is evaluated for this block. A null result leaves the
				// earlier decision unchanged.
				object objVisible = propertyVisible.GetValue(context, devData, dictionary, "", blockNo, paramList);
				if (objVisible != null) 
					toPrint &= (bool) objVisible;
			}
			if (!context.CheckUserLevel(tn.DtmUser)) 
				toPrint = false; 
			if (!tn.UsedOnline && context.CommunicationPossible)
				toPrint = false; 
			if (!tn.UsedOffline && !context.CommunicationPossible)
				toPrint = false; 
			// Special-parameter pages are forced on after all checks, which overrides user level,
			// visibility and online/offline state.
			if (tn.PageName=="Spezialparameter" || tn.PageName=="SpecialParameter")
				toPrint= true;
			if (toPrint)
			{
				string strNodeText;
				string strBlockType = "";
				ElementProperty propertyLabel=tn.PropertyList.GetItemByName("Label");
				// An explicit Label property wins; otherwise the text comes from the dictionary by
				// LabelId.
				if(propertyLabel==null) 
					strNodeText = dictionary.Text(tn.LabelId);
				else
					strNodeText = (string)propertyLabel.GetValue(context, devData, dictionary, "", blockNo, paramList);

				// An "Echokurve" page always gets its label from a fixed dictionary key, replacing
				// the one chosen above.
				switch (tn.PageName)
				{
					case "Echokurve":
						strNodeText = dictionary.Text("dev_sId_131217_171611");
						break;
				}

				// Under an "FB" array node, this block number becomes the parent block for all
				// descendants, which the filter receives for nested arrays.
				if (tn.ArrayDef != null)
				{
					strBlockType = tn.ArrayDef.BlockType;
					if (tn.ArrayDef.BlockType == "FB")
						parentBlockNo = blockNo;
				}
				Page page = pgs.getPageByName(tn.PageName);
				// With noPrint, the page itself is dropped, but its children are still walked and
				// attached directly to the parent with the same block context.
				if ((int)page.GetPropertyValue("DocumentationException",context, devData, dictionary,strBlockType,blockNo,(int)DocumentationException.StandardPrint)==(int)DocumentationException.noPrint)
					nodeCounter += AddNodes(tn.Items, parentElement, blockNo, indexNo, parentBlockNo);
				else
				{
					SXmlElement xmlElement = new SXmlElement("Page");
					Documentation.AddAttribute("Label", strNodeText, xmlElement);
					Documentation.AddAttribute("PageName", tn.PageName, xmlElement);
					Documentation.AddAttribute("GenericPage", page.GenericPage.ToString(), xmlElement);
					Documentation.AddAttribute("GuiVisible", true.ToString(), xmlElement);
					// IndexNo and BlockNo are written only inside a block array, where blockNo is
					// at least 0.
					if (blockNo >= 0)
					{
						Documentation.AddAttribute("IndexNo", indexNo.ToString(), xmlElement);
						Documentation.AddAttribute("BlockNo", blockNo.ToString(), xmlElement);
					}
					nodeCounter += AddParameter(tn.PageName, xmlElement, blockNo);
					nodeCounter += AddNodes(tn.Items, xmlElement, blockNo, indexNo, parentBlockNo);
					// A page is kept only if it, or any descendant, produced at least one
					// parameter. For example, a page with no parameters but a child page with two
					// gets a count of 2 and is kept.
					if (nodeCounter>0)
						parentElement.AddElement(xmlElement);
				}
			}
			return nodeCounter;
		}

		/// <summary>
		/// Non-generic pages are delegated to SpecialPages, and generic pages emit one element per
		/// page element. The count includes only value parameters, not label entries, and an
		/// unknown page name yields 0.
		/// </summary>
		private int AddParameter(string pageName, DtmLibrary.SXmlElement parentElement, int BlockNo)
		{
			int nodeCounter = 0;
			string strBlockType = "";
			SXmlElement xmlElement = null;
			Page page = pgs.getPageByName(pageName);
			if (page != null)
			{
				if (!page.GenericPage)
					nodeCounter += SpecialPages.BuildSpecialPage(pageName, parentElement, BlockNo, sChildList);
				else
				{
					foreach (PageElement pageElement in page.PageElements)
					{
						Parameter block = null;
						// The variable is first looked up by ID across all data. If it is not
						// found and a parameter definition exists, the block-specific variable is
						// fetched using the definition's BlockType and this block number.
						block = paramList.Items.GetItemByName(pageElement.ID);
						InstanceVariable var = null;
						var = devData.Variables.GetItemByID(pageElement.ID);
						if (var == null && block != null)
						{
							strBlockType = (string)block.GetPropertyValue("BlockType", "");
							var = devData.GetVariable(pageElement.ID, strBlockType, BlockNo);
						}
						if (pageElement.Type == PageElement.InputFieldType.Label)
							continue;
						else if (pageElement.Type == PageElement.InputFieldType.NextPage)
						{
							// Each NextPage element on the Laborparameter page starts a hidden
							// sub-page named Laborparameter_<ID>. The first one keeps the original
							// element in xmlElement as the container. Each later one attaches the
							// previous sub-page to that container, and parameters that follow go
							// into the current sub-page.
							if (pageName == "Laborparameter")
							{
								if (xmlElement!=null)
									xmlElement.AddElement(parentElement);
								else
									xmlElement = parentElement;
								parentElement = new SXmlElement("Page"); 
								Documentation.AddAttribute("PageName", "Laborparameter_" + pageElement.ID, parentElement);
								Documentation.AddAttribute("Label", dictionary.Text(pageElement.LabelId), parentElement);
								Documentation.AddAttribute("GUIVisible", false.ToString(), parentElement);
							}
							else
							{
								// A NextPage element with a LabelId becomes a label entry, which
								// is not counted. It is visible only when the block's
								// DocumentationException is Print, or when the element's own
								// property is Print and its Visible property (default true) holds.
								string strId;
								strId = pageElement.LabelId;
								if (strId != "")
								{
									bool labelVisible=false;
									string labelValue=dictionary.Text(strId);
									if(block!=null) 
									{
										DocumentationException docException=(DocumentationException)block.GetPropertyValue("DocumentationException", (int)DocumentationException.StandardPrint);
										labelVisible=(docException==DocumentationException.Print);
									}
									ElementProperty propertyDocumentationException = pageElement.PropertyList["DocumentationException"];
									if(propertyDocumentationException!=null) 
									{
										object propertyValue = propertyDocumentationException.GetValue(context, devData, dictionary, "", BlockNo, paramList);
										if (DtmMethodsBase.IntParse(propertyValue.ToString())==(int)DocumentationException.Print)
											labelVisible=(bool)resolveFunction(pageElement.PropertyList.GetItemByName("Visible"), BlockNo, devData, true as object);
									}
									SXmlElement xmlLabel = new SXmlElement("Parameter");
									Documentation.AddAttribute("Name", pageElement.ID + "_" + (iLabelIndex++).ToString("000"), xmlLabel);
									Documentation.AddAttribute("Message", labelValue, xmlLabel);
									Documentation.AddAttribute("Visible", labelVisible.ToString(), xmlLabel);
									parentElement.AddElement(xmlLabel);
								}
							}
						}
						else if (block != null && var != null)
						{
							// The element's own DocumentationException property overrides the
							// block's, and noPrint skips the element.
							DocumentationException docException = (DocumentationException)block.GetPropertyValue("DocumentationException", (int)DocumentationException.StandardPrint);
							ElementProperty propertyDocumentationException = pageElement.PropertyList["DocumentationException"];
							if(propertyDocumentationException!=null) 
							{
								object propertyValue = propertyDocumentationException.GetValue(context, devData, dictionary, "", BlockNo, paramList);
								docException=(DocumentationException)DtmMethodsBase.IntParse(propertyValue.ToString());
							}
							if (docException == DocumentationException.noPrint)
								continue;
							
							string varValue = DocumentationUtil.FormattedVariableValue(pageElement.ID, context, devData, block, dictionary, BlockNo);
							// Password values are masked with the same number of asterisks ("abc"
							// becomes "***"). Gateway values are left-padded with zeros to four
							// characters ("12" becomes "0012"). Any other format leaves the value
							// as formatted.
							switch ((int)block.GetPropertyValue("Format", context, devData, dictionary, strBlockType, BlockNo, (int) DisplayFormat.decimalFormat))
							{
								case (int)DisplayFormat.passwordFormat:
									varValue = new string('*', varValue.Length);
									break;
								case (int)DisplayFormat.gatewayFormat:
									varValue = varValue.PadLeft(4, '0');
									break;
							}
							// The label comes from the element's LabelId first, then the block's
							// LabelId, then the block's Label property.
							string labelKey = pageElement.LabelId;
							string labelValue;
							if (labelKey!="")
								labelValue = dictionary.Text(labelKey);
							else
							{
								labelKey = (string)block.GetPropertyValue("LabelId", context, devData, dictionary, "", BlockNo, "");
								if (labelKey !="")
									labelValue=dictionary.Text(labelKey);
								else
									labelValue = (string)block.GetPropertyValue("Label", context, devData, dictionary, strBlockType, BlockNo, "");
							}
							// The unit text comes from the UnitCode index (default -1) in the
							// namespace's unit list. If that is empty, an int Unit property
							// indexes the pressure-kind list, and any other value is used as text.
							// The value string is then "value unit", so an empty unit leaves a
							// trailing space.
							int indexUnit = (int)block.GetPropertyValue("UnitCode", context, devData, dictionary, strBlockType.ToString(), BlockNo, (int)-1);
							DtmMethodsBase methodsUtil = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							DtmMethodArgument methodArgUnits = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);
							UnitList unitList = methodsUtil.GetUnitList(methodArgUnits);
							string unitText = unitList.Unit(indexUnit);
							if (unitText == "")
							{
								object objUnit = block.GetPropertyValue("Unit", context, devData, dictionary, strBlockType.ToString(), BlockNo, "");
								if (objUnit is int)
								{
									UnitList unitListPress = new UnitList((int)UnitList.UnitType.PressureKind);
									unitText = unitListPress.Unit((int)objUnit);
								}
								else
									unitText = objUnit.ToString();
							}

							SXmlElement xmlElement2 = new SXmlElement("Parameter");
							// With NoDefaultData, the value shows "---" while the variable, looked
							// up by ID only, still holds default data.
							if (docException == DocumentationException.NoDefaultData)
							{
								InstanceVariable variable = devData.GetVariable(pageElement.ID);
								if (variable!=null && variable.Status == InstanceVariables.InstanceDataStatusTypes.defaultData)
									varValue = "---";
							}
							string strName = pageElement.ID;
							string strText = labelValue;
							string strValue = varValue + " " + unitText;
							// A constant Numeration prefixes the label; for example, numeration 2
							// and label "Range" give "(2)  Range".
							if (pageElement.PropertyList.GetItemByName("Numeration") is ElementPropertyConst)
								strText = "(" + ((ElementPropertyConst)pageElement.PropertyList.GetItemByName("Numeration")).ConstValue + ")  " + labelValue;
							bool synchrronized = true;
							// By default a parameter counts as synchronized when all its data are
							// loaded. The switch below ties some IDs to the sync state of a
							// related variable instead.
							synchrronized = (var.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded);
							// Visibility needs both the variables check and the element's Visible
							// property, which defaults to true when absent.
							bool visible = VariablesAccess.IsVisible(pageElement.ID, BlockNo);
							visible &= (bool)resolveFunction(pageElement.PropertyList.GetItemByName("Visible"), BlockNo, devData, true as object);
							if (var != null)
							{
								switch (pageElement.ID)
								{
									case "IpOptionAutoDns":
									case "IpOptionDhcp":
										synchrronized = VariablesAccess.IsSyncronized("IpOptions", BlockNo);
										break;
									case "HartScanAddrStart":
									case "HartScanAddrEnd":
										synchrronized = true;
										break;
									case "FbDifferenceOrder":
										synchrronized = VariablesAccess.IsSyncronized("FbSourceBlock", BlockNo);
										break;
									case "AbRelaisModeLocalSel":
										if (VariablesAccess.GetIntValue("AbType", BlockNo) == 6)
											synchrronized = VariablesAccess.IsSyncronized("AbAlarmSelection", BlockNo);
										else
											synchrronized = VariablesAccess.IsSyncronized("AbRelaisModeSel", BlockNo);
										break;
									case "AbProbeTimeEnabled":
										synchrronized = VariablesAccess.IsSyncronized("AbProbeTime", BlockNo);
										break;
									case "SmsProviderSel":
										synchrronized = VariablesAccess.IsSyncronized("SmsNumber", BlockNo);
										break;
									case "PppModemApn":
										synchrronized = VariablesAccess.IsSyncronized("PppModemInitString", BlockNo);
										break;
									case "SafeOperation":
										synchrronized = VariablesAccess.IsSyncronized("RadioPin", BlockNo);
										break;
									// For son, puls and flex measuring types, this unit counts as
									// synchronized only while it still holds default data.
									case "PaSecondaryValue2Unit":
										ZalvarenSubDeviceId devclass = new ZalvarenSubDeviceId(context.DeviceTypeId);
										if (devclass.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son ||
											devclass.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls ||
											devclass.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
											synchrronized = (var.Status == InstanceVariables.InstanceDataStatusTypes.defaultData);
										break;
									// The PinEnabled value is replaced by one of two dictionary
									// texts, depending on whether the value is 0.
									case "PinEnabled":
										if (VariablesAccess.GetIntValue("PinEnabled", BlockNo) == 0)
											strValue = dictionary.Text("30041");
										else
											strValue = dictionary.Text("5253");
										break;
								}
								Documentation.AddAttribute("Name", strName, xmlElement2);
								Documentation.AddAttribute("Text", strText, xmlElement2);
								Documentation.AddAttribute("Value", strValue, xmlElement2);
								if (!synchrronized)
									sNotSyncPara += "\n" + pageElement.ID;
								Documentation.AddAttribute("Synchronized", synchrronized.ToString(), xmlElement2);
								Documentation.AddAttribute("Visible", visible.ToString(), xmlElement2);
							}
							// The element is attached and counted for every printable variable.
							parentElement.AddElement(xmlElement2);
							nodeCounter++;
						}
					}
					// Attaches the last Laborparameter sub-page, which no later NextPage element
					// has attached.
					if (pageName == "Laborparameter" && xmlElement!=null)
						xmlElement.AddElement(parentElement);
				}
			}
			return nodeCounter;
		}

		/// <summary>
		/// The page is marked not GUI-visible and built without block context. It is added to the
		/// root only if it yields at least one parameter, so it is absent when the page definitions
		/// have no Laborparameter page.
		/// </summary>
		private void AddLaborparameter(SXmlElement xmlRoot)
		{
			int nodeCounter = 0;
			SXmlElement xmlElement = new SXmlElement("Page");
			Documentation.AddAttribute("PageName", "Laborparameter", xmlElement);
			Documentation.AddAttribute("Label", dictionary.Text("31256"), xmlElement);
			Documentation.AddAttribute("GUIVisible", false.ToString(), xmlElement);
			nodeCounter = AddParameter("Laborparameter", xmlElement, -1);
			if (nodeCounter > 0)
				xmlRoot.AddElement(xmlElement);
		}

		/// <summary>
		/// A null property returns the default. A method property is evaluated for the given block,
		/// falling back to the default on a null result. A reference property is always evaluated
		/// with block 0. A constant property is evaluated without any context. Any other property
		/// type returns null.
		/// </summary>
		private object resolveFunction(ElementProperty attr, int blockNo, InstanceVariables DevData, object defaultReturn)
		{
			if (attr==null)
				return defaultReturn;
			else if (attr.GetType() == typeof(ElementPropertyMethod))
			{
				ElementPropertyMethod MethodProperty = (ElementPropertyMethod)attr;
				object res = MethodProperty.GetValue(context, DevData, dictionary, "", blockNo, paramList);
				if (res == null)
					return defaultReturn;
				return res;
			}
			else if (attr.GetType() == typeof(ElementPropertyReference))
			{
				return attr.GetValue(context, DevData, dictionary, "", 0, paramList);
			}
			else if (attr.GetType() == typeof(ElementPropertyConst))
			{
				return attr.GetValue(null, null, null, "", 0, null);
			}
			return null;
		}
	}
}
