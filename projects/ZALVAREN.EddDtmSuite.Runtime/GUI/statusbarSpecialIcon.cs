/*
 * Paints one owner-drawn status bar panel with one or two 16x16 icons that show where displayed
 * values come from and whether a password applies. The panel index is fixed at construction, while
 * IcoPath and IconType can be changed at any time and are read on each Draw call. Draw ignores
 * events for other panels, clears its own panel to the control colour, and stops there while
 * IcoPath is empty. Otherwise the icon type selects icon file names inside IcoPath: single-source
 * types draw one icon at the left, and combined types draw a second icon beside it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	internal class statusbarSpecialIcon
	{
        public enum SpecialIcons
        {
            databaseStd,
            databaseLock,
            deviceStd,
            deviceLock,
            dataBaseAndDeviceStd,
            dataBaseAndDeviceLock
        }

        /// <summary>
        /// Index of the status bar panel this object paints; Draw does nothing for any other index.
        /// </summary>
        int panelIndex;

        SpecialIcons iconType;
        /// <summary>
        /// Folder holding the icon files; while it is empty (the constructor's default), Draw only
        /// clears the panel.
        /// </summary>
        string icoPath;

        public statusbarSpecialIcon(int index)
        {
            panelIndex = index;
            iconType = SpecialIcons.databaseStd;
            icoPath = "";
        }

        public string IcoPath
        {
            get { return icoPath; }
            set { icoPath = value; }
        }

        public SpecialIcons IconType
        {
            get { return iconType; }
            set { iconType = value; }
        }

        public void Draw(StatusBarDrawItemEventArgs sbdevent)
        {
            if (sbdevent.Index == panelIndex)
            {
                
                Brush EmptyColor = new SolidBrush(SystemColors.Control);
                sbdevent.Graphics.FillRectangle(EmptyColor, sbdevent.Bounds);

                // Returning after the fill leaves the panel blank instead of loading icon files
                // from an unset folder.
                if (icoPath == "") return;

                string device = "";
                string database = "";

                // device names the file for the first slot and database the file for the second;
                // single-source types leave database empty, so only one icon is drawn.
                switch (iconType)
                {
                    case SpecialIcons.deviceStd:
                        device = "values from device.ico";
                        break;
                    case SpecialIcons.deviceLock:
                        device = "values from device with password.ico";
                        break;
                    case SpecialIcons.databaseStd:
                        device = "values from database.ico";
                        break;
                    case SpecialIcons.databaseLock:
                        device = "values with password.ico";
                        break;
                    case SpecialIcons.dataBaseAndDeviceStd:
                        device = "values from device.ico";
                        database = "values from database.ico";
                        break;
                    case SpecialIcons.dataBaseAndDeviceLock:
                        device = "values from device with password.ico";
                        database = "values with password.ico";
                        break;
                }

                // The inner Icon loads the file, and the outer one requests its 16x16 version to
                // match the draw rectangle.
                Icon Ic = new Icon(new Icon(Path.Combine(icoPath, device)), 16, 16);
                Icon Ic2 = null;
                
                Rectangle rectIc = new Rectangle(sbdevent.Bounds.Location, new Size(16,16));
                // Offset (1,1) insets the first icon one pixel from the panel's top-left corner.
                rectIc.Offset(1,1);
                sbdevent.Graphics.DrawIcon(Ic, rectIc);

                if (database != "")
                {
                    Ic2 = new Icon(new Icon(Path.Combine(icoPath, database)), 16, 16);
                    System.Drawing.Rectangle rectIc2 = new Rectangle(sbdevent.Bounds.Location, new Size(16, 16));
                    // An x offset of 18 puts the second icon right of the first: a 1 pixel inset,
                    // plus 16 pixels of width, plus a 1 pixel gap.
                    rectIc2.Offset(18, 1);
                    sbdevent.Graphics.DrawIcon(Ic2, rectIc2);
                }
            }
        }
	}
}
