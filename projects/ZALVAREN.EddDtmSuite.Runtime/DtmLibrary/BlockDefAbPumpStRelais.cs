namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Relay output (type 1) of a pump control; relay modes 14 to 17 put relay 1 to 4 into pump
    /// group 1 to 4.
    /// </summary>
    public class BlockDefAbPumpStRelais : BlockDefAbRelais
    {
        public BlockDefAbPumpStRelais(string source, int relaisMode) : base("1", source)
        {
            Items.Add(new BlockParameter("AbRelaisModeSel", relaisMode.ToString()));
            Items.Add(new BlockParameter("AbRelaisModeLocalSel", relaisMode.ToString()));
            Items.Add(new BlockParameter("AbRelaisGroup", (relaisMode - 13).ToString()));
        }
    }
}
