/*
 * Defines a GenericControl subclass whose constructor gives it a 264x84 size, system control
 * background color and fixed name.
 */
using System.Diagnostics;

using System.Drawing;
using System.Runtime.InteropServices;
namespace DnControlJaldetoDPFF
{
/// <summary>
/// Fixed GUID gives this class a stable identity when exposed to COM.
/// </summary>
[Guid("284B3CDF-3585-43c4-A676-6CE7D6E32ECF")]
public class SmallGenericControl : GenericControl
{
    private void InitializeComponent()
    {
        Debug.WriteLine("InitializeComponent", "SmallGenericControl");
        this.BackColor = SystemColors.Control;
        this.Name = "SmallGenericControl";
        this.Size = new Size(264, 84);
    }
    public SmallGenericControl()
    {
        this.InitializeComponent();
    }
}
}
