using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// Tree view of MainView's navigation area, painted double buffered so that rebuilding the tree does not flicker.
	/// </summary>
	public class TreeViewDb : TreeView
	{
		public TreeViewDb()
		{
			this.DoubleBuffered = true;
		}
	}
}
