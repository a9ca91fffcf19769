/*
 * Drives the print menu item of the P3 event overview page from start to finish. The viewer folder
 * is read through VendorSpecifics.Installation after being written to the registry. The page is
 * created and initialised as the main view does it, and a device history is injected before the
 * click. The recording script's single argument is then deserialized as a Navigation, and the same
 * file is loaded into ViewAndPrint's PrintPreview to prove the viewer accepts it. The test needs
 * write access to the local-machine registry and a shell to run the recording script.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

public class EventOverviewPrintTests
{
    static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    // The page's host (MainView in the program).
    class Host : IHostInterface
    {
        public void OnParameterChanged(bool treeUpdateRequired) { }
        public string DoActions(string actionType, string actionData) { return "0"; }
        public string DoActions(string actionType, string actionData, int blockNo) { return "0"; }
        public void OnMinimalSizeChanged() { }
        public bool StartCommJob(JobRequestData rd) { return false; }
        public InstanceVariables GetOnlineDeviceData() { return null; }
        public bool AssistantMode() { return false; }
        public int FdtAppId() { return 0; }
    }

    static InstanceVariable Ascii(string name, string value) =>
        new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = value };

    [Fact]
    public void PrintFromTheEventOverviewStartsTheViewerSetInTheRegistryWithADocumentViewAndPrintLoads()
    {
        // The viewer folder is the setting HKLM\Software\ZALVAREN\ZALVARENDTM2 "ViewerPath"; a
        // recorder named ViewAndPrint.exe stands there and writes its arguments.
        string viewer = Path.Combine(Path.GetTempPath(), "viewer" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(viewer);
        File.WriteAllText(Path.Combine(viewer, "ViewAndPrint.exe"), "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
        System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(viewer, "ViewAndPrint.exe") + "\"").WaitForExit();
        string key = @"Software\ZALVAREN\ZALVARENDTM2";
        string viewerPath;
        // CreateSubKey opens or creates the key. The value is read back through Installation and
        // deleted straight away, so only the captured viewerPath carries it into the test.
        using (var reg = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
        {
            reg.SetValue("ViewerPath", viewer);
            viewerPath = new VendorSpecifics.Installation("").ViewerPath;
            reg.DeleteValue("ViewerPath");
        }

        Parameters parameters;
        using (var reader = new StreamReader(Path.Combine(DataDir, "xml", "Parameters_10061.xml")))
            parameters = (Parameters)new XmlSerializer(typeof(Parameters)).Deserialize(reader);
        var dictionary = new TextProvider(Path.Combine(DataDir, "language"));
        dictionary.LoadTextStorage(1033);
        // The P3 namespace matches the page control being created.
        var context = new DtmContext { DtmPath = DataDir, DeviceTypeId = "10061", FunctionNameSpace = "P3", ViewerPath = viewerPath };
        var devData = new InstanceVariables(true);
        // EventHistory starts empty at InitPage. It is filled only afterwards, as a read from the
        // device would do.
        devData.Variables.Add(Ascii("EventHistory", ""));
        devData.Variables.Add(Ascii("Serialnumber", "12345678"));

        // The event overview as the main view creates it.
        var page = (EventOverviewPageP3)ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.MainView.GetPageControl("ErrorOverviewP3");
        page.InitPage(context, parameters, new Page { Name = "ErrorOverviewP3" }, new Host(), devData, new ViewSettings(), 0, dictionary);
        // A history read from the device meanwhile: one status event.
        var history = new EventHistory(1, 1, 0) { SerialNumber = "12345678", DeviceTag = "Tank 7" };
        history[0] = new EventHistoryStatusItem { EventId = 3, EventZalvarenCode = 17 };
        // The history is stored serialized in the variable, and the printed DeviceTag "Tank 7"
        // comes from it, because devData has no DeviceTag.
        devData.GetVariable("EventHistory").ValueStr = history.Serialize();
        ((MenuItem)typeof(EventOverviewPageP3).GetField("menuItemPrint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page)).PerformClick();

        string file = Path.Combine(viewer, "args.txt");
        for (int i = 0; i < 100 && !File.Exists(file); i++) System.Threading.Thread.Sleep(100);
        System.Threading.Thread.Sleep(100);
        // The viewer gets exactly one argument, the path of the navigation document, so the
        // trimmed file content is that path.
        string document = File.ReadAllText(file).TrimEnd('\n');
        Assert.True(File.Exists(document));

        Navigation nav;
        using (var reader = new StreamReader(document))
            nav = (Navigation)new XmlSerializer(typeof(Navigation)).Deserialize(reader);
        // The page's navigation entry is named "EventOverviewP3_" followed by a dictionary text.
        Assert.Contains(nav.Items.GetItemByName("EventOverviewP3_" + dictionary.Text("autor2_sId_264")).Items.Cast<ElementResult>(), e => e.Name.StartsWith("ErrorOverview"));
        Assert.Equal("Tank 7", nav.DeviceData.GetItemByName("DeviceTag").Value);

        var viewerForm = new ViewAndPrint.PrintPreview(document);
        // The private bDocumentLoaded flag, read through reflection, shows that PrintPreview
        // parsed the document in its constructor.
        Assert.True((bool)typeof(ViewAndPrint.PrintPreview).GetField("bDocumentLoaded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewerForm));
    }
}
