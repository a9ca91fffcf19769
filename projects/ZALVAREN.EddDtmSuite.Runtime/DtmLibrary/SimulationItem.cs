namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// A measured value that a P3 device can simulate: the dynamic value's name, the text id of
    /// its label, the VVO3 index that switches the simulation and the one holding its range.
    /// </summary>
    public class SimulationItem
    {
        public string Name;
        public string TextId;
        public int Vvo3Index;
        public int RangeVvo3Index;

        public SimulationItem(string name, string textId, int vvo3Index, int rangeVvo3Index)
        {
            Name = name;
            TextId = textId;
            Vvo3Index = vvo3Index;
            RangeVvo3Index = rangeVvo3Index;
        }
    }
}
