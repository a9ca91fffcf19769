using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DnControlJaldetoPFF

{
	/// <summary>
	/// Fixed COM class identifier; changing it gives registered COM clients a different type.
	/// </summary>
	[Guid("284B3CDE-3585-43c4-A676-6CE7D6E32ECE")]
	public class SmallGenericControl : GenericControl
	{
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Diagnostics.Debug.WriteLine("InitializeComponent", "SmallGenericControl");
			this.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
			this.Name = "SmallGenericControl";
			this.Size = new System.Drawing.Size(264, 84);
		}

		public SmallGenericControl()
			: base()
		{
			// Runs after the base constructor, so this size and colour override the base values.
			InitializeComponent();
		}
	}
}
