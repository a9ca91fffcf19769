/*
 * Holds one XML string behind a simple check-out lock: CheckOutData returns it and locks,
 * CheckInData stores the new text and unlocks, and Init resets both.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    internal class AssiData
    {
        private string xmlData = null;
        private bool locked = false;
        public void Init(string xmlData)
        {
            this.xmlData = xmlData;
            locked = false;
        }

        public string CheckOutData()
        {
            locked = true;
            return xmlData;
        }
        public void CheckInData(string xmlData)
        {
            this.xmlData = xmlData;
            locked = false;
        }

        public string XmlData
        {
            get
            {
                // While the data is checked out, XmlData returns an empty string instead of the
                // stored text.
                if (locked)
                    return "";
                return xmlData;
            }
        }
    }
}
