/*
 * Builds MainView's navigation tree from the device description's node collection and keeps its
 * change markers and selection in step with the device data. buildTree clears the tree and calls
 * addTreeSubNodes, which recurses through addTreeSubNode to expand block arrays into one node per
 * instance and to drop nodes hidden by user level, mode or the Visible property. It then runs
 * setTreeChangedInfo and restores the previous selection by Id through getSubTreeNodeByTag. Change
 * state flows bottom-up: each node's tag combines its own page status with its children's, and
 * setTreeNodeChangedIndication turns that into colour, icon and a trailing marker.
 * GetStartPageName chooses a start page name for an FDT function by device family and platform,
 * and GetPageControl turns a page name into a new page control.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms; 
using System.Drawing;
using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;

using static ZALVAREN.EddDtmSuite.Runtime.FdtInterface.DtmFunctions;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	public partial class MainView : FdtControlBase , IHostInterface
	{
		#region treeView

        /// <summary>
        /// Rebuilds the whole tree and returns true when the old selection is found again. It also
        /// returns true when autoSelect is set and fdtAppId is 1 or 12; then the first root node is
        /// selected if there is one, so an empty tree still returns true. Otherwise it returns
        /// false with nothing selected.
        /// </summary>
        private bool buildTree(bool autoSelect)
        {
            // Events are flagged off while nodes are cleared and rebuilt, and flagged on again
            // before the restored selection is assigned at the end.
            treeNodeEventEnabled = false;
            // The TreeState is taken before Clear, while the old nodes still exist, and is handed
            // back to the rebuilt nodes by SetNodes at the end.
            TreeState ts = new TreeState(treeView1);
            // Only the Id of the selected node's tag is kept, because Clear discards the TreeNode
            // object itself; the matching new node is looked up later by that Id.
            string selNodeId = "";
            TreeNode selNode = treeView1.SelectedNode;
            if (selNode != null)
                selNodeId = ((treeNodeInfo)selNode.Tag).Id;
            // BeginUpdate suspends redrawing during the rebuild, and the finally block pairs it
            // with EndUpdate even when the rebuild throws.
            treeView1.BeginUpdate();
            try
            {
                treeView1.Nodes.Clear();
                // Passing -1 for block, item and parent block number means the root level belongs
                // to no block instance; addTreeSubNode tags such nodes with name and page only.
                addTreeSubNodes(tree.Items, treeView1.Nodes, -1, -1, -1);

                // Markers are computed while the new nodes are still collapsed, before SetNodes
                // runs, so at this point every node with a changed descendant gets a marker.
                setTreeChangedInfo();
                selNode = getSubTreeNodeByTag(selNodeId, treeView1.Nodes);

                ts.SetNodes(treeView1);
            }
            catch (Exception e)
            {
                // A failure, such as int.Parse on a bad count, empties the tree and drops the
                // old selection. EndUpdate still runs and events are still switched back on.
                Debug.WriteLine(e.Message, "Error in MainView.buildTree");
                treeView1.Nodes.Clear();
                selNode = null;
            }
            finally
            {
                treeView1.EndUpdate();
            }
            treeNodeEventEnabled = true;
            if (selNode != null)
            {
                treeView1.SelectedNode = selNode;
                // EnsureVisible is called only when the node is not already visible; it expands
                // the node's parents and scrolls to it.
                if (!treeView1.SelectedNode.IsVisible)
                    treeView1.SelectedNode.EnsureVisible();
                return true;
            }
            else
            {
                if (autoSelect)
                if ((fdtAppId == 1) || (fdtAppId == 12))
                {
                        if (treeView1.Nodes.Count > 0)
                        {
                            treeView1.SelectedNode = treeView1.Nodes[0];
                            treeView1.SelectedNode.EnsureVisible();
                        }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Adds nodes for each entry of tn under parentNds. An entry without ArrayDef gets one node
        /// with the block and item numbers passed in. An entry with ArrayDef is repeated once for
        /// each block instance that BlockArrayNodeFilter accepts, and each copy carries its own
        /// block and item number into its subtree. A count of zero or less adds nothing for that
        /// entry.
        /// </summary>
        private void addTreeSubNodes(DeviceDescription.TreenodeCollection tn, TreeNodeCollection parentNds, int blockNo, int indexNo, int parentBlockNo)
        {
            for (int index = 0; index < tn.Count; index++)
            {
                // two types: with multiple instances (with ArrayDef), without multiple instances (no ArrayDef)
                DeviceDescription.BlockArrayDef arrayDef = tn[index].ArrayDef;
                if (arrayDef == null)
                    addTreeSubNode(tn[index], parentNds, blockNo, indexNo, parentBlockNo);
                else
                {
                    // A reference starting with "$" is not read as a device variable. The count
                    // comes from BlockArrayNodeCount, items run from 0 to count-1 and the block
                    // number equals the item number, so a count of 2 gives block/item pairs 0/0
                    // and 1/1.
                    if (arrayDef.MaxBlockCountRefVariable.StartsWith("$"))
                    {
                        DtmLibrary.DtmMethodsBase func = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        int count = func.BlockArrayNodeCount(arrayDef.MaxBlockCountRefVariable, context, devData);
                        for (int itemCount = 0; itemCount < count; itemCount++)
                        {
                            int actBlock = itemCount;
                            // parentBlockNo is the block number of the nearest enclosing node
                            // whose ArrayDef has BlockType "FB", or -1 outside any such node, and
                            // it is handed to the filter with each candidate block.
                            if (func.BlockArrayNodeFilter(actBlock, arrayDef.BlockType, arrayDef.BlockPhys, devData, parentBlockNo, context)!=false)
                                addTreeSubNode(tn[index], parentNds, actBlock, itemCount, parentBlockNo);
                        }
                    }
                    else
                    {
                        // Here the count is the device variable of that name, parsed as int, and
                        // items run from 1 to count; BlockNoFromItemNo maps each item number to a
                        // block number using BlockType, BlockPhys and the device type id. A value
                        // of "3" gives items 1, 2 and 3, while a non-numeric value throws out to
                        // buildTree.
                        int count = int.Parse(devData.GetVariable(arrayDef.MaxBlockCountRefVariable).ValueStr);
                        for (int itemCount = 1; itemCount <= count; itemCount++)
                        {
                            DtmLibrary.DtmMethodsBase func = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                            int actBlock = func.BlockNoFromItemNo(itemCount, arrayDef.BlockType, arrayDef.BlockPhys, context.DeviceTypeId);
                            if (func.BlockArrayNodeFilter(actBlock, arrayDef.BlockType, arrayDef.BlockPhys, devData, parentBlockNo, context)!=false)
                                addTreeSubNode(tn[index], parentNds, actBlock, itemCount, parentBlockNo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one node for tn, with its subtree, only if it is visible. A hidden node drops its
        /// whole subtree, because children are built only below a node that was added.
        /// </summary>
        private void addTreeSubNode(DeviceDescription.Treenode tn, TreeNodeCollection parentNds, int blockNo, int indexNo, int parentBlockNo)
        {
            bool bVisible = context.CheckUserLevel(tn.DtmUser);
            // A constant NodeBlockNo pins this node and its subtree to a fixed block number
            // instead of the array instance passed in. NodeItemNo is read only when NodeBlockNo
            // exists.
            DeviceDescription.ElementPropertyConst blockNoProperty = tn.PropertyList.GetItemByName("NodeBlockNo") as DeviceDescription.ElementPropertyConst;
            if (blockNoProperty != null)
            {
                blockNo = int.Parse(blockNoProperty.ConstValue);
                blockNoProperty = tn.PropertyList.GetItemByName("NodeItemNo") as DeviceDescription.ElementPropertyConst;
                if (blockNoProperty != null)
                    indexNo = int.Parse(blockNoProperty.ConstValue);
            }

            DeviceDescription.ElementProperty p = tn.PropertyList.GetItemByName("Visible");
            if (p != null)
            {
                // The Visible property is evaluated against the block number after any override. A
                // null result leaves visibility as it is, while false hides the node.
                object val = p.GetValue(context, devData, dictionary, "", blockNo, paramList);
                if (val != null)
                    bVisible &= (bool)val;
            }
            if (!context.CheckUserLevel(tn.DtmUser))
                bVisible = false;
            // Online nodes show only when fdtAppId is 12 and communication is possible, and
            // offline nodes only when fdtAppId is 1. A node flagged for both shows in either case,
            // and any other fdtAppId hides every node.
            if ((tn.UsedOnline && context.CommunicationPossible && fdtAppId == 12) || (tn.UsedOffline && fdtAppId == 1))
            {
                //visible, in situations below
            }
            else
                bVisible = false;

            if (bVisible)
            {
                string s;
                // Label text is chosen in this order: an evaluated Label property, then an
                // evaluated LabelId property looked up in dictionary, then the static LabelId
                // looked up if it is not empty, and finally the static Label.
                DeviceDescription.ElementProperty p1 = tn.PropertyList.GetItemByName("Label");
                if (p1 == null)
                {
                    DeviceDescription.ElementProperty p2 = tn.PropertyList.GetItemByName("LabelId");
                    if (p2 == null)
                        if (tn.LabelId != "")
                            s = dictionary.Text(tn.LabelId);
                        else
                            s = tn.Label;
                    else
                        s = dictionary.Text((string)p2.GetValue(context, devData, dictionary, "", blockNo, paramList));
                }
                else
                    s = (string)p1.GetValue(context, devData, dictionary, "", blockNo, paramList);

                // An FB block array node becomes the parent block for everything beneath it, so
                // filters of nested arrays receive its block number.
                if ((tn.ArrayDef != null) && (tn.ArrayDef.BlockType == "FB"))
                    parentBlockNo = blockNo;

                TreeNode newNode = new TreeNode(s);
                // The node is added before its children are built, and its Tag is set only after
                // they are, so the Tag is still null while the subtree is being created.
                parentNds.Add(newNode);
                addTreeSubNodes(tn.Items, newNode.Nodes, blockNo, indexNo, parentBlockNo);
                // A node with a block number stores its item and block number in its tag; a block
                // number of -1 means no block instance.
                if (blockNo >= 0)
                    newNode.Tag = new treeNodeInfo(tn.Name, tn.PageName, indexNo, blockNo);
                else
                    newNode.Tag = new treeNodeInfo(tn.Name, tn.PageName);
            }
        }

        /// <summary>
        /// Recomputes change state and markers for every node, one root subtree at a time.
        /// </summary>
        private void setTreeChangedInfo()
        {
            foreach (TreeNode tn in treeView1.Nodes)
                setTreeNodeChanged(tn);
        }

        /// <summary>
        /// Recomputes tn's own page status and its children's, depth first, and returns both
        /// combined with |. A parent's ChildModified therefore collects every state found anywhere
        /// below it.
        /// </summary>
        private treeNodeInfo.ParameterState setTreeNodeChanged(TreeNode tn)
        {
            treeNodeInfo tag = tn.Tag as treeNodeInfo;
            // Both states are reset first, so a node whose page is not found, or whose page is
            // excepted, reports unchanged for itself.
            tag.ParameterModified = treeNodeInfo.ParameterState.unchanged;
            tag.ChildModified = treeNodeInfo.ParameterState.unchanged;
            DtmLibrary.DtmMethodsBase func = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DeviceDescription.Page pg = pgs.getPageByName(tag.PageName);
            if (pg != null)
            {
                // If a page's constant ParamChangedException is nonzero, the changed-status query
                // is skipped and the page stays unchanged. The value is parsed as int, so a
                // non-numeric constant throws.
                int paramChangedException = 0;
                DeviceDescription.ElementPropertyConst p = pg.PropertyList.GetItemByName("ParamChangedException") as DeviceDescription.ElementPropertyConst;
                if (p != null)
                    paramChangedException = int.Parse(p.ConstValue);
                if (paramChangedException == 0)
                {
                    bool modified = false;
                    bool corrupted = false;

                    // GetChangedStatusForPage reports through its two ref flags and is evaluated
                    // for this node's own block number.
                    func.GetChangedStatusForPage(ref modified, ref corrupted, pg, devData, context, paramList, tag.BlockNo);
                    if (modified)
                        tag.ParameterModified = treeNodeInfo.ParameterState.modified;
                    // corrupted is tested after modified, so a page that is both ends up invalid.
                    if (corrupted)
                        tag.ParameterModified = treeNodeInfo.ParameterState.invalid;
                }
            }
            foreach (TreeNode t1 in tn.Nodes)
                tag.ChildModified = tag.ChildModified | setTreeNodeChanged(t1);
            // The indication is set only after ChildModified is complete, because it depends on
            // that value.
            setTreeNodeChangedIndication(tn);
            return tag.ParameterModified | tag.ChildModified;
        }

        /// <summary>
        /// A node is marked when its own parameters changed, or when a child changed and the node
        /// is collapsed; an expanded node leaves child markers to its visible children. Since
        /// &amp;&amp; binds tighter than ||, the test reads as (child changed and collapsed) or own
        /// changed.
        /// </summary>
        private void setTreeNodeChangedIndication(TreeNode tn)
		{
			treeNodeInfo tag = tn.Tag as treeNodeInfo;
			if ((tag.ChildModified != treeNodeInfo.ParameterState.unchanged) && tn.IsExpanded == false
				|| (tag.ParameterModified != treeNodeInfo.ParameterState.unchanged))
			{
				string txt = tn.Text;
				// One trailing * or ! is removed before a marker is appended, so repeated calls
				// replace the marker instead of stacking it.
				if ((tn.Text.EndsWith("*")) || (tn.Text.EndsWith("!")))
					txt = tn.Text.Substring(0, tn.Text.Length - 1);
                // The two states are combined as ints. A combined value of 3 shows red with "!",
                // and any other marked value shows blue with "*".
                int statusVal = (int)tag.ParameterModified | (int)tag.ChildModified;
                if (statusVal == 3)
                {
                    tn.ForeColor = Color.Red;
                    tn.Text = txt + "!";
                }
                else
                {

                    tn.ForeColor = Color.Blue;
                    tn.Text = txt + "*";
                }
				// Image index 1 is used for marked nodes and 0 for unmarked ones, in both the
				// normal and the selected state.
				tn.ImageIndex = 1;
				tn.SelectedImageIndex = 1;
			}
			else
			{
				tn.ForeColor = Color.Black;
				tn.ImageIndex = 0;
				tn.SelectedImageIndex = 0;
				if ((tn.Text.EndsWith("*")) || (tn.Text.EndsWith("!")))
					tn.Text = tn.Text.Substring(0, tn.Text.Length - 1);
			}
		}

		/// <summary>
		/// Searches depth first, in tree order, for the first node whose tag Id equals pageId,
		/// checking each node before its children. It returns null for a null collection or when
		/// nothing matches.
		/// </summary>
		private TreeNode getSubTreeNodeByTag(string pageId, TreeNodeCollection nds)
		{
			TreeNode rv = null;
			if (nds == null)
				return rv;
			foreach (TreeNode tn in nds)
			{
				if (((treeNodeInfo)tn.Tag).Id == pageId)
				{
					rv = tn;
					break;
				}
				else
				{
					rv = getSubTreeNodeByTag(pageId, tn.Nodes);
					if (rv != null)
					{
						break;
					}
				}
			}
			return rv;
		}

		#endregion

    /// <summary>
    /// Tests device families in a fixed order: IsModbus, IsDis82, IsMET or IsPradC, IsPlicsMobile,
    /// IsPradRT, then platform P3 and P2. The first family that returns a name wins. A case with
    /// break, or no case for funcId, falls through to the next test, and "" is returned when
    /// nothing matches; for example, a Modbus device asked for fdtConfiguration goes on to the
    /// later tests.
    /// </summary>
    public string GetStartPageName(DtmContext context, FunctionID funcId)
        {
            // The context parameter, not the field of the same name, is used here and for the
            // device type check below.
            DtmLibrary.DtmMethodArgument args = new DtmLibrary.DtmMethodArgument(devData, context, dictionary);
            DtmLibrary.DtmMethodsBase func = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(args.Context.FunctionNameSpace);
            if (func.IsModbus(args))
                switch (funcId)
                {
                    case FunctionID.fdtDiagnosis:
                        return "DiagnoseModbus";
                    case FunctionID.fdtObserve:
                        return "MeasValuesModbus";
                }
            if (DtmLibrary.DtmMethodsBase.IsDis82(context.DeviceTypeId))
                switch (funcId)
                {
                    case FunctionID.fdtConfiguration:
                        return "ConfigurationDis";
                    case FunctionID.fdtDiagnosis:
                        return "DiagnosisDis";
                    case FunctionID.fdtObserve:
                        return "MeasurementValuesDis";
                }
            if (func.IsMET(args) || func.IsPradC(args))
                switch (funcId)
                {
                    case FunctionID.fdtOnlineParameterize:
                        break;
                    case FunctionID.fdtOfflineParameterize:
                        break;
                    case FunctionID.fdtConfiguration:
                        return "ConfigurationMet";
                    case FunctionID.fdtDiagnosis:
                        return "DiagnoseMetScanPrPage";
                    case FunctionID.fdtObserve:
                        return "MeasValuesMet";
                    case FunctionID.zalvarenDeviceUpdate:
                        return "FirmwareUpdate";
                }
            // For a PlicsMobile device the default case returns "Grundeinstellung" for every other
            // function, so the PradRT and platform tests are never reached for it.
            if (func.IsPlicsMobile(args))
                switch (funcId)
                {
                    case FunctionID.fdtDiagnosis:
                        return "DiagnoseMetScanPrPage";
                    case FunctionID.zalvarenDeviceUpdate:
                        return "FirmwareUpdate";
                    default:
                        return "Grundeinstellung";
                }
            if (func.IsPradRT(args))
                switch (funcId)
                {
                    case FunctionID.fdtOnlineParameterize:
                        break;
                    case FunctionID.fdtOfflineParameterize:
                        break;
                    case FunctionID.fdtConfiguration:
                        // PradRT configuration returns "" at once instead of falling through to
                        // the platform tests.
                        return "";
                    case FunctionID.fdtDiagnosis:
                        return "DiagnoseMetScanPrPage";
                    case FunctionID.fdtObserve:
                        return "MeasValuesMet";
                    case FunctionID.zalvarenDeviceUpdate:
                        return "FirmwareUpdate";
                }
            if (args.Context.Plattform == "P3")
                switch (funcId)
                {
                    case FunctionID.fdtOnlineParameterize:
                        break;
                    case FunctionID.fdtOfflineParameterize:
                        break;
                    case FunctionID.fdtConfiguration:
                        return "Configuration";
                    case FunctionID.fdtDiagnosis:
                        return "DiagnoseSensorP3";
                    case FunctionID.fdtObserve:
                        return "MesswerteP3";
                    case FunctionID.zalvarenDeviceUpdate:
                        return "FirmwareUpdate";
                }
            if (args.Context.Plattform == "P2")
                switch (funcId)
                {
                    case FunctionID.fdtOnlineParameterize:
                        break;
                    case FunctionID.fdtOfflineParameterize:
                        break;
                    case FunctionID.fdtConfiguration:
                        return "Configuration";
                    case FunctionID.fdtDiagnosis:
                        return "DiagnoseSensor";
                    case FunctionID.fdtObserve:
                        return "Messwerte";
                    case FunctionID.zalvarenDeviceUpdate:
                        return "FirmwareUpdate";
                }
            return "";
        }

        /// <summary>
        /// Shows a page by name alone, wrapping it in a treeNodeInfo with an empty node name for
        /// the overload that takes a treeNodeInfo.
        /// </summary>
        private void showPage(string page)
		{
			showPage(new treeNodeInfo("", page));
		}
		
		//the static method to create the instance of the proper page 
		#region StaticMethod
		public static IPageInterface GetPageControl(string pageName)
		{
			// Returns a new page control on every call. Several names share one class: the three
			// trend names all give TrendPage, and GeraetetrendEinstellungen and DeviceTrendConfig
			// both give DeviceTrendStatus.
			IPageInterface rv = null;
			switch (pageName)
			{
				case "LinearisierungTabelle":
				case "Sensorlinearisierung":
					rv = new PageUc.LinearizationPage();
					break;
                case "LinearisierungTabelleFlex80":
                    rv = new PageUc.LinearizationPageFlex80();
                    break;
                case "LinearisierungTabelleBar80":
                    rv = new PageUc.LinearizationPageBar80();
                    break;
                case "LinearisierungTabelleFmcw":
                    rv = new PageUc.LinearizationPageFmcw();
                    break;
				case "DiagnoseSensor":
					rv = new PageUc.Plics.diagnosePageSensor();
					break;
				case "DiagnoseSensorP3":
					rv = new PageUc.Plics.diagnosePageSensorP3();
					break;
				case "Messwerte":
					rv = new PageUc.Plics.MesswertPageSensor();
					break;
				case "MesswerteP3":
					rv = new PageUc.Plics.MesswertPageSensorP3();
					break;
				case "Simulation":
					rv = new PageUc.Plics.SimulationPageSensor();
					break;
				case "SimulationP3":
					rv = new PageUc.Plics.SimulationP3Page();
					break;
				case "DeviceDetails":
					rv = new PageUc.Plics.DeviceDetailsPage();
					break;
				case "Echokurve":
					rv = new PageUc.Plics.echoPage();
					break;
				case "StoersignalEditieren":
					rv = new PageUc.Plics.stoersignalEditPage();
					break;
				case "GeraetetrendEinstellungen":
					rv = new PageUc.Plics.DeviceTrendStatus();
					break;
				case "Comtest":
					rv = new PageUc.All.ComtestPage();
					break;
				case "DTMTrend":
				case "GeraeteTrend":
				case "DeviceTrend":
					rv = new PageUc.All.TrendPage();
					break;
				case "Echodaten":
					rv = new PageUc.Plics.EchoDataPage();
					break;
				case "DcMeasurement":
					rv = new PageUc.Plics.DcMeasurementPageSensor();
					break;
				case "Configuration":
                    rv = new PageUc.configurationPage();
					break;
                case "RealtimeClock":
                    rv = new PageUc.RealtimeClock();
                    break;
                case "DeviceTrendConfig":
                    rv = new PageUc.Plics.DeviceTrendStatus();
                    break;
                case "DeviceTrendStatusP3":
                    rv = new PageUc.Plics.DeviceTrendStatusP3();
                    break;
                case "EchoCurveStorageStatusP3":
                    rv = new PageUc.Plics.EchoCurveStorageStatusP3();
                    break;
                // This name creates no control and leaves rv null, while names not listed here
                // fall to the default and get a genericPage.
                case "Ass391...":
                    break;
                case "ErrorOverviewP3":
                    rv = new PageUc.EventOverviewPageP3();
                    break;
                case "EchoCurveStorage":
                    rv = new PageUc.Plics.EchoCurveStoragePageP3();
                    break;
                case "ComparisonCurve":
                    rv = new PageUc.Plics.ComparisonCurvePageP3();
                    break;
                case "StoreEchoCurve":
                    rv = new PageUc.Plics.ComparisonEchoCurveStorageStatusP3();
                    break;
                case "DeviceMemory":
                    rv = new PageUc.Plics.DeviceMemory();
                    break;
				default:   //UserDefined
					rv = new PageUc.All.genericPage();
					break;
			}
			return rv;
		}
		#endregion
    }
}
