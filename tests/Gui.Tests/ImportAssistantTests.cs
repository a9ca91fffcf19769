/*
 * Drives the import assistant in a test form and returns what it delivers when it finishes. A
 * Wizard subclass builds an ImportAssiNavigator during initialization, and runImport then clicks
 * through the pages. Meanwhile a WinForms timer answers each modal dialog the pages open, and it
 * records every dialog other than the file dialog. The result is taken from OnAssistentFinished
 * and stays null if the assistant never finishes, which is how the refusal test sees that nothing
 * was imported.
 */
using System.Collections.Generic;
using System.IO;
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
    // The import assistant as MainView opens it for "StartImportAssistent": kind of import, data
    // file (answered in the file dialog), final step; the file's data lands in the data set.
    public class ImportAssistantTests
    {
        // The navigator made the way GenericAssistent makes it.
        class Wizard : Assistent2BaseControl
        {
            public AssiNavigator Navigator { get { return navigator; } }
            protected override bool addInitialization(int blockNo)
            {
                // The navigator gets an argument carrying the blockNo passed in, while Initialize
                // below always gets block 0.
                navigator = new ImportAssiNavigator(new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList), assistentType);
                navigator.Initialize(new DtmMethodArgument(deviceData, context, dictionary, 0, paramList));
                return true;
            }
        }

        /// <summary>
        /// SubDeviceType is what separates the two tests: 40061 matches the context's DeviceTypeId,
        /// while 50061 makes the file one of another device type.
        /// </summary>
        static InstanceVariables dataSet(string subDeviceType, string tag, int damping)
        {
            InstanceVariables data = new InstanceVariables();
            data.Variables.Add(new InstanceVariable("SubDeviceType", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = subDeviceType });
            data.Variables.Add(new InstanceVariable("DeviceTag", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = tag });
            data.Variables.Add(new InstanceVariable("Damping", InstanceVariables.InstanceDataTypes.Int) { ValueInt = damping });
            return data;
        }

        static Control find(Control root, string name)
        {
            // A recursive search, so nested page controls are found. Indexing [0] throws
            // IndexOutOfRangeException when no control has that name.
            return root.Controls.Find(name, true)[0];
        }

        // Answers the modal dialogs the pages open: the file dialog gets the file name and Open,
        // a message box is noted and closed.
        static Timer answerDialogs(string file, List<string> messages)
        {
            Timer timer = new Timer { Interval = 100 };
            // Ticks run on the UI thread, so they still fire while a modal dialog runs its own
            // message loop inside PerformClick.
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    // Only the first modal form is handled per tick, so stacked dialogs are
                    // answered one tick apart.
                    if (!f.Modal) continue;
                    if (f.Text == "Open")
                        Views.AnswerFileDialog(f, file, "Open");
                    else
                    {
                        // The form's type name is noted so a test can count how many messages were
                        // shown.
                        messages.Add(f.GetType().Name);
                        f.DialogResult = DialogResult.OK;
                    }
                    return;
                }
            };
            timer.Start();
            return timer;
        }

        static object runImport(string file, List<string> messages, out AssiNavigator navigator)
        {
            // CreateDirectory returns the existing folder if it is already there, so repeated runs
            // reuse it.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GuiTestsLang")).FullName;
            DtmContext context = new DtmContext { DeviceTypeId = "40061", FunctionNameSpace = "plics", ExportFileExtension = "dtm2" };
            // Without this, the file page would not be allowed to open its file dialog.
            context.PrivateDialogEnabled = true;
            object result = null;
            using (Form form = new Form())
            using (Timer timer = answerDialogs(file, messages))
            {
                Wizard wizard = new Wizard { Dock = DockStyle.Fill };
                form.Controls.Add(wizard);
                form.Show();
                wizard.OnAssistentFinished += (s, changed, res, download) => result = res;
                // The same object goes in as both data sets.
                InstanceVariables data = dataSet("40061", "TANK1", 1);
                Assert.True(wizard.Initialize(context, new Parameters(), data, data, new ViewSettings(), 0,
                    new TextProvider(dir), "StartImportAssistent", new Pages(), 0));
                navigator = wizard.Navigator;
                Button fwd = (Button)find(wizard, "cmdFwd");

                ((RadioButton)find(wizard, "radioButtonSel1")).Checked = true;		// restore the device's data
                fwd.PerformClick();
                ((Button)find(wizard, "buttonOpen")).PerformClick();
                fwd.PerformClick();
                // On a refused file the navigator stays on the "file" step, so this extra click,
                // which finishes the assistant, is skipped and the result stays null.
                if (navigator.CurrentStep.Name == "final")
                    fwd.PerformClick();
                // The timer is stopped before the form closes, so no tick acts on a closing
                // window.
                timer.Stop();
            }
            return result;
        }

        // A data file written the way the DTM exports its data set is taken into the data set.
        [Fact]
        public void ImportTakesTheFilesDataIntoTheDataSet()
        {
            string file = Path.Combine(Path.GetTempPath(), "import_backup.dtm2");
            File.WriteAllText(file, dataSet("40061", "TANK2", 5).Serialize());
            List<string> messages = new List<string>();
            AssiNavigator navigator;
            InstanceVariables result = runImport(file, messages, out navigator) as InstanceVariables;

            // The navigator keeps the name the timer typed into the file dialog.
            Assert.Equal(file, ((ImportAssiNavigator)navigator).ImportFileName);
            Assert.NotNull(result);
            Assert.Equal(5, result.GetVariable("Damping").ValueInt);
            Assert.Equal("TANK2", result.GetVariable("DeviceTag").ValueStr);
            Assert.Empty(messages);
        }

        // A file of another device type is refused: the assistant stays on the file page with a
        // message and nothing is imported.
        [Fact]
        public void FileOfAnotherDeviceTypeIsRefused()
        {
            string file = Path.Combine(Path.GetTempPath(), "import_other.dtm2");
            File.WriteAllText(file, dataSet("50061", "TANK2", 5).Serialize());
            List<string> messages = new List<string>();
            AssiNavigator navigator;
            object result = runImport(file, messages, out navigator);

            Assert.Null(result);
            Assert.Equal("file", navigator.CurrentStep.Name);
            // Exactly one dialog, the refusal message, is expected; the file dialog is not
            // counted.
            Assert.Single(messages);
        }
    }
}
