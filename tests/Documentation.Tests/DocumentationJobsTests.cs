/*
 * Documentation turns a device's instance data, parameter descriptions and texts into
 * documentation XML, and into navigation documents handed to an external viewer. Each test builds
 * an Env from the test data folder and produces documentation either from an FDT function call id
 * or from a Generate method, then finds sections by their DocumentVariables group name. The print
 * tests set the viewer path to a folder holding a recording script and deserialize, as a
 * Navigation, the file the viewer was started with. Test parallelization is off for the whole
 * assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

public class DocumentationJobsTests
{
    /// <summary>
    /// The data folder beside the test binaries holds xml/Parameters_10061.xml, the language texts
    /// and the per-device-type files that Documentation loads through DtmContext.DtmPath.
    /// </summary>
    static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    /// <summary>
    /// The functionId selects which document GetDocumentation returns. In these tests 1 gives the
    /// offline document, 12 the online one, 9 the measured values, 6 the diagnosis and 5 the
    /// configuration.
    /// </summary>
    static string Call(int functionId) =>
        "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:FDTFunctionSchema.xml\"><FDTFunctionCall func:functionId=\"" + functionId + "\"/></FDT>";

    // The environment a DTM instance hands to Documentation: data set, parameter descriptions,
    // context (install folder = test data), texts and the device type info.
    class Env
    {
        /// <summary>
        /// Filled from the 10061 parameter file in the constructor and shared by every
        /// Documentation built from this Env.
        /// </summary>
        public Parameters Parameters;
        public InstanceVariables Data = new InstanceVariables();
        public DtmContext Context;
        public TextProvider Dictionary = new TextProvider(Path.Combine(DataDir, "language"));
        public VvoDeviceTypeInfo Info = new VvoDeviceTypeInfo { Name = "Test sensor", VendorName = "ZALVAREN", TypeDescriptorTextId = "" };

        public Env(string deviceTypeId, string tag, string viewerPath = "")
        {
            using (var reader = new StreamReader(Path.Combine(DataDir, "xml", "Parameters_10061.xml")))
                Parameters = (Parameters)new XmlSerializer(typeof(Parameters)).Deserialize(reader);
            // Every variable is Ascii and marked allDataLoaded. The tag becomes the first value,
            // and the remaining pairs feed the unit, password and device-type checks of the
            // offline test.
            foreach (var pair in new[] { new[] { "DeviceTag", tag }, new[] { "MinAdjustment", "0.5" }, new[] { "Password", "1234" },
                                         new[] { "FirmwareVersion", "100" }, new[] { "SubDeviceType", "10061" } })
            {
                var v = new InstanceVariable(pair[0], InstanceVariables.InstanceDataTypes.Ascii);
                v.ValueStr = pair[1];
                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                Data.Variables.Add(v);
            }
            // Three linearisation points, (0,0), (50,30) and (100,100). They appear as a table
            // only once LinearisationTypeSel selects a DTM curve.
            Data.Variables.Add(Array("LinTabX", "0", "50", "100"));
            Data.Variables.Add(Array("LinTabY", "0", "30", "100"));
            // Loads the texts for locale id 1033 (English), which the title assertions compare
            // against.
            Dictionary.LoadTextStorage(1033);
            // Built last. DtmPath makes install-folder lookups resolve into the test data, and
            // DeviceTypeId picks the per-type files. The test that passes an unknown id relies on
            // this.
            Context = new DtmContext { DtmPath = DataDir, DeviceTypeId = deviceTypeId, ViewerPath = viewerPath };
        }

        /// <summary>
        /// Makes an array with one element per value and sets the element ValueStr in order.
        /// </summary>
        static InstanceVariableArray Array(string id, params string[] values)
        {
            var array = new InstanceVariableArray(id, InstanceVariables.InstanceDataTypes.Ascii, values.Length);
            for (int i = 0; i < values.Length; i++)
                array.Variables[i].ValueStr = values[i];
            return array;
        }

        /// <summary>
        /// The full constructor uses a fresh Transactions object. It is where a device type without
        /// navigation data throws FileNotFoundException.
        /// </summary>
        public Documentation Offline() => new Documentation(Info, Data, Parameters, new Transactions(), Context, Dictionary);

        /// <summary>
        /// Holds only the environment, with no device type info and no transactions. Each Generate
        /// call then adds its own section, so a document contains only what the test generated.
        /// </summary>
        public Documentation Empty()
        {
            var documentation = new Documentation();
            documentation.SetEnv(Data, Parameters, Context, Dictionary);
            return documentation;
        }
    }

    static XmlDocument Xml(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc;
    }

    /// <summary>
    /// local-name() matches the element and its name attribute whatever namespace prefix the output
    /// uses. Returns null when no group has that name.
    /// </summary>
    static XmlElement Group(XmlDocument doc, string name) =>
        (XmlElement)doc.SelectSingleNode("//*[local-name()='DocumentVariables'][@*[local-name()='name']='" + name + "']");

    /// <summary>
    /// Four dynamic values, PV to QV. The measured-values section prints each as value, a space,
    /// then unit, for example "1.234 m".
    /// </summary>
    static XmlElement DynamicValues() => Xml("<DynValues><DynVal name=\"PV\" valueStrFm=\"1.234\" unitStr=\"m\"/><DynVal name=\"SV\" valueStrFm=\"2\" unitStr=\"bar\"/>"
        + "<DynVal name=\"TV\" valueStrFm=\"3\" unitStr=\"\"/><DynVal name=\"QV\" valueStrFm=\"4\" unitStr=\"\"/></DynValues>").DocumentElement;

    [Fact]
    public void OfflineDocumentationListsTheParametersAsThePagesGroupThem()
    {
        // Function id 1 produces the document titled "Offline parameterization".
        XmlDocument doc = Xml(new Env("10061", "Tank 1").Offline().GetDocumentation(Call(1)));

        Assert.Equal("Offline parameterization", doc.DocumentElement.GetAttribute("title"));
        string setup = Group(doc, "Setup").OuterXml;
        Assert.Contains("Tank 1", setup);
        Assert.Contains(0.5.ToString("F3") + " m", setup);   // no unit code: the Unit text
        Assert.Contains("****", setup);          // password format masks the value
        Assert.DoesNotContain("1234", setup);
    }

    [Fact]
    public void LinearisationPageListsTheTableOfTheSelectedDtmCurve()
    {
        var env = new Env("10061", "Tank 1");
        XmlElement lin = Group(Xml(env.Offline().GetDocumentation(Call(1))), "Linearisation");
        Assert.DoesNotContain(" | ", lin.OuterXml);         // no DTM curve selected (below 128): no table

        // Added to the same Env data, so the second Offline call sees it while everything else
        // stays unchanged.
        var selected = new InstanceVariable("LinearisationTypeSel", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "128" };
        env.Data.Variables.Add(selected);
        lin = Group(Xml(env.Offline().GetDocumentation(Call(1))), "Linearisation");
        // Rows number from 1, so the middle point (50,30) is row 2, with both values shown to one
        // decimal.
        Assert.Contains("2 | 50.0 | 30.0", lin.OuterXml);
        // Building the page also stores the curve image in the static SpecialPages.images
        // collection.
        Assert.NotNull(SpecialPages.images.GetItemByName("LinearizationCurve"));
    }

    [Fact]
    public void OnlineDocumentationCarriesTheOnlineTitle()
    {
        // The same Offline() construction yields the online title, so the title follows the
        // function id and not the constructor.
        XmlDocument doc = Xml(new Env("10061", "Tank 1").Offline().GetDocumentation(Call(12)));
        Assert.Equal("Online parameterization", doc.DocumentElement.GetAttribute("title"));
    }

    [Fact]
    public void MeasuredValuesComeFromTheDynamicValues()
    {
        var env = new Env("10061", "Tank 1");
        env.Context.FunctionNameSpace = "Modbus";
        Documentation documentation = env.Empty();
        documentation.GenerateMeasValuesDocumentation(DynamicValues(), env.Info);

        XmlElement measured = Group(Xml(documentation.GetDocumentation(Call(9))), "Measured values");
        Assert.Contains("1.234 m", measured.OuterXml);
        Assert.Contains("2 bar", measured.OuterXml);
    }

    [Fact]
    public void DiagnosisAndOverviewAreTheirOwnSections()
    {
        var env = new Env("10061", "Tank 1");
        Documentation diagnosis = env.Empty();
        diagnosis.GenerateDiagnosisDocumentation(null, env.Info, env.Data);
        Documentation overview = env.Empty();
        overview.GenerateConfigurationDocumentation(DynamicValues(), env.Info);

        Assert.NotNull(Group(Xml(diagnosis.GetDocumentation(Call(6))), "Diagnosis"));
        Assert.NotNull(Group(Xml(overview.GetDocumentation(Call(5))), "Configuration"));
    }

    [Fact]
    public void DeviceTypeWithoutNavigationDataThrows()
    {
        // Navigation_<id>.xml is missing: the tree cannot be built (DtmBo answers "" then).
        Assert.Throws<FileNotFoundException>(() => new Env("NoSuchType", "Tank 1").Offline());
    }

    // A viewer stand-in that records its arguments, as context.ViewerPath points at it.
    static string RecordingViewer()
    {
        // A new folder per call, so each test reads only its own args.txt.
        string dir = Path.Combine(Path.GetTempPath(), "viewer" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string exe = Path.Combine(dir, "ViewAndPrint.exe");
        // The script writes each argument it receives on its own line into args.txt beside itself.
        // chmod marks it executable so Process.Start can run it.
        File.WriteAllText(exe, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
        System.Diagnostics.Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
        return dir;
    }

    static string[] WaitForArgs(string viewerDir)
    {
        string file = Path.Combine(viewerDir, "args.txt");
        // Polls for up to 100 × 100 ms, that is 10 s. The extra sleep gives the script time to
        // finish writing, and ReadAllText throws if the file never appeared.
        for (int i = 0; i < 100 && !File.Exists(file); i++) System.Threading.Thread.Sleep(100);
        System.Threading.Thread.Sleep(100);
        // The trailing newline is trimmed so the last argument does not produce an empty extra
        // entry.
        return File.ReadAllText(file).TrimEnd('\n').Split('\n');
    }

    [Fact]
    public void PrintWritesTheNavigationDocumentAndStartsTheViewerWithIt()
    {
        string viewer = RecordingViewer();
        // StartViewer writes the navigation document and starts the viewer with its path as the
        // only argument.
        Assert.True(new Env("10061", "Print tank", viewer).Offline().StartViewer());
        string[] args = WaitForArgs(viewer);

        Assert.Single(args);
        Navigation nav;
        using (var reader = new StreamReader(args[0]))
            nav = (Navigation)new XmlSerializer(typeof(Navigation)).Deserialize(reader);
        // The Setup page sits under the Standardparameter page, and one of its entries starts with
        // the device tag.
        NavPage setup = nav.Items.GetItemByName("Standardparameter").ChildNavPages.GetItemByName("Setup");
        Assert.Contains(setup.Items.Cast<ElementResult>(), e => e.Value.StartsWith("Print tank"));
    }

    [Fact]
    public void TankPrintListsTheVolumesOfTheTankPoints()
    {
        string viewer = RecordingViewer();
        var env = new Env("10061", "Tank 1", viewer);
        // The Yp values act as percentages of the 5000 maximum volume. For example, the middle
        // point at 30 gives 30 / 100 × 5000 = 1500, which the table must list.
        var tank = new ZALVAREN.EddDtmSuite.Runtime.Tank.SimpleLinCurve { Xp = new[] { 0.0, 50.0, 100.0 }, Yp = new[] { 0.0, 30.0, 100.0 } };
        Documentation documentation = env.Empty();
        documentation.TankDefinition(tank, "l", "0.0", 5000.0, new PrintDetails());
        Assert.True(documentation.StartViewer());

        Navigation nav;
        using (var reader = new StreamReader(WaitForArgs(viewer)[0]))
            nav = (Navigation)new XmlSerializer(typeof(Navigation)).Deserialize(reader);
        ElementResult table = nav.Items.GetItemByName("TankDefinition").Items.GetItemByName("TankDefinition");
        // The third array column of the TankDefinition table holds the volumes, formatted with
        // "0.0" in the current culture.
        Assert.Equal(new[] { 0.0.ToString("0.0"), 1500.0.ToString("0.0"), 5000.0.ToString("0.0") },
            table.ArrayElements[2].Rows.Cast<ElementResult>().Select(r => r.Value).ToArray());
    }

    [Fact]
    public void PdfPrintHasTheViewerWriteThePdf()
    {
        // The viewer path is the test folder, which holds the built ViewAndPrint.exe.
        string pdf = Path.Combine(Path.GetTempPath(), "documentation-tests-" + Guid.NewGuid().ToString("N") + ".pdf");
        Assert.True(new Env("10061", "Tank 1", AppDomain.CurrentDomain.BaseDirectory).Offline().StartViewerAndSaveDocument(pdf));

        // Polls for up to 300 × 100 ms, that is 30 s, until the PDF exists with some content,
        // because the viewer writes it asynchronously.
        for (int i = 0; i < 300 && !(File.Exists(pdf) && new FileInfo(pdf).Length > 0); i++) System.Threading.Thread.Sleep(100);
        Assert.StartsWith("%PDF", File.ReadAllText(pdf).Substring(0, 4));
    }
}
