/*
 * Holds one item of an FDT item list while it is parsed from a request, checked and turned into a
 * reply: id, name and value strings plus the error flags and status that choose the reply's
 * quality and error element.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    public class DtmItemListItem
    {
        public string Id;
        public string Name;
        public string Value;
        public string OriginalValue;
        public bool CommError;
        public bool InvalidValue;
        public bool NoLock;
        public bool UnknownItem;
        public int ParameterStatus;
        public bool ValidWriteValue;
        public string ErrorDescription;

        public DtmItemListItem()
        {
            Id = "";
            Value = "";
            OriginalValue = "";
            CommError = false;
            ParameterStatus = 0;
            ValidWriteValue = true;
            InvalidValue = false;
            UnknownItem = false;
            NoLock = false;
            ErrorDescription = "";
        }
    }
}
