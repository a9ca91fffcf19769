/*
 * Holds the trend menu entries in ten ArrayLists, one per attribute, such as text, parent position
 * and user visibility. The constructor creates each list empty. The class keeps no link between
 * the lists; lining them up by index is left to the code that fills and reads them.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    using System.Collections;

    public class DtmTrendMenu
    {
        public ArrayList alIndexOfCol;
        public ArrayList alIsParent;
        public ArrayList alMstNr;
        public ArrayList alParentPosition;
        public ArrayList alStatusId;
        public ArrayList alText;
        public ArrayList alTextId;
        public ArrayList alTypeNr;
        public ArrayList alUserVisibility;
        public ArrayList alValueId;

        public DtmTrendMenu()
        {
            this.alText = new ArrayList();
            this.alMstNr = new ArrayList();
            this.alTypeNr = new ArrayList();
            this.alTextId = new ArrayList();
            this.alValueId = new ArrayList();
            this.alStatusId = new ArrayList();
            this.alParentPosition = new ArrayList();
            this.alIsParent = new ArrayList();
            this.alIndexOfCol = new ArrayList();
            this.alUserVisibility = new ArrayList();
        }
    }
}
