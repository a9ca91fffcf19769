/*
 * Holds the per-column attributes of a trend in thirteen ArrayLists, one list per attribute. The
 * constructor creates each list empty, so callers can add to them at once without null checks.
 * Nothing here keeps the lists the same length or ties an index in one list to the same index in
 * another; any such pairing depends on the code that fills and reads them.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    using System.Collections;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

    public class DtmTrendColumn
    {
        public ArrayList alBlockNr;
        public ArrayList alColType;
        public ArrayList alFbNr;
        public ArrayList alFormatDzp;
        public ArrayList alId;
        public ArrayList alMmessGr;
        public ArrayList alScaleMax;
        public ArrayList alScaleMin;
        public ArrayList alStorageUnit;
        public ArrayList alTypeId;
        public ArrayList alTypeIdNr;
        public ArrayList alUnitString;
        public ArrayList alVisibleUnit;

        public DtmTrendColumn()
        {
            this.alColType = new ArrayList();
            this.alId = new ArrayList();
            this.alFbNr = new ArrayList();
            this.alMmessGr = new ArrayList();
            this.alVisibleUnit = new ArrayList();
            this.alStorageUnit = new ArrayList();
            this.alUnitString = new ArrayList();
            this.alFormatDzp = new ArrayList();
            this.alScaleMin = new ArrayList();
            this.alScaleMax = new ArrayList();
            this.alBlockNr = new ArrayList();
            this.alTypeId = new ArrayList();
            this.alTypeIdNr = new ArrayList();
        }
    }
}
