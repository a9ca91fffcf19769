/*
 * Runs a minimal two-step assistant in a shown form by clicking its forward and back buttons.
 * TwoStepNavigator defines the steps, Wizard installs that navigator when the control initializes,
 * and StepPage lets the test decide whether the current page validates. The Valid flag is static
 * and shared by every page instance, which relies on the assembly running its tests one after
 * another.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class AssistantTests
    {
        class StepPage : AssistentPageBase
        {
            /// <summary>
            /// Read by every StepPage the navigator creates; the test sets it before each click.
            /// </summary>
            public static bool Valid = true;
            public override bool ValidatePage() { return Valid; }
        }

        // Two steps: "first", then "second" which finishes the assistant.
        class TwoStepNavigator : AssiNavigator
        {
            public TwoStepNavigator() : base(null) { }
            protected override int MaxSteps { get { return 2; } }
            protected override AssiStep getFirstStep(object assiData) { return new AssiStep("first", 1, "StepPage"); }
            protected override AssiStep getNextStep(object assiData)
            {
                // Only step 1 has a successor; from any other step there is no next step. Step 2
                // is marked LastStep, so a forward click there finishes the assistant.
                if (CurrentStep.No != 1) return null;
                return new AssiStep("second", 2, "StepPage") { LastStep = true };
            }
            public override IPageInterface getPageControl() { return new StepPage(); }
        }

        class Wizard : Assistent2BaseControl
        {
            public AssiNavigator Navigator { get { return navigator; } }
            /// <summary>
            /// The block number is ignored. The navigator is created and initialized here, during
            /// Initialize, before any button is used.
            /// </summary>
            protected override bool addInitialization(int blockNo)
            {
                navigator = new TwoStepNavigator();
                navigator.Initialize(null);
                return true;
            }
        }

        /// <summary>
        /// Searches the control tree depth first for a Button with that name and returns null when
        /// none is found.
        /// </summary>
        static Button button(Control root, string name)
        {
            foreach (Control c in root.Controls)
            {
                if (c is Button && c.Name == name) return (Button)c;
                Button b = button(c, name);
                if (b != null) return b;
            }
            return null;
        }

        // The assistant steps forward and back through its pages and reports the edited data when
        // the last page is confirmed; a page that does not validate keeps the assistant where it is.
        [Fact]
        public void AssistantStepsThroughItsPages()
        {
            string dir = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GuiTestsLang")).FullName;
            InstanceVariables data = new InstanceVariables();
            using (Form form = new Form())
            {
                Wizard wizard = new Wizard();
                form.Controls.Add(wizard);
                // The form is shown because PerformClick has no effect on a control that cannot be
                // selected.
                form.Show();
                object result = null;
                wizard.OnAssistentFinished += (s, changed, res, download) => result = res;
                // The same data object is passed twice. The last assert shows that the assistant
                // hands back a different InstanceVariables, not this one.
                Assert.True(wizard.Initialize(new DtmContext(), new Parameters(), data, data, new ViewSettings(), 0,
                    new TextProvider(dir), "test", new Pages(), 29));
                Button fwd = button(wizard, "cmdFwd"), back = button(wizard, "cmdBack");
                Assert.False(back.Enabled);

                StepPage.Valid = false;
                fwd.PerformClick();
                Assert.Equal(1, wizard.Navigator.CurrentStep.No);

                StepPage.Valid = true;
                fwd.PerformClick();
                Assert.Equal("second", wizard.Navigator.CurrentStep.Name);
                Assert.True(back.Enabled);
                back.PerformClick();
                Assert.Equal("first", wizard.Navigator.CurrentStep.Name);

                // From step 1 again, one click reaches step 2 without finishing; the next click is
                // on the last step, so it finishes and raises OnAssistentFinished.
                fwd.PerformClick();
                Assert.Null(result);
                fwd.PerformClick();
                Assert.IsType<InstanceVariables>(result);
                Assert.NotSame(data, result);
            }
        }
    }
}
