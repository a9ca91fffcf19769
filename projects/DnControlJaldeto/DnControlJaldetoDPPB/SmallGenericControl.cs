/*
 * A GenericControl subclass whose constructor sets a fixed 264 by 84 size, a name and the system
 * control background.
 */
namespace DnControlJaldetoDPPB
{
  using System.Diagnostics;
  using System.Drawing;
  using System.Runtime.InteropServices;

  [Guid("284B3CDA-3585-43c4-A676-6CE7D6E32EC1")]
  public class SmallGenericControl : GenericControl
  {
    private void InitializeComponent()
    {
      Debug.WriteLine("InitializeComponent", "SmallGenericControl");
      this.BackColor = SystemColors.Control;
      this.Name = "SmallGenericControl";
      this.Size = new Size(264, 84);
    }

    /// <summary>
    /// The base GenericControl constructor runs first, so these settings replace any matching ones
    /// it made.
    /// </summary>
    public SmallGenericControl() => this.InitializeComponent();
  }
}
