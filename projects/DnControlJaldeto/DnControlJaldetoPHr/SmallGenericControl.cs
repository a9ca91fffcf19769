/*
 * Derives a control from GenericControl whose constructor sets its name, a system control
 * background and a 264 by 84 pixel size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DnControlJaldetoPHr
{
    [Guid("8F296844-2A01-45aa-B85F-6CB319B373E5")]
    public class SmallGenericControl : GenericControl
    {

        #region System


        /// <summary>
        /// Also writes a debug trace line in the SmallGenericControl category.
        /// </summary>
        private void InitializeComponent()
        {
            System.Diagnostics.Debug.WriteLine("InitializeComponent", "SmallGenericControl");
            BackColor = SystemColors.Control;
            Name = "SmallGenericControl";
            Size = new Size(264, 84);
        }

        public SmallGenericControl()
        {
            InitializeComponent();
        }

        #endregion System
    }
}
