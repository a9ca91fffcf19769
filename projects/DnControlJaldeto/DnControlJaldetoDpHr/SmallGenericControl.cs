/*
 * Defines a Windows Forms control derived from GenericControl whose constructor applies a system
 * control background, a name and a 264 by 84 size.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;



namespace DnControlJaldetoDpHr
{
  /// <summary>
  /// The fixed GUID gives this class a stable identity for COM interop.
  /// </summary>
  [Guid("87780249-A724-498b-A5B0-5D67F5E255EE")]
  public class SmallGenericControl : GenericControl
  {
    #region Component Designer generated code
    private void InitializeComponent()
    {
      Debug.WriteLine("InitializeComponent", "SmallGenericControl");
      //
      // SmallGenericControl
      //
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Name = "SmallGenericControl";
      this.Size = new System.Drawing.Size(264, 84);
    }
    #endregion
    public SmallGenericControl()
    {
      InitializeComponent();
    }
  }
}
