/*
 * Reads a flume catalogue from XML and checks the flow per unit and the linearisation derived from
 * it. Each flume carries one k per unit, a shared exponent, and a minimum height in metres and in
 * feet. SelectUnit on the list switches which k and which minimum height its flumes use.
 */
using System;
using System.IO;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.Tank;

namespace Tank.Tests
{
    public class FlumeTests
    {
        const string Catalog =
            "<?xml version=\"1.0\"?><FlowChannelList><Flumes>" +
            "<Flume _nameSI=\"Parshall 7.6 cm\" _nameUS=\"Parshall 3 in\" _k_lps=\"176.5\" _k_cmph=\"635.4\" _k_cfps=\"0.992\"" +
            " _k_gpm=\"445.2\" _k_mgpd=\"0.641\" _exp=\"1.547\" _hmin_m=\"0.03\" _hmin_ft=\"0.1\" />" +
            "<Flume _nameSI=\"V-Notch 90\" _nameUS=\"V-Notch 90\" _k_lps=\"1380\" _k_cmph=\"4968\" _k_cfps=\"2.49\"" +
            " _k_gpm=\"1117\" _k_mgpd=\"1.609\" _exp=\"2.5\" _hmin_m=\"0\" _hmin_ft=\"0\" /></Flumes></FlowChannelList>";

        // The catalogue is read from XML in l/s; another unit takes its own k and minimum height.
        [Fact]
        public void FlumeCatalogGivesFlowPerSelectedUnit()
        {
            // The file is deleted right after loading, because the later checks use only what the
            // list holds in memory.
            string file = Path.Combine(Path.GetTempPath(), "flumes_test.xml");
            File.WriteAllText(file, Catalog);
            FlowChannelList list = FlowChannelList.CreateFromFile(file);
            File.Delete(file);
            Assert.NotNull(list);
            Assert.Equal(2, list.FlumeSelectionList().Items.Count);
            Flume parshall = list.Flumes[0];
            // Before any SelectUnit the l/s k of 176.5 and the metre minimum apply, so the flow at
            // 0.2 is 176.5 × 0.2^1.547.
            Assert.Equal(176.5 * Math.Pow(0.2, 1.547), parshall.FlowValue(0.2), 9);
            Assert.Equal(0.03, parshall.MinHeight);

            list.SelectUnit(FlowUnit.CFpS);
            Assert.Equal(0.992 * Math.Pow(0.5, 1.547), parshall.FlowValue(0.5), 9);
            Assert.Equal(0.1, parshall.MinHeight);

            double[] h, q;
            // With a height of 2.0 and the 0.1 foot minimum, suppression is 5 %, so row 1 is 4.99
            // with flow 0.
            Assert.Equal(FlowCalculator.CalculationResult.Ok, parshall.CalcLinTable(2.0, out h, out q));
            Assert.Equal(4.99, h[1], 6);
            Assert.Equal(0.0, q[1]);
            Assert.Equal(100.0, q[31], 6);
        }

        [Fact]
        public void UnreadableCatalogGivesNull()
        {
            // A missing file gives null rather than an exception.
            Assert.Null(FlowChannelList.CreateFromFile(Path.Combine(Path.GetTempPath(), "no_such_flumes.xml")));
        }
    }
}
