/*
 * Builds a tank with a flat top and bottom and hands it to the result page of the tank editor. The
 * page is expected to fill a single ListView with one row per point of the tank's linearisation.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace Tank.Tests
{
    public class TankEditorTests
    {
        // The result page calculates the tank it is given and lists its linearisation row by row.
        [Fact]
        public void ResultPageListsTheLinearisationOfTheEditedTank()
        {
            TankDefinitionLy tank = new TankDefinitionLy();
            tank.InnerDia = 2000;
            tank.CentralHeight = 3000;
            tank.top = new TankEndFlat();
            tank.bottom = new TankEndFlat();
            TankEditResult page = new TankEditResult();
            // Initialize alone is enough for the page to calculate the tank and fill its list; no
            // other call is made before the list is read.
            page.Initialize(tank, new AssiStep("result", 1, "TankEditResult"), "", new TextProvider(""));

            ListView view = page.Controls.OfType<ListView>().Single();
            Assert.Equal(tank.Np, view.Items.Count);
            // Column 2 of each row shows Yp with three decimals, checked here on row 16.
            Assert.Equal(string.Format("{0:0.000}", tank.Yp[16]), view.Items[16].SubItems[2].Text);
            // GetData returns the same tank instance, not a copy.
            Assert.Same(tank, page.GetData());
        }
    }
}
