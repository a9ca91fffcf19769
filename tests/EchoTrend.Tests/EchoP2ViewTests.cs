/*
 * Tests the P2 echo curve view, the echo data table and the false signal edit page. It drives each
 * page through InitPage with the shared context, dictionary, instance data and host, then checks
 * private controls and data by reflection, so renaming those fields breaks the tests. xUnit makes
 * a new class instance for each test, so a change to these fields, such as the P3 platform in the
 * last test, stays within that test. Curves and echo lists reach the pages as a deviceCurves job
 * result given to EchoManager.ServiceCallback.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace EchoTrend.Tests
{
    /// <summary>The P2 echo curve view, the echo data table and the false signal page.</summary>
    public class EchoP2ViewTests
    {
        /// <summary>
        /// The P2 platform decides which false signal format the edit page reads, and the last test
        /// switches it to P3.
        /// </summary>
        private readonly DtmContext context = new DtmContext { Plattform = "P2" };
        /// <summary>
        /// The texts come from the language folder of the installation for an empty ProgId. The
        /// constructor loads language 1033 before any test runs.
        /// </summary>
        private readonly TextProvider dictionary = new TextProvider(System.IO.Path.Combine(new VendorSpecifics.Installation("").InstallPath, "language"));
        private readonly InstanceVariables devData = new InstanceVariables(true);
        /// <summary>
        /// The host answers with Result "0", and its Changed count shows whether a page reported an
        /// edit.
        /// </summary>
        private readonly TestHost host = new TestHost { Result = "0" };

        public EchoP2ViewTests()
        {
            dictionary.LoadTextStorage(1033);
        }

        /// <summary>
        /// These points are used both as the curve data that is sent and as the data the view is
        /// expected to show.
        /// </summary>
        private static readonly short[] curvePoints = { 5, 12, 40, 95, 30, 8 };

        /// <summary>An echo list with the echo at 3.25 m (item values in cm).</summary>
        private static EchodatenType Echoes()
        {
            EchodatenType echoes = new EchodatenType();
            echoes.EdTyp = EchodatenType.EchodatenTypen.EtEchos;
            echoes.Status = EchodatenType.CurveStates.valid;
            echoes.AnzahlEchos = 1;
            // The table shows OrtKorr 325 as 3.25 and Nutz 875 as 87.5 when DeviceUnit is 45, as
            // the table test sets it.
            echoes.EchoDatenEK = new EchoDataElement[] { new EchoDataElement { IdNr = 7, OrtKorr = 325, AmpNorm = 42, Laenge = 20, Nutz = 875 } };
            return echoes;
        }

        /// <summary>The result of the echo curve job (CommJobEchoP2) as the manager receives it.</summary>
        private static CommServiceResult EchoCurveJobResult()
        {
            EchoKurveData curve = new EchoKurveData(EchoKurveData.CurveTypes.echokurve);
            curve.Status = EchoKurveData.CurveStates.valid;
            curve.Abtastrate = 0.5;
            curve.BereichseingrenzungEnd = 3;
            curve.CurveData = curvePoints;
            EchoShot shot = new EchoShot();
            shot.DateValue = 45000.5;
            // Each item holds its data in serialised form, and the whole shot travels as XML in
            // SpecificData, as the real job result does.
            shot.Items[(int)EchoShot.EchoShotItems.Echokurve] = new EchoShotItem(EchoShot.EchoShotItems.Echokurve, curve.Serialize());
            shot.Items[(int)EchoShot.EchoShotItems.Echos] = new EchoShotItem(EchoShot.EchoShotItems.Echos, Echoes().Serialize());
            shot.Items[(int)EchoShot.EchoShotItems.MB_Ende] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, "3");
            return new CommServiceResult
            {
                JobType = CommJob.JobTypes.deviceCurves.ToString(),
                Success = (int)CommServiceResult.Results.Success,
                SpecificData = shot.SerializeXml()
            };
        }

        private bool Init(SpecialPage page)
        {
            // All pages share the same context, instance data, host and dictionary, so whatever
            // one page writes to devData is what the test reads back.
            return page.InitPage(context, new Parameters(), new Page(), host, devData, new ViewSettings(), 0, dictionary);
        }

        [Fact]
        public void P2EchoCurveFromTheDeviceIsShownInTheCurveView()
        {
            EchoManager manager = new EchoManager(devData, context, dictionary, "");
            echoPage page = new echoPage();
            Assert.True(Init(page));
            // The test lays out the page and hands it the manager before any curve arrives, and
            // only then delivers the job result.
            page.PerformLayout();
            page.InitializeEchoData(manager);

            Assert.True(manager.ServiceCallback("", EchoCurveJobResult()));

            // The curve is reached by reflection through echoPage.curveP2, then CurveView.ecv,
            // then EchoCurveViewer.echoCurveEk.
            CurveView view = (CurveView)typeof(echoPage).GetField("curveP2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            // the echo curve the view's curve viewer draws
            object viewer = typeof(CurveView).GetField("ecv", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            EchoKurveData shown = (EchoKurveData)typeof(EchoCurveViewer).GetField("echoCurveEk", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
            Assert.Equal(curvePoints, shown.CurveData);
            // and draws it by default: the echo curve's red line is in the view's picture
            System.Drawing.Bitmap picture = (System.Drawing.Bitmap)typeof(CurveView).GetField("img", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            bool red = false;
            // The test looks for a pixel that exactly matches Color.Red, so an antialiased or
            // tinted line would not count.
            for (int x = 0; x < picture.Width && !red; x++)
                for (int y = 0; y < picture.Height && !red; y++)
                    red = picture.GetPixel(x, y).ToArgb() == System.Drawing.Color.Red.ToArgb();
            Assert.True(red);
        }

        // Online parameterisation of the P2 type with its example bus: the echo curve page of its tree shows the
        // bus's echo curve (13 points, the echo at 1.5 m).
        [Fact]
        public void P2EchoCurveFromTheBusIsShownOnTheEchoPage()
        {
            Frame frame = new Frame();
            // EchoP3ViewTests.EchoCurvePage builds the echo curve page for device type 10061 with
            // the example bus file. The page's form is disposed at the end of the using block.
            Panel page = EchoP3ViewTests.EchoCurvePage(frame, "10061", "plics10061.xml");
            using (Form form = page.FindForm())
            {
                Func<EchoKurveData> shown = () => EchoP3ViewTests.Field<EchoKurveData>(EchoP3ViewTests.Field<EchoCurveViewer>(EchoP3ViewTests.Field<CurveView>(page.Controls[0], "curveP2"), "ecv"), "echoCurveEk");
                // The curve arrives asynchronously, so the test waits up to 30000 ms, and if it
                // times out the failure message lists the frame's events.
                Assert.True(Frame.WaitFor(() => shown() != null, 30000), string.Join("\n", frame.Events));
                Assert.Equal(new short[] { 10, 12, 15, 20, 35, 70, 95, 60, 30, 18, 14, 12, 10 }, shown().CurveData);
                // where it can be seen: the chart and its x axis lie inside the view, the axis is labelled over the
                // shown range (0..30 m), and the curve peaks (its topmost red pixel) at the echo, 1.5 of 30 m
                CurveView view = EchoP3ViewTests.Field<CurveView>(page.Controls[0], "curveP2");
                foreach (string panel in new[] { "panelBitmap", "panelX" })
                    Assert.True(view.ClientRectangle.Contains(EchoP3ViewTests.Field<Control>(view, panel).Bounds), panel);
                AxisStep[] labels = EchoP3ViewTests.Field<AxisStep[]>(EchoP3ViewTests.Field<XAxis>(EchoP3ViewTests.Field<EchoCurveViewer>(view, "ecv"), "xax"), "steps");
                Assert.Equal(new[] { "0", "30" }, new[] { labels[0].text, labels[labels.Length - 1].text });
                System.Drawing.Bitmap img = EchoP3ViewTests.Field<System.Drawing.Bitmap>(view, "img");
                int i = 0;
                while (img.GetPixel(i % img.Width, i / img.Width).ToArgb() != System.Drawing.Color.Red.ToArgb()) i++;
                Assert.InRange(i % img.Width * 30.0 / img.Width, 1.3, 1.7);
                form.Close();
            }
            // Each DTM the frame started is told to prepare its release after the form closes.
            foreach (IDtm dtm in frame.Dtms.Values) dtm.PrepareToRelease();
        }

        [Fact]
        public void EchoDataTableShowsTheEchoesOfTheCurve()
        {
            devData.Variables.Add(new InstanceVariable("DeviceUnit", InstanceVariables.InstanceDataTypes.Int) { ValueInt = 45 });
            EchoManager manager = new EchoManager(devData, context, dictionary, "");
            // Unlike the curve view test, the result is delivered before the page exists, so the
            // table is filled from data the manager already holds.
            manager.ServiceCallback("", EchoCurveJobResult());
            EchoDataPage page = new EchoDataPage();
            Assert.True(Init(page));

            page.InitializeEchoData(manager);

            // The table is the first child control of the echoTable1 control.
            ListView table = (ListView)((Control)typeof(EchoDataPage).GetField("echoTable1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page)).Controls[0];
            Assert.Single(table.Items);
            Assert.Equal("7", table.Items[0].SubItems[0].Text);
            Assert.Equal(3.25.ToString("0.00"), table.Items[0].SubItems[1].Text);
            Assert.Equal(87.5.ToString("0.0"), table.Items[0].SubItems[4].Text);
        }

        private DataTable FalseSignalTable()
        {
            EchodatenType falseSignal = new EchodatenType();
            falseSignal.EdTyp = EchodatenType.EchodatenTypen.EtStoerechos;
            falseSignal.Status = EchodatenType.CurveStates.valid;
            falseSignal.AnzahlEchos = 2;
            falseSignal.EchoDatenSE = new StoerEchoDataElement[]
            {
                new StoerEchoDataElement { IdNr = 1, Anfang = 100, Ende = 150, Amp = 30 },
                new StoerEchoDataElement { IdNr = 2, Anfang = 400, Ende = 480, Amp = 12 }
            };
            return FalseSignalTable(falseSignal.Serialize());
        }

        private DataTable FalseSignalTable(string falseSignal)
        {
            // The page reads the curve from the FalseSignal variable during InitPage, so the
            // variable must be added first.
            devData.Variables.Add(new InstanceVariable("FalseSignal", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = falseSignal });
            stoersignalEditPage page = new stoersignalEditPage();
            Assert.True(Init(page));

            // The grid's DataSource is the table the page watches, so edits made to it in a test
            // go straight into FalseSignal.
            return (DataTable)((DataGrid)typeof(stoersignalEditPage).GetField("dataGrid1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page)).DataSource;
        }

        [Fact]
        public void FalseSignalPageReadsTheCurveAndWritesTheEditedOneBack()
        {
            DataTable table = FalseSignalTable();
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(4.0, (double)table.Rows[1]["Start"]);
            Assert.Equal(4.8, (double)table.Rows[1]["End"]);

            // A single cell edit rewrites the whole curve: the other values are kept, and the
            // host's Changed count goes up.
            table.Rows[1]["Amp"] = 20.0;

            EchodatenType written = EchodatenType.DeSerialize(devData.Variables["FalseSignal"].ValueStr);
            Assert.Equal(2, written.AnzahlEchos);
            Assert.Equal(20, written.EchoDatenSE[1].Amp);
            Assert.Equal(400, written.EchoDatenSE[1].Anfang);
            Assert.Equal(150, written.EchoDatenSE[0].Ende);
            Assert.True(host.Changed > 0);
        }

        [Fact]
        public void FalseSignalRangeEndingBeforeItsStartIsStoredAsInvalid()
        {
            DataTable table = FalseSignalTable();

            // Start 2.0 gives Anfang 200, which lies past Ende 150. The value is still written,
            // but the variable's status becomes invalidModified.
            table.Rows[0]["Start"] = 2.0;

            Assert.Equal(InstanceVariables.InstanceDataStatusTypes.invalidModified, devData.Variables["FalseSignal"].Status);
            Assert.Equal(200, EchodatenType.DeSerialize(devData.Variables["FalseSignal"].ValueStr).EchoDatenSE[0].Anfang);
        }

        [Fact]
        public void P3FalseSignalKeepsTheIdOfARowBelowAnEarlierOne()
        {
            context.Plattform = "P3";
            FalseSignalsDataP3 falseSignal = new FalseSignalsDataP3();
            falseSignal.Status = FalseSignalsDataP3.CurveStates.valid;
            falseSignal.FalseSignalsCount = 2;
            // The second row's IdNr (3) is lower than the first's (5), and after the edit each row
            // must keep its own IdNr.
            falseSignal.FalseSignalDataP3 = new FalseSignalDataElementP3[]
            {
                new FalseSignalDataElementP3 { IdNr = 5, Begin = 1.0, End = 1.5, Amplitude = 30 },
                new FalseSignalDataElementP3 { IdNr = 3, Begin = 4.0, End = 4.8, Amplitude = 12 }
            };
            DataTable table = FalseSignalTable(falseSignal.Serialize());

            table.Rows[1]["Amp"] = 20.0;

            FalseSignalsDataP3 written = FalseSignalsDataP3.DeSerialize(devData.Variables["FalseSignal"].ValueStr);
            Assert.Equal(20, written.FalseSignalDataP3[1].Amplitude);
            Assert.Equal(5, written.FalseSignalDataP3[0].IdNr);
            Assert.Equal(3, written.FalseSignalDataP3[1].IdNr);
        }
    }
}
