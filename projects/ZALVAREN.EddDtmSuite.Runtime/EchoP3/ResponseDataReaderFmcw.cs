/*
 * Walks an FMCW echo response made of tagged items: it reads a two-byte type tag, then lets the
 * matching item class parse its body from the same index. Each recognised item goes into its own
 * public field, with the four curve kinds all parsed as CurveDataFmcw, and a repeated tag replaces
 * the earlier object. Fields are not cleared between calls, so an item missing from a new response
 * keeps the value from an earlier one.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
    public class ResponseDataReaderFmcw
    {
    
        private byte[] responseData;
        public CurveDataFmcw RawEchoCurve;
        public CurveDataFmcw PullUpFilteredCurve;
        public CurveDataFmcw DetectionCurve;
        public CurveDataFmcw FalseSignalCurve;
        public EchoDataFmcw EchoList;
        public AdditionalInformationEchoCurveFmcw AddCurveData;
        public OverfillingDetectionDataFmcw OverfillingDetection;

        ////////////////////////////////////////////////////////////////////////////////////////////

        public bool Read(byte[] responseData)
        {
            // Parses the whole buffer from its start.
            int idx = 0;
            return Read(responseData, false, ref idx);
        }
       
        /// <summary>
        /// With readOneElement set, the loop body runs once, so a caller can step through items by
        /// reusing idx. Returns false as soon as an item's Read fails, keeping the items parsed
        /// before it; otherwise returns true.
        /// </summary>
        public bool Read(byte[] responseData, bool readOneElement, ref int idx)
        {
            bool result = true;
            this.responseData = responseData;
            do
            {
                EchoDataItem.CurveTypes curveType = EchoDataItem.ReadNextType(responseData, idx);
                // ReadNextType does not advance, so the tag is skipped here before the item reads
                // its body.
                idx += 2;
                switch (curveType)
                {
                    case EchoDataItem.CurveTypes.DetectionCurve:
                        this.DetectionCurve = new CurveDataFmcw(curveType);
                        if (!this.DetectionCurve.Read(responseData, ref idx))
                            return false;
                        break;
                    case EchoDataItem.CurveTypes.EchoList:
                        this.EchoList = new EchoDataFmcw(curveType);
                        if (!this.EchoList.Read(responseData, ref idx))
                            return false;
                        break;
                    case EchoDataItem.CurveTypes.PullUpFilteredCurve:
                        this.PullUpFilteredCurve = new CurveDataFmcw(curveType);
                        if (!this.PullUpFilteredCurve.Read(responseData, ref idx))
                            return false;

                        break;
                    case EchoDataItem.CurveTypes.RawEchoCurve:
                        this.RawEchoCurve = new CurveDataFmcw(curveType);
                        if (!this.RawEchoCurve.Read(responseData, ref idx))
                            return false;

                        break;

                    case EchoDataItem.CurveTypes.FalseSignalCurve:
                        this.FalseSignalCurve = new CurveDataFmcw(curveType);
                        if (!this.FalseSignalCurve.Read(responseData, ref idx))
                            return false;

                        break;

                    case EchoDataItem.CurveTypes.AddCurveData:
                        this.AddCurveData = new AdditionalInformationEchoCurveFmcw(curveType);
                        if (!this.AddCurveData.Read(responseData, ref idx))
                            return false;

                        break;

                    case EchoDataItem.CurveTypes.OverfillingDetectionData:
                        this.OverfillingDetection = new OverfillingDetectionDataFmcw(curveType);
                        if (!this.OverfillingDetection.Read(responseData, ref idx))
                            return false;

                        break;
                    default:    // to exit the loop
                        
                        // An unknown tag carries no size the reader can use, so parsing ends here
                        // and still reports success; anything after it is ignored.
                        idx = responseData.Length;
                        break;
                }
            }
            while(idx < responseData.Length && !readOneElement);
            return result;
        }
    }
}
