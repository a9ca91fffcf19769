namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// How a unit relates to the base unit of its class (see UnitConversionTable.ConvertUnit).
    /// </summary>
    public enum UnitConversionType { Ratio, Linear, Assoc }

    /// <summary>
    /// One row of the unit conversion table: class, conversion kind and its constants.
    /// An empty row (no class) converts nothing.
    /// </summary>
    public class UnitConversionItem
    {
        private int unitClass;
        private UnitConversionType conversion;
        private double factor;
        private double offset;
        private double numerator;

        public UnitConversionItem()
        {
        }

        public UnitConversionItem(int unitClass, UnitConversionType conversion, double factor, double offset, double numerator)
        {
            this.unitClass = unitClass;
            this.conversion = conversion;
            this.factor = factor;
            this.offset = offset;
            this.numerator = numerator;
        }

        public int Class { get { return unitClass; } }
        public UnitConversionType Conversion { get { return conversion; } }
        public double Factor { get { return factor; } }
        public double Offset { get { return offset; } }
        public double Numerator { get { return numerator; } }
    }
}
