/*
 * Builds report documents, opens them in the two print previews and checks the texts of the
 * rendered document. WriteDocument serialises a Navigation with device data, a parameter page and
 * a two-column table to a temporary XML file. PrintPreview reads that file with "/save" and a PDF
 * path, and Texts walks the render tree to collect every string. SilPrintPreview reads a
 * verification file and is driven through its private ShowDocumentation while the registry's Path
 * points at the test installation. The remaining tests round-trip a picture through XML and trim
 * an AppData list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using C1.C1Preview;
using Microsoft.Win32;
using SilPrinter;
using ViewAndPrint;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;

public class PrintingTests
{
    /// <summary>
    /// The data folder next to the test binaries holds the install folder with its languages and
    /// the verification file.
    /// </summary>
    static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    /// <summary>
    /// Reads a private field; here it is always the preview form's print document.
    /// </summary>
    static T Private<T>(object o, string field) =>
        (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    // Every text the document's render objects hold.
    static List<string> Texts(RenderObject ro, List<string> texts = null)
    {
        // The first call creates the list and recursive calls pass it on, so all texts land in one
        // list in tree order.
        texts = texts ?? new List<string>();
        if (ro is RenderText text) texts.Add(text.Text);
        if (ro is RenderArea area) foreach (var child in area.Children) Texts(child, texts);
        // Tables are read row by row and cell by cell. A cell can hold both a text and its own
        // render object, and both are collected.
        if (ro is RenderTable table)
            for (int r = 0; r < table.Rows.Count; r++)
                for (int c = 0; c < table.Cols.Count; c++)
                {
                    if (table.Cells[r, c].Text != null) texts.Add(table.Cells[r, c].Text);
                    if (table.Cells[r, c].RenderObject != null) Texts(table.Cells[r, c].RenderObject, texts);
                }
        return texts;
    }

    // A Navigation document with two sections: parameters, and a table with two columns.
    static string WriteDocument(string fileName, Action<Navigation> change = null)
    {
        var nav = new Navigation();
        // The dictionary path points into the data folder's install languages; this entry and
        // LanguageId are not visible.
        nav.DeviceData.Add(new ElementResult("DictionaryPath", "", Path.Combine(DataDir, "install", "language")) { Visible = false });
        nav.DeviceData.Add(new ElementResult("LanguageId", "", "1033") { Visible = false });
        nav.DeviceData.Add(new ElementResult("DeviceTag", "Tag", "Tank 1"));
        var setup = new NavPage { Name = "Setup", Text = "Setup" };
        setup.Items.Add(new ElementResult("MinAdjustment", "Min. adjustment", "0.500 m"));
        var lin = new NavPage { Name = "Linearisation", Text = "Linearisation" };
        var level = new ArrayColumn("Level", "Level");
        level.Rows.Add(new ElementResult("r0", "", "0.0 %"));
        level.Rows.Add(new ElementResult("r1", "", "100.0 %"));
        var volume = new ArrayColumn("Volume", "Volume");
        volume.Rows.Add(new ElementResult("r0", "", "0 l"));
        volume.Rows.Add(new ElementResult("r1", "", "5000 l"));
        // The table item's own value is empty; its data sits in the columns, each column holding
        // one row per table line.
        var table = new ElementResult("LinTable", "Linearisation table", "") { ArrayElements = new ElementArrayResultCollection() };
        table.ArrayElements.Add(level);
        table.ArrayElements.Add(volume);
        lin.Items.Add(table);
        nav.Items.Add(setup);
        nav.Items.Add(lin);
        // The optional change runs on the finished Navigation just before it is written.
        change?.Invoke(nav);
        string path = Path.Combine(Path.GetTempPath(), fileName);
        // The writer is closed before the path is returned, so the preview reads a complete file.
        using (var writer = new StreamWriter(path))
            new XmlSerializer(typeof(Navigation)).Serialize(writer, nav);
        return path;
    }

    [Fact]
    public void ViewAndPrint_BuildsBothSectionsWithTheirRows_AndDeletesTheTempInput()
    {
        string doc = WriteDocument("PrintingDocument99.xml");
        // The constructor builds the document at once; with "/save" and a path, it also writes the
        // PDF.
        var form = new PrintPreview(doc, "/save", Path.Combine(Path.GetTempPath(), "printing-tests-1.pdf"));

        var printDocument = Private<C1PrintDocument>(form, "c1PrintDocument1");
        var texts = Texts(printDocument.Body);
        Assert.Contains("2 Setup", texts);
        Assert.Contains("0.500 m", texts);
        Assert.Contains("3 Linearisation", texts);
        Assert.Contains("100.0 %", texts);
        Assert.Contains("5000 l", texts);
        Assert.True(printDocument.PageCount >= 1);
        // Once the constructor has returned, the input XML no longer exists.
        Assert.False(File.Exists(doc));
    }

    // A cover text but neither a dictionary path nor a contents title: the sections are still built.
    [Fact]
    public void ViewAndPrint_CoverWithoutDictionary_KeepsTheSections()
    {
        string doc = WriteDocument("printing-tests-3.xml", nav =>
        {
            // All device data is dropped and only a hidden Cover entry remains, so the preview
            // gets no dictionary path and no language id.
            nav.DeviceData.Clear();
            nav.DeviceData.Add(new ElementResult("Cover", "", "Cover page") { Visible = false });
        });
        var form = new PrintPreview(doc, "/save", Path.Combine(Path.GetTempPath(), "printing-tests-3.pdf"));

        var texts = Texts(Private<C1PrintDocument>(form, "c1PrintDocument1").Body);
        Assert.Contains("0.500 m", texts);
    }

    [Fact]
    public void ViewAndPrint_Save_WritesPdf()
    {
        string pdf = Path.Combine(Path.GetTempPath(), "printing-tests-2.pdf");
        // The file is deleted first, so the check below cannot pass on an old file.
        File.Delete(pdf);
        // The switch is written "/SAVE" in capitals, and the PDF is still written.
        new PrintPreview(WriteDocument("printing-tests-2.xml"), "/SAVE", pdf);

        var head = new byte[4];
        using (var f = File.OpenRead(pdf)) f.Read(head, 0, 4);
        // A PDF file starts with the bytes %PDF.
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(head));
    }

    [Fact]
    public void Picture_SurvivesTheDocumentsXmlForm()
    {
        var nav = new Navigation();
        // The bitmap is 7 by 5 pixels; only its size is compared after the round trip.
        nav.Pictures.Add(new Picture(new Bitmap(7, 5)) { Name = "DeviceBmp", Text = "device.png" });
        var text = new StringWriter();
        new XmlSerializer(typeof(Navigation)).Serialize(text, nav);

        var read = (Navigation)new XmlSerializer(typeof(Navigation)).Deserialize(new StringReader(text.ToString()));
        Assert.Equal(new Size(7, 5), read.Pictures.GetItemByName("DeviceBmp").GetPicture().Size);
    }

    [Fact]
    public void AppData_Trim_KeepsFirstEntryWithTheLastValue()
    {
        var appData = new AppData();
        // "A" appears twice. After trim, the first entry keeps its place but takes the last value,
        // False.
        appData.ItemsOnPage.AddRange(new[] { "A", "B", "A" });
        appData.ValueOfItems.AddRange(new[] { "True", "False", "False" });
        appData.trim();
        Assert.Equal(new[] { "A", "B" }, new List<string>(Cast(appData.ItemsOnPage)));
        Assert.False(appData.valueOfItemItem("A"));
    }

    /// <summary>
    /// Turns the StringCollection into an IEnumerable&lt;string&gt; for the List constructor.
    /// </summary>
    static IEnumerable<string> Cast(System.Collections.Specialized.StringCollection c) { foreach (var s in c) yield return s; }

    [Fact]
    public void SilReport_HoldsSafeAndNonSilParameters_AndSkipsEmptyEntries()
    {
        // Path is pointed at the test installation for this test only. The old value is put back
        // afterwards, or removed if there was none.
        var key = Registry.LocalMachine.CreateSubKey(@"Software\ZALVAREN\ZALVARENDTM2");
        object oldPath = key.GetValue("Path");
        key.SetValue("Path", Path.Combine(DataDir, "install"));
        try
        {
            var form = new SilPrintPreview(Path.Combine(DataDir, "verification.xml"));
            // ShowDocumentation is private and is invoked by reflection; the document is read only
            // after it has run.
            typeof(SilPrintPreview).GetMethod("ShowDocumentation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);

            var printDocument = Private<C1PrintDocument>(form, "c1PrintDocument1");
            var texts = Texts(printDocument.Body);
            Assert.Contains("On-site verification", texts);
            Assert.Contains("Min. adjustment", texts);
            Assert.Contains("2 s", texts);
            Assert.Contains("Software version", texts);
            Assert.Contains("1.2.0", texts);
            // the empty entry gets no row: "End of list" follows "Damping" directly
            Assert.Equal(texts.IndexOf("2 s") + 3, texts.IndexOf("End of list"));
        }
        finally
        {
            if (oldPath == null) key.DeleteValue("Path");
            else key.SetValue("Path", oldPath);
            key.Close();
        }
    }

    [Fact]
    public void SilReport_KeepsEntriesAfterAComment()
    {
        string file = Path.Combine(Path.GetTempPath(), "printing-tests-comment.xml");
        // Comments are inserted before the empty entry and before the software version entry. The
        // entries after them must still be read.
        File.WriteAllText(file, File.ReadAllText(Path.Combine(DataDir, "verification.xml"))
            .Replace("<Param ParamId=\"\"", "<!-- note --><Param ParamId=\"\"")
            .Replace("<Param ParamId=\"Software", "<!-- note --><Param ParamId=\"Software"));
        var key = Registry.LocalMachine.CreateSubKey(@"Software\ZALVAREN\ZALVARENDTM2");
        object oldPath = key.GetValue("Path");
        key.SetValue("Path", Path.Combine(DataDir, "install"));
        try
        {
            var form = new SilPrintPreview(file);
            typeof(SilPrintPreview).GetMethod("ShowDocumentation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);

            var texts = Texts(Private<C1PrintDocument>(form, "c1PrintDocument1").Body);
            Assert.Contains("2 s", texts);
            Assert.Contains("1.2.0", texts);
        }
        finally
        {
            if (oldPath == null) key.DeleteValue("Path");
            else key.SetValue("Path", oldPath);
            key.Close();
            // The changed copy is deleted only after the registry has been restored.
            File.Delete(file);
        }
    }
}
