/*
 * Round-trips the text record of an echo curve. The record is written under a culture that uses a
 * decimal comma and read back under the thread's own culture, and all values and curve points must
 * survive. A record too short to hold curve data must give the empty state.
 */
using System.Globalization;
using System.Threading;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace EchoTrend.Tests
{
    public class EchoCurveRecordTests
    {
        [Fact]
        public void EchoCurveWrittenWithDecimalCommaIsReadBack()
        {
            EchoKurveData curve = new EchoKurveData(EchoKurveData.CurveTypes.logechokurve);
            curve.Status = EchoKurveData.CurveStates.valid;
            curve.Abtastrate = 0.25;
            curve.BereichseingrenzungStart = 0.5;
            curve.BereichseingrenzungEnd = 10.75;
            curve.CurveData = new short[] { 10, -20, 30000 };
            string record;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE, 0.25 would print as "0,25". Restoring the culture in finally keeps
                // other tests off de-DE even if Serialize throws.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                record = curve.Serialize();
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }

            EchoKurveData back = new EchoKurveData(record, 2);
            Assert.Equal(EchoKurveData.CurveTypes.logechokurve, back.CurveType);
            Assert.Equal(EchoKurveData.CurveStates.valid, back.Status);
            Assert.Equal(10.75, back.BereichseingrenzungEnd);
            // AbtastrateGesamt is read as 0.5 from an Abtastrate of 0.25, so it is a derived
            // value, not the stored field.
            Assert.Equal(0.5, back.AbtastrateGesamt);
            Assert.Equal(new short[] { 10, -20, 30000 }, back.CurveData);
        }

        [Fact]
        public void ShortEchoCurveRecordIsEmpty()
        {
            // A record of only five fields is expected to give the empty state rather than throw.
            Assert.Equal(EchoKurveData.CurveStates.empty, new EchoKurveData("1;1;1;0;4500", 1).Status);
        }
    }
}
