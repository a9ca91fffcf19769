
/*
 * A GenericControl subclass whose constructor sets the system control background, its name and a
 * 264 by 84 size.
 */
namespace DnControlJaldetoPPB
{
    /// <summary>
    /// Fixed COM identity; changing this GUID invalidates existing registrations.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("B4D6A983-2A0F-499a-B676-36DD956A4AF1")]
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
            // The base constructor has finished by now, so these values replace any it set.
            InitializeComponent();
        }
    }
}
