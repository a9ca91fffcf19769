using System;
using System.Collections;
using System.Windows.Forms;

using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;

using ZalvarenSubDeviceId=ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
    /// <summary>
    /// this data is required to build up the tree navigator for field instrument
    /// standard elements will be added to be seen
    /// other methods are requested to fill this list additionally and not globally
    /// </summary>
    internal class treeNodeInfo
    {
        /// <summary>
        /// Only nodeName and indexNo form the Id; pageName, isBlock and blockNo do not, so nodes
        /// that differ only in those share one Id.
        /// </summary>
        private string nodeName; // tree node name
        private string pageName; // shown control Name
        private bool isBlock; // used for blockmaintenance for rotational key. (not used)
        private int indexNo; // used for battery number, gasinfo function, logbook function, ...
        private int blockNo; // used for rotational key settings. (not used)
        private string id; // is unique for each node object
        /// <summary>
        /// The values are 0, 1 and 3; there is no named member for 2.
        /// </summary>
        public enum ParameterState { unchanged=0, modified=1, invalid=3 }; // parameter state
        private ParameterState parameterModified; // this parameter is modified by user message changed flag
        private ParameterState childModified; // this parameter, one or more of its children is modified by user message changed flag

        /// <summary>
        /// construct for nodes that are not a blocktype
        /// </summary>
        public treeNodeInfo(string nodeName, string pageName)
        {
            this.nodeName = nodeName;
            this.pageName = pageName;
            isBlock = false;
            // Must run after the fields are assigned. This constructor leaves indexNo at 0, so
            // node "A" gets Id "A/0".
            setId();
        }
        /// <summary>
        /// construct for block functions with parameters; currently not used
        /// </summary>
        public treeNodeInfo(string nodeName, string pageName, int indexNo, int blockNo)
        {
            this.nodeName = nodeName;
            this.pageName = pageName;
            this.indexNo = indexNo;
            this.blockNo = blockNo;
            isBlock = true;
            setId();
        }
        /// <summary>
        /// Changing the name or index changes the Id, so a TreeState taken before the change will
        /// not match this node afterwards.
        /// </summary>
        public string NodeName { get { return nodeName; } set { nodeName = value; setId(); }}
        public string PageName { get { return pageName; } set { pageName = value; } }
        public bool IsBlock { get { return isBlock; } }
        public int IndexNo { get { return indexNo; } set { indexNo = value; setId(); } }
        public int BlockNo { get { return blockNo; } set {blockNo = value;} }
        public string Id { get { return id; } }
        public ParameterState ParameterModified {get { return parameterModified;} set { parameterModified = value; }}
        public ParameterState ChildModified { get { return childModified; } set { childModified = value; } }
        /// <summary>
        /// Example: nodeName "A" with indexNo 2 gives "A/2". Two nodes with equal name and index
        /// get the same Id and are restored together.
        /// </summary>
        private void setId()
        { id = nodeName + "/" + indexNo.ToString(); }
    }

    /// <summary>
    /// using for remenber the position and the status of expand for tree pages
    /// </summary>
    internal class TreeState
    {
        /// <summary>
        /// Holds Ids rather than TreeNode references, so the state still applies after the tree is
        /// rebuilt with new node objects.
        /// </summary>
        private ArrayList openNodes; // all opended nodes with their id

        /// <summary>
        /// constructor used before tree is refreshed by online/simu state change or language change
        /// </summary>
        public TreeState(TreeView tv)
        {
            openNodes = new ArrayList();
            foreach (TreeNode tn in tv.Nodes)
                checkNode(tn);
        }

        /// <summary>
        /// for all nodes recursively checks full
        /// </summary>
        private void checkNode(TreeNode tn)
        {
            // Children are walked even when this node is collapsed, so an expanded child under a
            // collapsed parent is still recorded.
            if (tn.IsExpanded)
            {
                // Only expanded nodes are read here, but each one needs a treeNodeInfo Tag;
                // otherwise the as-cast yields null and .Id throws.
                string id = (tn.Tag as treeNodeInfo).Id;
                // Skips Ids already stored; the Contains lookup on the ArrayList is linear.
                if (!openNodes.Contains(id))
                    openNodes.Add(id);
            }
            foreach (TreeNode tnChild in tn.Nodes)
                checkNode(tnChild);
        }

        /// <summary>
        /// used for expanding the nodes that were open before the tree changed
        /// </summary>
        public void SetNodes(TreeView tv)
        {
            foreach (TreeNode tn in tv.Nodes)
                setNode(tn);
        }

        /// <summary>
        /// recursive method for checking all parents and open node if node was open before
        /// </summary>
        private void setNode(TreeNode tn)
        {
            // Unlike checkNode, this reads the Tag of every node, so every node in the new tree
            // needs a treeNodeInfo Tag.
            string id = (tn.Tag as treeNodeInfo).Id;
            if (openNodes.Contains(id))
                tn.Expand();
            foreach (TreeNode tnChild in tn.Nodes)
                setNode(tnChild);
        }
    }
}
