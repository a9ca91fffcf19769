namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class ModbusFunctions : MetScanPrMethods
    {
        /// <summary>Serial controller of the Modbus gateway (CommunicationHardwareSel); 0 is unset.</summary>
        protected enum SerialControllerSelection { RS232 = 1, SER = 2 }
    }
}
