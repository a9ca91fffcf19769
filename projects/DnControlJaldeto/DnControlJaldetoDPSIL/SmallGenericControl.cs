/*
 * A GenericControl subclass with a fixed GUID whose constructor logs a debug trace, then sets its
 * name, system-control background and 264×84 size.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DnControlJaldetoDPSIL
{
    [GuidAttribute("284B3CDC-3585-43c4-A676-6CE7D6E32ECC")]
    public class SmallGenericControl : GenericControl
    {
        private void InitializeComponent()
        {
            System.Diagnostics.Debug.WriteLine("InitializeComponent", "SmallGenericControl");
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "SmallGenericControl";
            this.Size = new System.Drawing.Size(264, 84);
        }

        public SmallGenericControl()
        {
            InitializeComponent();
        }
    }
}
