/*
 * Builds a PinInput with an empty language folder, then finds its text box and OK button inside
 * the first child panel. It checks when OK is enabled and what PinInputAction receives.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.sgControls;

namespace Gui.Tests
{
    public class PinInputTests
    {
        // The PIN the user types goes to the locking job once it has four digits; a shorter
        // entry keeps OK disabled.
        [Fact]
        public void FourDigitPinIsPassedOn()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GuiTestsLang")).FullName;
            GuiBase.PinInput pinInput = new GuiBase.PinInput();
            pinInput.Initialize(new TextProvider(dir), new DtmContext(), 1234);
            string sent = null;
            // sent stays null unless clicking OK fires the action.
            pinInput.PinInputAction += pin => sent = pin;

            Control panel = pinInput.Controls[0];
            TextBox entry = panel.Controls.OfType<sgTextBox>().Single().Controls.OfType<TextBox>().Single();
            Button ok = panel.Controls.OfType<Button>().Single(b => b.Name == "btOk");

            entry.Text = "12";
            Assert.False(ok.Enabled);

            entry.Text = "0042";
            Assert.True(ok.Enabled);
            ok.PerformClick();
            // The digits 0042 arrive as 42, with the leading zeros gone.
            Assert.Equal("42", sent);
        }
    }
}
