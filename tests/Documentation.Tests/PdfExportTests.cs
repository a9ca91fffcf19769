/*
 * Follows the documentation export of the FMCW setup assistant's last page up to a PDF written by
 * the real ViewAndPrint viewer. The viewer folder is set in the registry and read back through
 * VendorSpecifics.Installation. The device data, descriptions and texts are wrapped in a
 * DtmMethodArgument, and the navigator and additional page are initialised from it. The test then
 * feeds the page the result of the device-curves upload, which builds the document and hands it to
 * the viewer for saving.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

public class PdfExportTests
{
    static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    static InstanceVariable Var(string name, string value) =>
        new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = value, Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded };

    [Fact]
    public void DocumentationFromTheFmcwAssistantIsSavedAsPdfByViewAndPrint()
    {
        // The viewer setting points at the folder of the built ViewAndPrint.exe, copied beside the tests.
        string viewer = AppDomain.CurrentDomain.BaseDirectory;
        // The value is written, read through Installation and removed at once. Only viewerPath
        // keeps it.
        string key = @"Software\ZALVAREN\ZALVARENDTM2", viewerPath;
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
        // FunctionNameSpace P3 and PrivateDialogEnabled are set before the argument is built,
        // because the navigator and page read them from this context.
        var context = new DtmContext { DtmPath = DataDir, DeviceTypeId = "10061", FunctionNameSpace = "P3", ViewerPath = viewerPath, PrivateDialogEnabled = true };
        var data = new InstanceVariables(true);
        foreach (var pair in new[] { new[] { "DeviceName", "FMCW" }, new[] { "Serialnumber", "12345678" }, new[] { "DeviceTag", "Tank 7" }, new[] { "Pin", "0" } })
            data.Variables.Add(Var(pair[0], pair[1]));
        var arg = new DtmMethodArgument(data, context, dictionary, 0, parameters);

        // The assistant's last page, as the FMCW navigator creates it.
        var nav = new SetupAssiNavigatorFmcw(arg, "SetupAssistent");
        nav.Initialize(arg);
        var page = new AdditionalPageFmcw();
        page.InitPage(arg, new ViewSettings(), new AssiStep("additional", 4, ""), nav);

        // The documentation button's save dialog gives the PDF path; the upload it starts ends
        // with the device curves, whose result builds the document.
        string pdf = Path.Combine(Path.GetTempPath(), "setup" + Guid.NewGuid().ToString("N") + ".pdf");
        // Setting the private exportDocumentPath takes the place of the save dialog, so no dialog
        // appears.
        typeof(AdditionalPageFmcw).GetField("exportDocumentPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, pdf);
        // A successful deviceCurves result is the upload's last step. The page returns "1" and
        // starts building and exporting the document.
        Assert.Equal("1", page.CallbackMessage("", new CommServiceResult { JobType = CommJob.JobTypes.deviceCurves.ToString(), Success = 1 }));

        // Polls for up to 600 × 100 ms, that is 60 s, for a non-empty file. The extra 500 ms lets
        // the viewer finish writing before the file is opened.
        for (int i = 0; i < 600 && !(File.Exists(pdf) && new FileInfo(pdf).Length > 0); i++) System.Threading.Thread.Sleep(100);
        System.Threading.Thread.Sleep(500);
        byte[] head = new byte[4];
        // Only the first four bytes are read and compared, as ASCII, with the PDF header.
        using (var stream = File.OpenRead(pdf))
            stream.Read(head, 0, 4);
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(head));
        File.Delete(pdf);
    }
}
