namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Pump control relay whose pump is monitored (matMag, matProso).
    /// </summary>
    public class BlockDefAbPumpStRelaisMoni : BlockDefAbPumpStRelais
    {
        public BlockDefAbPumpStRelaisMoni(string source, int relaisMode) : base(source, relaisMode)
        {
            Items.Add(new BlockParameter("AbPumpMonitoringActive", "1"));
        }
    }
}
