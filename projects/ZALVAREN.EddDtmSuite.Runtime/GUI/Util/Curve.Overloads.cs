using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Constructors without the end of the false echo memory (kept as 0) and the public drawing
    /// calls of the echo curve viewer.
    /// </summary>
    public partial class Curve
    {
        public Curve(EchoKurveData cdata, EchodatenType edata, Axis xax, Axis yax, Rectangle graphArea)
            : this(cdata, edata, xax, yax, graphArea, 0)
        {
        }

        public Curve(CurveDataP3 cdataP3, EchosDataP3 edataP3, Axis xax, Axis yax, Rectangle graphArea)
            : this(cdataP3, edataP3, xax, yax, graphArea, 0)
        {
        }

        public void Draw(Graphics gr)
        {
            DrawCurve(gr);
        }

        /// <summary>The logarithmic echo curve is drawn on the dB axis like the others.</summary>
        public void DrawLogEk(Graphics gr)
        {
            DrawCurve(gr);
        }

        /// <summary>
        /// Volt curve of a flex sensor; the sensor's voltage offset is added to every point first.
        /// </summary>
        public void DrawVolt(Graphics gr, double spgOffset)
        {
            for (int i = 0; i < aktkurvedB.Length; i++)
                aktkurvedB[i] += spgOffset;
            bDrawVolt = true;
            DrawCurve(gr);
        }

        /// <summary>Volt curve of a Flex 5x sensor, which has no voltage offset.</summary>
        public void DrawVoltFlex5x(Graphics gr)
        {
            bDrawVolt = true;
            DrawCurve(gr);
        }
    }
}
