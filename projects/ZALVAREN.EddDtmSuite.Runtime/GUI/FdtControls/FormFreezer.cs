using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// Holds the layout of a control while its content is exchanged (MainView swapping pages) and lets it go again.
	/// </summary>
	public class FormFreezer
	{
		private Control control;
		private bool frozen;

		/// <param name="control">the control whose layout is held</param>
		/// <param name="freeze">true: hold it at once</param>
		public FormFreezer(Control control, bool freeze)
		{
			this.control = control;
			if (freeze)
			{
				control.SuspendLayout();
				frozen = true;
			}
		}

		/// <summary>Lets the layout go (once) and, if asked, redraws the control.</summary>
		public void Unfreeze(bool refresh)
		{
			if (!frozen)
				return;
			frozen = false;
			control.ResumeLayout(true);
			if (refresh)
				control.Refresh();
		}
	}
}
