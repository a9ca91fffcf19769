/*
 * Fixes this GenericControl subclass's COM GUID and gives it the standard control background, a
 * name and a 264-by-84 size.
 */
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using System.Windows.Forms;
using System.Drawing;

namespace DnControlJaldetoPSIL
{
	[GuidAttribute("284B3CDD-3585-43c4-A676-6CE7D6E32ECD")]
	public class SmallGenericControl : GenericControl
	{
		private void InitializeComponent()
		{
			System.Diagnostics.Debug.WriteLine("InitializeComponent", "SmallGenericControl");
			this.BackColor = SystemColors.Control;
			this.Name = "SmallGenericControl";
			this.Size = new Size(264, 84);
		}

		public SmallGenericControl()
		{
			// The base constructor runs first, so these values replace any it set.
			InitializeComponent();
		}
	}
}
