namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Echo (envelope) curve kinds, given as the block number a picture generator reads.
	/// </summary>
	public static class EnvelopeCurveTypeData
	{
		public static class EchoCurveTypeData
		{
			public const int Primary = 0;
		}
	}
}
