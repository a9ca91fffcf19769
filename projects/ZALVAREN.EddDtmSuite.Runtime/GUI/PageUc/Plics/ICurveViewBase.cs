namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Common type of the echo curve views (CurveView for P2, CurveViewP3).</summary>
	public interface ICurveViewBase
	{
	}
}
