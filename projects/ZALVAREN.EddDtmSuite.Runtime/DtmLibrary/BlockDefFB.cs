namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Function block (FB, measuring point) of the given type with its tag. Types: 0 master,
    /// 1, 2, 3, 5, 6, 8 standard, 7 difference.
    /// </summary>
    public class BlockDefFB
    {
        /// <summary>Sensor behind a function block (FbSensorType).</summary>
        public enum SensorTypes { Undefined = 0, Puls = 1, Son = 2, Flex = 3, InterfaceFlex = 4, Bar = 5, Dif = 6, Cap = 7, HART = 8, Current = 10 }

        /// <summary>Application of a function block (FbApplication, also FbType; 7 is the difference block).</summary>
        public enum FbApplications { Level = 0, Flow = 1, Interface = 2, Temperature = 3, Pressure = 4, Generic = 5, Difference = 7 }

        /// <summary>Reference heights of the pump monitoring.</summary>
        public enum PumpMonitoringLevels { RelativeHeight0 = 0, RelativeHeight100 = 1 }

        protected BlockParameterCollection Items;

        public BlockDefFB(string fbType, string tag)
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("FbType", fbType));
            Items.Add(new BlockParameter("FbTag", tag));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
