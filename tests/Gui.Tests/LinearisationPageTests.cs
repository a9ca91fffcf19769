/*
 * Opens the FMCW linearisation page on the data set from LinearisationAssistantTests.Arg, with
 * texts loaded from the installed language folder. It checks that an edit in the page's grid
 * reaches the LinTabY array. The page gets its values and the TestHost through InitPage, and the
 * host's Changes count shows that the page reported the write.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class LinearisationPageTests
    {
        // The FMCW table page shows the device's table (0/0, 50/30, 100/100); a linearised percent
        // typed into the first editor is written into LinTabY of the data set as changed.
        [Fact]
        public void EditedPointIsWrittenIntoTheDataSet()
        {
            DtmMethodArgument arg = LinearisationAssistantTests.Arg();
            InstanceVariableArray x = (InstanceVariableArray)arg.Variables.GetVariable("LinTabX"), y = (InstanceVariableArray)arg.Variables.GetVariable("LinTabY");
            // All 33 points are set: point 0 to 0/0, point 1 to 50/30 and every later point to
            // 100/100. For these values the grid below shows three rows.
            for (int i = 0; i < 33; i++)
            {
                x.Variables[i].ValueDbl = i == 0 ? 0 : i == 1 ? 50 : 100;
                y.Variables[i].ValueDbl = i == 0 ? 0 : i == 1 ? 30 : 100;
            }
            arg.Context.DtmPath = new VendorSpecifics.Installation("").InstallPath;
            var dictionary = new ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider(System.IO.Path.Combine(arg.Context.DtmPath, "language"));
            dictionary.LoadTextStorage(1033);
            TestHost host = new TestHost();
            LinearizationPageFmcw page = new LinearizationPageFmcw();
            using (Form form = new Form())
            {
                form.Controls.Add(page);
                form.Show();
                Assert.True(page.InitPage(arg.Context, new Parameters(), new Page { Name = "LinearisierungTabelleFmcw" }, host, arg.Variables, new ViewSettings(), 0, dictionary));
                // The grid is the only DataGridView inside the control named linTabEditor1,
                // searched through all nested children.
                DataGridView grid = page.Controls.Find("linTabEditor1", true).Single().Controls.OfType<DataGridView>().Single();
                Assert.Equal(3, grid.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
                // Row 1, column 1 holds the linearised percent of the 50 % point.
                Assert.Equal(30.0, double.Parse((string)grid.Rows[1].Cells[1].Value));

                grid.Rows[1].Cells[1].Value = "40";
            }
            // Checked after the form is disposed: point 1 now holds 40, point 2 is untouched, and
            // the host saw exactly one change.
            Assert.Equal(40.0, y.Variables[1].ValueDbl, 3);
            Assert.Equal(100.0, y.Variables[2].ValueDbl, 3);
            Assert.Equal(1, host.Changes);
        }
    }
}
