using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// Panel that paints double buffered (no flicker while pages and curves are redrawn), like StatusBarDb.
	/// </summary>
	public class PanelDb : Panel
	{
		public PanelDb()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);
		}
	}
}
