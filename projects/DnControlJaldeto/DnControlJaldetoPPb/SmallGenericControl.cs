/*
 * Derives from GenericControl with a fixed GUID, and on construction only sets its name, system
 * control background and a 264 by 84 size.
 */
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DnControlJaldetoPPb
{
	/// <summary>
	/// Generic small Device Control
	/// </summary>
	[GuidAttribute("FAEAE6F9-04FB-45f6-9DFA-5C5C35B04F3B")]
	public class SmallGenericControl : GenericControl
	{
		#region Component Designer generated code

		private void InitializeComponent()
		{
            Debug.WriteLine("InitializeComponent", "SmallGenericControl");

            BackColor = System.Drawing.SystemColors.Control;
			Name = "SmallGenericControl";
			Size = new System.Drawing.Size(264, 84);
		}
		#endregion


		public SmallGenericControl()
		{
            // Runs after the base constructor, so these values replace any BackColor, Name or Size
            // it set.
            InitializeComponent();
		}
	}
}
