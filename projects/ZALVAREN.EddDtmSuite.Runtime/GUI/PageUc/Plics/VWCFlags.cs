/*
 * Every member is a single bit, so members can be OR-ed into one mask. The curve bits start at
 * 0x0100, and CurveModelToPictureZeroBackground stands apart at 0x40000000. Without a Flags
 * attribute, a combined value prints as a plain number.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Curve bits of CurveViewP3 for EchoCurveViewer.GetBitmap (the curve bits of eGraphParts).</summary>
	public enum VWCFlags
	{
		CurveModelDetectionCurve = 0x0100,
		CurveModelErrorCurve = 0x0200,
		CurveModelEchoCurve = 0x0400,
		CurveModelLogarithmicEchoCurve = 0x0800,
		CurveModelRawCurveP05 = 0x1000,
		CurveModelDetectionCurveP05 = 0x2000,
		CurveModelEchoCurveP05 = 0x4000,
		CurveModelErrorCurveP05 = 0x8000,
		CurveModelEchoCurveComparison = 0x010000,
		CurveModelOverfillDetection = 0x020000,
		/// <summary>
		/// The bits 0x040000 and 0x080000 are left unused before this group.
		/// </summary>
		CurveModelRawCurveV = 0x0100000,
		CurveModelBaselineCurve = 0x0200000,
		CurveModelDiffBaselineCurveV = 0x0400000,
		CurveModelDetectionCurveVPos = 0x0800000,
		CurveModelDetectionCurveVNeg = 0x01000000,
		CurveModelToPictureZeroBackground = 0x40000000
	}
}
